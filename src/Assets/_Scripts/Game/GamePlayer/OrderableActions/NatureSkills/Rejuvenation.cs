/*
 * Implements an orderable healing skill that finds a wounded ally in range, applies a
 * heal-over-time effect, and then runs a timed active phase. IsCanInvoke checks the cooldown,
 * scans for allies and stores the chosen slot in _index. Action reads that slot to pick the
 * recipient, then sets IsContinuous so later calls only manage the animation and expiry.
 * ScaleStats and Init derive the per-tick heal that TimeEffectTarget applies.
 */
using System;
using Assets._Scripts;

using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
	[AddComponentMenu("PlayerObject/Nature/Rejuvenation")]
	class Rejuvenation : Skill, IOrderableAction
	{
		public float hill = 200f; 
		public float radius = 450f; 

		public event Action<IOrderableAction> ComplateEvent;
		public int order;

		private float _lastUseTime;

		/// <summary>
		/// Static, so every Rejuvenation shares this buffer. GetFriendsInArea fills it and returns
		/// the count, and Action later reads the slot chosen during the scan.
		/// </summary>
		private static readonly Target[] Targets = new Target[20]; 

		private float _hillPerSec;
		
		private int _count;
		private int _index;

		public float Hill { get; set; }

		public int Order { get { return order; } set { order = value; } }

		public bool IsCanInvoke
		{
			get
			{
				if (IsContinuous) return true;

				var rollbackPassed = (_lastUseTime + RollbackTime) < Time.time;

				if (!rollbackPassed) return false; 

				if (!IsInBattleArea)
				{
					// A failed check moves the cooldown reference one second later. With
					// RollbackTime 5, _lastUseTime 0 and Time.time 10, five failed checks raise it
					// to 5, so 5 + 5 < 10 is false and the scan is skipped until the clock moves
					// on.
					_lastUseTime += 1f;
					return false;
				}

				_count = AttackData.TargetSystem.GetFriendsInArea(AttackData.Target.Hex.Index, radius, Targets);

				for (var i = 0; i < _count; i++)
				{
					// Picks the first ally, in scan order, that is below its max Hp and can still
					// take this effect.
					if (Targets[i].Hp >= Targets[i].DefendData.Stats.Hp)continue;
					var effectController = Targets[i].DefendData.EffectController;
					if(effectController == null || !effectController.IsCanAddEffectTarget(Effect)) continue;
					
					_index = i;
					return true;
				}

				_lastUseTime += 1f;

				return false;
			}
			set{ }
		}

		public bool IsContinuous { get; set; }


		public override void Init() 
		{
			_hillPerSec = Hill / Duration;
			base.Init ();
		}
		
		public override void ScaleStats (float coef)
		{
			Hill = NetServices.CalculateCoeffDamage (hill, coef);
			_hillPerSec = Hill / Duration;
		}

		bool _isAnimate;

		public void Action()
		{
			if (IsContinuous)
			{
				if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
				{
					_isAnimate = false;
					Animator.SetBool(ActivationAnimationKey, _isAnimate);
				}

				// _lastUseTime was set when the skill fired, so it also marks the start of the
				// active phase. The animation flag drops after 0.2 s and the phase ends after
				// ActivateTime.
				if (_lastUseTime + ActivateTime <= Time.time) Stop();
			}
			else
			{
				_lastUseTime = Time.time;

			    // If the caster itself is damaged and can take the effect, it is targeted first.
			    // Otherwise the ally found by IsCanInvoke is used.
			    MergeAttack.SetSkillDamage(AttackData, AttackData.Target.Hp < AttackData.Stats.Hp && EffectController.IsCanAddEffectTarget(Effect) ? AttackData.Target.DefendData : Targets[_index].DefendData, this);
			    
				IsContinuous = true;
				Activate();
			}
		}


        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.Rejuvenation; }
        }

		public override void TimeEffectTarget(ObjectData user, ObjectData target)
		{
			if (target.Target.Hp <= 0)return;
			// Adds one tick of healing, capped at max Hp. For example, 190 of 200 plus 20 gives
			// 200.
			target.Target.Hp = Mathf.Clamp(target.Target.Hp + _hillPerSec, 0f, target.Stats.Hp);
		}
		
		public void Stop() 
		{
			IsContinuous = false;
			_isAnimate = false;
			Animator.SetBool (ActivationAnimationKey, _isAnimate);
		}
		
		public void ResetComponent(){}
		public void SysReinit(bool isController){}

        public override void Activate()
        {
            _isAnimate = true;
            ActiveActivate();
        }
    }
}
