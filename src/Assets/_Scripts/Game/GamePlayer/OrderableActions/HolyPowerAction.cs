/*
 * Implements a timed buff that raises allies' attack speed by a percentage. Allies are taken from
 * an area centred on their own castle, not on this unit. ResetComponent must run first to find
 * that centre. Each activation gives every friend in range a 20% chance of getting the HolyPower
 * effect. The start and end effect methods add the bonus and take it back.
 */
using System;
using System.Linq;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
	[AddComponentMenu("PlayerObject/Skills/HolyPowerAction")]
	internal class HolyPowerAction : Skill, IOrderableAction
	{
		#region Public Fields

		public int order;
		public float radius;
		[Range(0, 100)]
		public float percent;

		#endregion

		#region Fields

		private float _invokeTime;
		private float _lastUseTime;
		private bool _isAnimate;
		private Assets._Scripts.Game.HexPathfinding.Index _centerIndex;
		/// <summary>
		/// Reused search buffer that holds up to 50 friends.
		/// </summary>
		private readonly Target[] _friends = new Target[50];

		#endregion

		#region IOrderableAction interface

		public int Order
		{
			get { return order; }
			set { order = value; }
		}
		public bool IsCanInvoke
		{
			// The skill is ready while its continuous phase is running, or once its cooldown has
			// passed and the unit is in the battle area.
			get { return IsContinuous || (_invokeTime <= Time.time && IsInBattleArea); }
			set { }
		}

		public bool IsContinuous { get; set; }

		public void Action()
		{
			if (IsContinuous)
			{
				// The activation animation flag is cleared 0.2 s after use. The skill ends once
				// ActivateTime has passed.
				if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
				{
					_isAnimate = false;
					if(Animator)
						Animator.SetBool(ActivationAnimationKey, _isAnimate);
				}

				if (_lastUseTime + ActivateTime <= Time.time)
					Stop();

				return;
			}
			
			IsContinuous = true;
			_lastUseTime = Time.time;
			_invokeTime = Time.time + RollbackTime;
			var count = AttackData.TargetSystem.GetFriendsInArea(_centerIndex, radius, _friends);

			for (int i = 0; i < count; i++)
			{
				// `Random.value` lies in 0..1, so each friend gets the effect only when it rolls
				// 0.2 or less, which is about one in five.
				if (UnityEngine.Random.value > 0.2f)
					continue;

				MergeAttack.SetSkillDamage(AttackData, _friends[i].DefendData, this);
			}

			Activate();
		}

		public override void StartEffectTarget(ObjectData user, ObjectData target)
		{
			// The bonus is a percentage of the base `attakSpeed`, added to the current
			// `AttakSpeed`. For example, a base of 60 with percent 25 adds 15.
			target.Stats.AttakSpeed += target.Stats.attakSpeed*percent/100f;
		}

		public override void EndEffectTarget(ObjectData user, ObjectData target)
		{
			// Takes back the same base-derived amount and keeps the result between 0 and 1000.
			target.Stats.AttakSpeed = Mathf.Clamp(target.Stats.AttakSpeed - target.Stats.attakSpeed*percent/100f, 0, 1000);
		}

		public void Stop()
		{
			IsContinuous = false;
			_isAnimate = false;
			if (Animator)
				Animator.SetBool(ActivationAnimationKey, _isAnimate);
		}

		public event Action<IOrderableAction> ComplateEvent;

		#endregion

		#region IPlayerComponent interface

		public void ResetComponent()
		{
			// Takes the first building on this unit's team whose name contains "Castle". First
			// throws InvalidOperationException if there is none.
			_centerIndex =
				TargetSystem.Targets.First(
					target =>
						target.IsBuilding && target.CommandId == AttackData.Target.CommandId &&
						target.DefendData.Target.name.Contains("Castle")).Hex.Index;
		}

		public void SysReinit(bool isController)
		{}

		#endregion

		#region Skill

		public override void Init()
		{
			// The radius is converted into range units once, before base initialisation.
			radius /= ObjectStats.RangeKof;
			base.Init();
		}

		public override void ScaleStats(float coef)
		{}

		public override ObjectEffect Effect
		{
			get { return ObjectEffect.HolyPower; }
		}

		public override void Activate()
		{
			_isAnimate = true;
			ActiveActivate();
		}

		#endregion
	}
}
