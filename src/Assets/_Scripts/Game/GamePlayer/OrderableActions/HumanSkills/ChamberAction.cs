/*
 * Implements an area strike on enemies. IsCanInvoke looks for one enemy within the large search
 * radius and records it. Action applies the Chamber skill effect to that enemy. It then deals
 * regular attack damage to every other enemy within the smaller radius around it. The static
 * target buffers are shared by all instances, and Action relies on IsCanInvoke having just filled
 * CentrallTargets.
 */
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills
{
	[AddComponentMenu("PlayerObject/Skills/Chamber")]
	internal class ChamberAction: Skill, IOrderableAction
	{
		#region Static
		private static readonly Target[] Targets = new Target[20];
		/// <summary>
		/// Has a single slot, so the search keeps at most one enemy, which becomes the centre of
		/// the strike.
		/// </summary>
		private static readonly Target[] CentrallTargets = new Target[1];
		#endregion

		public int order;
		public float damage = 270f;
		public float radius = 5f;
		public float searchRadius = 200f;

		private float _lastUseTime;
		private int _count;
		private bool _isAnimate;

		public float Damage { get; set; }

		public void ResetComponent()
		{}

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
				if (IsContinuous)
					return true;

				// `_lastUseTime` drives the cooldown. The check also sets it on success, so the
				// cooldown and the animation timing both start when a target is found.
				bool rollbackPassed = _lastUseTime + RollbackTime < Time.time;

				if(!rollbackPassed)
					return false;
				
				if (!IsInBattleArea)
				{
					// Moves the last-use time forward by one second, so the next check can pass no
					// sooner than one second later.
					_lastUseTime++;
					return false;
				}

				_count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.TargetSystem.Current.Hex.Index, searchRadius, CentrallTargets);

				if (_count > 0)
					_lastUseTime = Time.time;
				else
				{
					_lastUseTime++;
					return false;
				}

				return true;
			}
			set { }
		}

		public bool IsContinuous { get; set; }

		public void Action()
		{
			if(IsContinuous)
			{
				if(_isAnimate && _lastUseTime + 0.2f <= Time.time)
				{
					_isAnimate = false;
					Animator.SetBool(ActivationAnimationKey, _isAnimate);
				}

				if(_lastUseTime + ActivateTime <= Time.time)
					Stop();
					
				return;
			}

			IsContinuous = true;
			Activate();
			MergeAttack.SetSkillDamage(AttackData, CentrallTargets[0].DefendData, this);
			// Splash targets are searched around the central enemy's hex with `radius`, and the
			// central enemy itself is skipped.
			_count = AttackData.TargetSystem.GetEnamyesInArea(CentrallTargets[0].Hex.Index, radius, Targets);
			for (int i = 0; i < _count; i++)
			{
				if (Targets[i] == CentrallTargets[0])
					continue;

				// Splash damage uses AttackData.Attack, which Init and ScaleStats set to the
				// scaled Damage.
				Targets[i].Hp -= MergeAttack.GetDamage(AttackData.Attack, AttackData.AttackType, AttackData.Parametrs, Targets[i].DefendData, AttackData);
			}
		}

		public void Stop()
		{
			IsContinuous = false;
			_isAnimate = false;
			Animator.SetBool(ActivationAnimationKey, _isAnimate);
		}

		public event System.Action<IOrderableAction> ComplateEvent;

		public override ObjectEffect Effect
		{
			get { return ObjectEffect.Chamber; }
		}

		public override void Init()
		{
			// Runs base initialisation before converting both radii into range units.
			base.Init();
			radius /= ObjectStats.RangeKof;
			searchRadius /= ObjectStats.RangeKof;

			// Damage is 0 unless ScaleStats has run before Init.
			AttackData.Attack = Damage;
		}

		public override void ScaleStats(float coef)
		{
			Damage = NetServices.CalculateCoeffDamage(damage, coef);

			if (AttackData != null)
				AttackData.Attack = Damage;
		}

		public override void Activate()
		{
			_isAnimate = true;
			ActiveActivate();
		}
	}
}
