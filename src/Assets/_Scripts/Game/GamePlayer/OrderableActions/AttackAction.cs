/*
 * Runs a timed melee attack cycle. IsCanInvoke asks TargetSystem for a target and checks side, hp
 * and squared range. Action turns toward the frozen target and, no more often than every
 * AttackTime seconds, freezes the target and schedules OnAttack at TimeToDamage and OnAttackEnd at
 * AttackTime. Every peer plays the hit sound, but only the main player rolls damage between
 * minDamage and maxDamage and applies it through MergeAttack.SetDamage. Init copies damage,
 * squared ranges and timing from ObjectStats and keeps them in sync through its change events.
 * OnAttack and Init are virtual so subclasses can replace the hit.
 */
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.AudioControl;
using System;
using System.Linq;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions {
    [AddComponentMenu("PlayerObject/Attack")]
    [RequireComponent(typeof(Timer))]
    class AttackAction : MonoBehaviour, IOrderableAction, IInitializable, IPlayerComponent, IAudible {
        public int orger;

        public bool IsRotateToTarget = true;
        public float AttackAnimTime = 1f;
        public bool IsForceTargetFind = true;
        public string AttackAnimName;
        public string AnimControlVar;
        public float TimeToDamage;

        public AttackParametr[] AttackParametrs;
        [HideInInspector]
        public float AttackTime;
        [HideInInspector]
        public float AnimatorSpeed;

        protected Timer Timer;

        protected IPassiveSkill[] AditiveSkils;
        
        public AttackData AttackData;

        [HideInInspector]
        public Animator Animator;
        protected TargetSystem TargetSystem;

        protected float minDamage;
        protected float maxDamage;

        public string audioTag = null;
        public string AudioTag {
            get {
                return audioTag;
            }
        }

        public int Order {
            get {
                return orger;
            }
            set {
                orger = value;
            }
        }

        /// <summary>
        /// Setting this false blocks new attacks but does not cut off a cycle already running.
        /// </summary>
        private bool _isCanInvoke = true;
        public bool IsCanInvoke {
            get {
                if(_isCanInvoke == false && !IsContinuous) {
                    return false;
                }
                if(!IsContinuous) {
                    // A new target is searched only between cycles, so the target cannot change
                    // mid-swing.
                    TargetSystem.NeadNewTarget(IsForceTargetFind);
                }
                if(TargetSystem.TargetObject == null) {
                    return false;
                }
                // Buildings are measured from their TargetNode position, other units from their
                // hex position.
                var pos = TargetSystem.TargetObject.IsBuilding ? TargetSystem.TargetNode.Position : TargetSystem.TargetObject.Hex.Position;
                // Because && binds tighter than ||, a running cycle alone is enough. Otherwise the
                // target must be on another command, alive, and within the squared range band.
                // Example: with _maxDistance ≈ 10.5, a target 3 units away (9) qualifies.
                return _rezult = 
                    IsContinuous || TargetSystem.Target != null && TargetSystem.TargetObject.CommandId != TargetSystem.Current.CommandId
                    && TargetSystem.TargetObject.Hp > 0f
                    && (pos - TargetSystem.Current.Hex.Position).sqrMagnitude <= _maxDistance
                    && (pos - TargetSystem.Current.Hex.Position).sqrMagnitude >= _minDistance;
            }
            set {
                _isCanInvoke = value;
            }
        }

        public bool IsContinuous {
            get;
            set;
        }

        /// <summary>
        /// Squared world distances. They hold their defaults until Init copies them from
        /// ObjectStats.
        /// </summary>
        private float _maxDistance = 1;

        /// <summary>
        /// Starts far in the past, so the first Action passes the cooldown check whenever
        /// AttackTime is under 80 s.
        /// </summary>
        private float _lastTime = -80;
        private bool _rezult;
        private float _minDistance;

        public void Action() {
            // Turning runs on every call, even mid-cycle. Pitch and roll are then zeroed to keep
            // the unit upright.
            if(IsRotateToTarget && TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0) {
                var dir = ((Component)TargetSystem.FrozenTarget).transform.position - transform.position;
                if(dir != Vector3.zero) {
                    transform.rotation = Quaternion.LerpUnclamped(transform.rotation, Quaternion.LookRotation(dir), Time.deltaTime * 5f);
                    transform.eulerAngles = new Vector3(0, transform.eulerAngles.y, 0);
                }
            }
            if (IsContinuous) {
                return;
            }

            // The cooldown is measured from the start of the previous cycle.
            if (Time.time - _lastTime < AttackTime) {
                return;
            }

            IsContinuous = true;
            if(Animator != null) {
                // The int overload of Random.Range excludes its upper bound, so this sets 0 or 1.
                Animator.SetFloat(AnimControlVar, UnityEngine.Random.Range(0, 2));
            }
            if(Animator != null) {
                Animator.SetBool(AttackAnimName, true);
            }

            // Freezing fixes who takes the hit at OnAttack, even if TargetObject changes before
            // then.
            TargetSystem.FrozenTarget = TargetSystem.TargetObject;
            if(Animator != null) {
                Animator.speed = AnimatorSpeed;
            }
            Timer.AddTimeEvent(TimeToDamage, OnAttack, true);
            Timer.AddTimeEvent(AttackTime, OnAttackEnd, true);
            _lastTime = Time.time;
        }

        public virtual void OnAttack() {
            if(Animator != null) {
                Animator.SetBool(AttackAnimName, false);
            }
            if (TargetSystem.FrozenTarget != null && TargetSystem.FrozenTarget.Hp > 0) {
                AudioPlayer.Instance.PlayOnObject(transform, AudioTag);
            }
            // Sound plays on every peer, but damage is applied only on the main player, so a hit
            // lands once.
            if (!NetServices.Instance.IsMainPlayer) {
                return;
            }
            if(TargetSystem.FrozenTarget == null) {
                return;
            }
            if (TargetSystem.FrozenTarget.Hp > 0f) {
                AttackData.Attack = UnityEngine.Random.Range(minDamage, maxDamage);
                MergeAttack.SetDamage(AttackData, TargetSystem.FrozenTarget.DefendData);
                // Clearing the frozen target on a kill stops turning toward, and damaging, a dead
                // unit.
                if(TargetSystem.FrozenTarget.Hp <= 0f) {
                    TargetSystem.FrozenTarget = null;
                }
            }
        }

        public event Action<IOrderableAction> ComplateEvent;

        /// <summary>
        /// Ends the cycle without raising ComplateEvent. Only Stop raises it.
        /// </summary>
        public void OnAttackEnd() {
            IsContinuous = false;
            if (Animator != null) {
                Animator.speed = 1f;
            }
        }

        public void Stop() {
            IsContinuous = false;
            if(Animator != null) {
                Animator.speed = 1f;
            }
            OnComplate();
        }

        protected void OnComplate() {
            ComplateEvent?.Invoke(this);
        }

        public void ResetComponent() {
            // Moving the cooldown start back lets the unit attack right after a reset.
            _lastTime = -90;
            Stop();
        }

        public void SysReinit(bool isController) { }

        public virtual void Init() {
            var objectStats = GetComponent<ObjectStats>();
            minDamage = objectStats.MinDamage;
            maxDamage = objectStats.MaxDamage;
            _maxDistance = objectStats.MaxRangeSqr;
            _minDistance = objectStats.MinRangeSqr;

            objectStats.OnMinDamageChanged += value => minDamage = value;
            objectStats.OnMaxDamageChanged += value => maxDamage = value;
            // The events deliver world units, which are squared here to match the squared
            // distances in IsCanInvoke.
            objectStats.OnMinRangeChanged += value => _minDistance = value * value;
            objectStats.OnMaxRangeChanged += value => _maxDistance = value * value;
            objectStats.OnAttakSpeedChanged += value => {
                // AttackTime in seconds is 60 divided by attack speed, so 96 gives 0.625 s.
                AttackTime = 60f / value;
                // When the cycle is shorter than the animation, the animator is sped up to fit.
                // Example: anim 1.5 s, cycle 1.25 s gives speed 1.2. The last change is undone
                // first, so repeated changes do not compound and a slower cycle plays at speed 1.
                TimeToDamage *= AnimatorSpeed;
                AnimatorSpeed = 1;
                if(AttackTime < AttackAnimTime) {
                    AnimatorSpeed = AttackAnimTime / AttackTime;
                    TimeToDamage /= AnimatorSpeed;
                }
            };

            // The starting cycle uses animator speed 1, and TimeToDamage stays unscaled until the
            // first attack speed change.
            AttackTime = 60f / objectStats.AttakSpeed;
            TargetSystem = GetComponent<TargetSystem>();
            Animator = GetComponent<Animator>();
            Timer = GetComponent<Timer>();
            AnimatorSpeed = 1;

            // Passive skills marked IsRezist are left out of AttackData.Skills.
            AditiveSkils = GetComponents<FightSystem.Skill>().Select(mb =>
            {
                var passiveSkill = mb as IPassiveSkill;
                if (passiveSkill == null || passiveSkill.IsRezist)
                    return null;
                return passiveSkill;
            }).Where(mb => mb != null).ToArray();
            // Built once and reused. Only Attack is overwritten on each hit.
            AttackData = new AttackData() {
                AttackType = objectStats.attackType,
                EffectController = GetComponent<EffectController>(),
                Parametrs = AttackParametrs,
                Skills = AditiveSkils,
                Stats = objectStats,
                TargetSystem = TargetSystem,
                Target = GetComponent<Target>()
            };
        }
    }
}
