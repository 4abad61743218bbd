/*
 * Strips positive effects from, and slows, up to ten enemies around the caster's target hex.
 * IsCanInvoke both searches and starts the cooldown: a successful read sets _lastUseTime, fills
 * _targets and leaves _count for Action. Action then starts the active phase and hands each
 * non-hero, non-building target to MergeAttack.SetSkillDamage. The active phase clears the
 * animator flag after 0.2 s and ends after ActivateTime.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.Naga
{
    [AddComponentMenu("PlayerObject/Naga/Purge")]
    class Purge : Skill, IOrderableAction, IPlayerComponent, IAudible
    {
        public int order;

        public float speedReducePercent = 50f;
        public float radius = 450f;

        private float _lastUseTime;
        private int _count;

        /// <summary>
        /// Up to 10 enemies found, nearest first; heroes and buildings among them are skipped.
        /// </summary>
        private readonly Target[] _targets = new Target[10];

        private bool _isAnimate;

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
            speedReducePercent /= 100f;
        }

        public override void ScaleStats(float coef)
        {
        }

        public int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        public bool IsCanInvoke
        {
            get
            {
                if (IsContinuous)
                {
                    return true;
                }

                // The comparison is strict, so at exactly RollbackTime after the last use the
                // skill is still not ready. Being outside the battle area, or finding nobody, adds
                // a second to _lastUseTime instead.
                bool RollbackTimePassed = _lastUseTime + RollbackTime < Time.time;
                if (!RollbackTimePassed)
                {
                    return false;
                }
                else if (!IsInBattleArea)
                {
                    _lastUseTime += 1f;
                    return false;
                }
                else
                {
                    _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, _targets);
                    if (_count > 0)
                    {
                        _lastUseTime = Time.time;
                    }
                    else
                    {
                        _lastUseTime += 1f;
                        return false;
                    }
                }
                return true;
            }
            set
            {

            }
        }

        public bool IsContinuous { get; set; }

        public void Action()
        {
            if (IsContinuous)
            {
                if (_isAnimate && _lastUseTime + 0.2f <= Time.time)
                {
                    _isAnimate = false;

                    // The animation bool is switched off 0.2 s into the active phase. Stop
                    // switches it off again in case the phase ends first.
                    Animator.SetBool(ActivationAnimationKey, _isAnimate);
                }

                if (_lastUseTime + ActivateTime <= Time.time)
                {
                    Stop();
                }
            }
            else
            {
                IsContinuous = true;
                Activate();
                for (int i = 0; i < _count; i++)
                {
                    if (_targets[i].DefendData.Stats.IsHero || _targets[i].IsBuilding) continue;
                    MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
                }
            }


        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;

            Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }

        public override ObjectEffect Effect
        {
            get
            {
                return ObjectEffect.Purget;
            }
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            var effects = target.EffectController.PositivEffects();

            for (int i = 0; i < effects.Count; i++)
            {
                target.EffectController.UpdateEffect(effects[i],
                    effect =>
                    {
                        effect.Time = 0;
                    });
            }

            // Slows by a share of base speed and clamps the result to the range 0 to base. With
            // base 4 and share 0.5, a target at 4 drops to 2. A target already at 1 drops to 0,
            // and EndEffectTarget then raises it to 2, not back to 1.
            target.Stats.Speed = Mathf.Clamp(target.Stats.Speed - target.Stats.speed * speedReducePercent, 0, target.Stats.speed);
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Speed = Mathf.Clamp(target.Stats.Speed + target.Stats.speed * speedReducePercent, 0, 
                target.Stats.speed);
        }


        public event Action<IOrderableAction> ComplateEvent;

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        public override void Activate()
        {
            _isAnimate = true;
            ActiveActivate();
        }
    }
}
