/*
 * Implements a basic attack that hits its frozen target twice per attack cycle. The hits are
 * scheduled through the Timer component. IsCanInvoke chooses a target and checks range using
 * squared distances. Activate freezes the target and queues two hits, an animation restart and the
 * end of the cycle. Init reads damage, range and attack speed from the stats and keeps them
 * current through the stats' change events.
 */
using System;
using System.Linq;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;


namespace Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills
{
	[AddComponentMenu("PlayerObject/Skills/DoubleAttack")]
	public class DoubleAttack : Skill, IOrderableAction
	{
		public int order;
		public bool IsRotateToTarget = true;
		public string AttackAnimName;
		public string AnimControlVar;
		public float AttackAnimTime = 1;
		public float TimeToDamage;
		public bool IsForceTargetFind = true;
		public AttackParametr[] AttackParametrs;

		private float _lastUseTime;
		private float _range;
		[HideInInspector]
		public float AttackTime;
		[HideInInspector]
		public float AnimatorSpeed;

		protected Timer Timer;
		/// <summary>
		/// Set through the IsCanInvoke setter, and blocks invocation while false.
		/// </summary>
		private bool _isCanInvoke = true;
		/// <summary>
		/// Range limits are kept squared, so they can be compared with squared distances without
		/// square roots.
		/// </summary>
		private float _maxDistance = 1;
		private bool _rezult;
		private float _minDistance, _lastTime = -80;

		protected IPassiveSkill[] AditiveSkils;
		protected TargetSystem TargetSystem;

		protected float minDamage, maxDamage;

		public override ObjectEffect Effect
		{
			get { return ObjectEffect.DoubleAttack; }
		}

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

				bool rollbackPassed = _lastUseTime + RollbackTime < Time.time;

				if(!rollbackPassed)
					return false;
				
				if (!IsInBattleArea)
				{
					_lastUseTime++;
					return false;
				}

				// This check only has an effect when the IsCanInvoke setter has set `_isCanInvoke`
				// to false.
				if (!_isCanInvoke && !IsContinuous)
					return false;

				if(!IsContinuous)
					TargetSystem.NeadNewTarget(IsForceTargetFind);

				if (TargetSystem.TargetObject == null)
					return false;

				// For buildings the distance is measured to TargetNode's position; for other
				// targets it is measured to their hex position.
				var targetPosition = TargetSystem.TargetObject.IsBuilding ? TargetSystem.TargetNode.Position : TargetSystem.TargetObject.Hex.Position;
				float sqrDistance;

				// For example, a max range of 3 gives `_maxDistance` 9, so a target 2.5 away (6.25
				// squared) is in range.
				_rezult = IsContinuous 
				          || (TargetSystem.Target != null
						  && TargetSystem.TargetObject.CommandId != TargetSystem.Current.CommandId
						  && TargetSystem.TargetObject.Hp > 0
						  && (sqrDistance = (targetPosition - TargetSystem.Current.Hex.Position).sqrMagnitude) <= _maxDistance
						  && sqrDistance >= _minDistance);
				return _rezult;
			}
			set { _isCanInvoke = value; }
		}

		public bool IsContinuous { get; set; }

		public void Action()
		{
			if (IsRotateToTarget && TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0)
			{
				// Turns toward the frozen target at a rate of deltaTime×5. Only the yaw is kept,
				// so the unit stays upright.
				var direction = ((Component)TargetSystem.FrozenTarget).transform.position - transform.position;
				if (direction != Vector3.zero)
				{
					transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(direction),
						Time.deltaTime*5f);
					transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
				}
			}

			if (IsContinuous)
				return;

			// Starts a new cycle only after AttackTime has passed since the last one began.
			if (Time.time - _lastTime < AttackTime)
				return;

			IsContinuous = true;
			Activate();
		}

		public virtual void OnAttack()
		{
			// The playback speed during a hit is three times the speed computed for the
			// attack-speed fit.
			if (Animator != null)
				Animator.speed = AnimatorSpeed*3;

			if (Animator != null)
				Animator.SetBool(AttackAnimName, false);

			if (TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0)
				AudioPlayer.Instance.PlayOnObject(transform, AudioTag);

			// Every client plays the sound, but only the main player computes and applies damage.
			if (!NetServices.Instance.IsMainPlayer || TargetSystem.FrozenTarget == null)
				return;

			if (TargetSystem.FrozenTarget.Hp > 0)
			{
				AttackData.Attack = UnityEngine.Random.Range(minDamage, maxDamage);
				MergeAttack.SetDamage(AttackData, TargetSystem.FrozenTarget.DefendData);
				// Clearing a killed target makes the second scheduled hit and the turning skip it.
				if (TargetSystem.FrozenTarget.Hp <= 0)
					TargetSystem.FrozenTarget = null;
			}
		}

		public void OnAttackEnd()
		{
			// Ends the cycle without raising ComplateEvent. Only Stop raises it.
			IsContinuous = false;

			if (Animator != null)
				Animator.speed = 1;
		}

		public void Stop()
		{		 
			IsContinuous = false;

			if (Animator != null)
				Animator.speed = 1;

			OnComplate();
		}

		protected void OnComplate()
		{
			Action<IOrderableAction> handler = ComplateEvent;
			if (handler != null) handler(this);
		}

		public event Action<IOrderableAction> ComplateEvent;

		public void ResetComponent()
		{
			// Setting the last time far in the past lets the first cycle start without waiting for
			// AttackTime.
			_lastTime = -90f;
			Stop();
		}

		public void SysReinit(bool isController)
		{}

		public override void Activate()
		{
			_lastUseTime = Time.time;

			if (Animator != null)
				Animator.SetFloat(AnimControlVar, UnityEngine.Random.Range(0, 2));

			if (Animator != null)
				Animator.SetBool(AttackAnimName, true);

			TargetSystem.FrozenTarget = TargetSystem.TargetObject;

			// With AttackTime 2 and TimeToDamage 0.3, the hits land at 0.3 s and 1.3 s, the
			// animation restarts at 1 s, and the cycle ends at 2 s.
			Timer.AddTimeEvent(TimeToDamage, OnAttack, true);
			Timer.AddTimeEvent(AttackTime/2, () =>
			{
				if (Animator != null)
					Animator.SetBool(AttackAnimName, true);

				if (Animator != null)
					Animator.SetFloat(AnimControlVar, UnityEngine.Random.Range(0, 2));
			}, true);
			Timer.AddTimeEvent(AttackTime/2 + TimeToDamage, OnAttack, true);
			Timer.AddTimeEvent(AttackTime, OnAttackEnd, true);

			_lastTime = Time.time;
		}

		public override void Init()
		{
			base.Init();
			// base.Init must run first, because the stats are read from the AttackData it provides
			// before AttackData is rebuilt below.
			var stats = AttackData.Stats;
			minDamage = stats.MinDamage;
			maxDamage = stats.MaxDamage;
			_maxDistance = stats.MaxRangeSqr;
			_minDistance = stats.MinRangeSqr;

			stats.OnMinDamageChanged += (value) => minDamage = value;
			stats.OnMaxDamageChanged += (value) => maxDamage = value;
			stats.OnMinRangeChanged += (value) => { _minDistance = value*value; };
			stats.OnMaxRangeChanged += (value) => { _maxDistance = value*value; };
			stats.OnAttakSpeedChanged += (value) =>
			{
				// For example, AttakSpeed 120 gives AttackTime 0.5. With AttackAnimTime 1 that is
				// shorter than the clip, so AnimatorSpeed becomes 2.
				AttackTime = 60f/value;
				AnimatorSpeed = 1;
				if (AttackTime < AttackAnimTime)
				{
					AnimatorSpeed = AttackAnimTime/AttackTime;
				}
			};

			AttackTime = 60f/stats.AttakSpeed;
			AnimatorSpeed = 1;
			if (AttackTime < AttackAnimTime)
			{
				AnimatorSpeed = AttackAnimTime/AttackTime;
			}

			TargetSystem = GetComponent<TargetSystem>();
			Animator = GetComponent<Animator>();
			Timer = GetComponent<Timer>();

			// Collects the passive skills on this object, leaving out those whose IsRezist is
			// true, and passes them into AttackData.
			AditiveSkils =
				GetComponents<Skill>()
					.Select(mb =>
					{
						IPassiveSkill passiveSkill = mb as IPassiveSkill;

						return passiveSkill == null || passiveSkill.IsRezist ? null : passiveSkill;
					})
					.Where(mb => mb != null)
					.ToArray();

			AttackData = new AttackData
			{
				AttackType = stats.attackType,
				EffectController = GetComponent<EffectController>(),
				Parametrs = AttackParametrs,
				Skills = AditiveSkils,
				Stats = stats,
				TargetSystem = TargetSystem,
				Target = GetComponent<Target>()
			};
		}

		public override void ScaleStats(float coef)
		{}
	}
}
