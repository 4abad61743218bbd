/*
 * Implements a timed support skill that grants one ally extra HP and defence, then heals it each
 * tick. IsCanInvoke picks the recipient and leaves its slot in `_index`. It prefers this unit
 * itself when its own effect controller can take the Blessing effect. Otherwise it takes the first
 * friend in range that can take it. Action reads that slot, so IsCanInvoke must be called just
 * before it. The static Targets buffer is shared by every BlessingActions instance.
 */
using System;
using System.Linq;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
	[AddComponentMenu("PlayerObject/Skills/Blessing")]
	internal class BlessingActions: Skill, IOrderableAction
	{
		#region Statiс
		/// <summary>
		/// Holds at most 10 friends per search, and only the first `_count` entries are valid after
		/// a search.
		/// </summary>
		private static readonly Target[] Targets = new Target[10];
		#endregion

		public int order;
		public float defenceIncrease = 6f;
		public float aditiveHp;
		public float hpPerSecond = 16f;
		public float radius = 2f;

		private float _cooldownTime;
		private float _lastUseTime;
		private int _count;
		private int _index;
		private bool _isAnimate;
		private ObjectEffect _effect = ObjectEffect.Blessing;

		public event Action<IOrderableAction> ComplateEvent;

		public float HpPerSecond { get; set; }
		public float AditiveHp { get; set; }

		public void ResetComponent()
		{
			// Setting the cooldown far in the past lets the first IsCanInvoke check pass at once.
			_cooldownTime = -100f;
		}

		public void SysReinit(bool isController)
		{}

		public int Order
		{
			get { return order; }
			set { order = value; }
		}

		public bool IsCanInvoke
		{
			get
			{
				if(IsContinuous)
					return true;

				if(!IsInBattleArea)
					return false;

				if (_cooldownTime > Time.time)
					return false;

				// When this unit can take the effect itself, slot 0 is set to its own Target and
				// no area search is made.
				if (AttackData.EffectController.IsCanAddEffectTarget(Effect))
				{
					_index = 0;
					Targets[_index] = AttackData.Target;
					return true;
				}

				_count = AttackData.TargetSystem.GetFriendsInArea(AttackData.TargetSystem.Current.Hex.Index, radius, Targets);
				_index = 0;

				while(_index < _count)
				{
					if(Targets[_index].DefendData.EffectController != null && Targets[_index].DefendData.EffectController.IsCanAddEffectTarget(Effect))
						return true;

					++_index;
				}
				_lastUseTime++;
				return false;
			}
			set { }
		}

		public bool IsContinuous { get; set; }

		public void Action()
		{
			if (IsContinuous)
			{
				if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
				{
					_isAnimate = false;
					Animator.SetBool(ActivationAnimationKey, _isAnimate);
				}

				if (_lastUseTime + ActivateTime <= Time.time)
					Stop();

				return;
			}

			_lastUseTime = Time.time;
			_cooldownTime = RollbackTime + Time.time;
			// Applies the effect to whichever target IsCanInvoke left at `_index`, through the
			// skill's Start, Time and End effect methods.
			MergeAttack.SetSkillDamage(AttackData, Targets[_index].DefendData, this);

			IsContinuous = true;
			Activate();
		}

		public override void StartEffectTarget(ObjectData user, ObjectData target)
		{
			// EndEffectTarget subtracts the same AditiveHp and defenceIncrease. These values must
			// stay unchanged between start and end for the target's stats to return to what they
			// were.
			target.Stats.Hp += AditiveHp;
			target.Stats.Defence += defenceIncrease;
		}

		public override void TimeEffectTarget(ObjectData user, ObjectData target)
		{
			// Dead targets are not healed, so the tick cannot bring a unit back above zero.
			if (target.Target.Hp <= 0)
				return;

			target.Target.Hp += HpPerSecond;

			// Clamps the heal to the maximum. For example, Hp 90 with MaxHp 100 and HpPerSecond 16
			// gives 106, which is cut to 100.
			if(target.Target.Hp > target.Target.MaxHp)
				target.Target.Hp = target.Target.MaxHp;
		}

		public override void EndEffectTarget(ObjectData user, ObjectData target)
		{
			target.Stats.Hp -= AditiveHp;
			target.Stats.Defence -= defenceIncrease;
		}

		public void Stop()
		{
			Animator.SetBool(ActivationAnimationKey, false);
			IsContinuous = false;

			if (ComplateEvent != null)
				ComplateEvent(this);
		}

		public override ObjectEffect Effect
		{
			get { return _effect; }
		}

		public override void Activate()
		{
			ActiveActivate();

			if(Animator != null)
			{
				_isAnimate = true;
				Animator.SetBool(ActivationAnimationKey, _isAnimate);
			}
		}

		public override void ScaleStats(float coef)
		{
			// Both runtime values come from the inspector fields, scaled by the coefficient. The
			// effect methods use the properties, not the raw fields.
			HpPerSecond = NetServices.CalculateCoeffDamage(hpPerSecond, coef);
			AditiveHp = NetServices.CalculateCoeffDamage(aditiveHp, coef);
		}
	}
}
