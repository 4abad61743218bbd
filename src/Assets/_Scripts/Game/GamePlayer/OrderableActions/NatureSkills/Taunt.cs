/*
 * Implements an active skill that applies its effect to every nearby enemy that is neither a
 * building nor a hero. The effect makes each such enemy add user.TargetSystem.Current to its
 * attackers with PRIORITY_ORDER. IsCanInvoke fills the shared buffer and count that Action then
 * walks, so the two must run in that order. After the cast the skill stays continuous until
 * ActivateTime passes.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Способность Издевательство.
    /// </summary>
    [AddComponentMenu("PlayerObject/Nature/Taunt")]
    class Taunt : Skill, IOrderableAction
    {
        public int order;

        /// <summary>
        /// Радиус действия.
        /// </summary>
        public float radius = 350.0f;

        private bool _isAnimate;

        /// <summary>
        /// Static twenty-slot buffer shared by every Taunt instance; Action reads what the latest
        /// search wrote, up to _count.
        /// </summary>
        private static readonly Target[] Targets = new Target[20];

        private float _lastUseTime;

        private int _count;

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Taunt; }
        }

        #region IOrderableAction Members

        public int Order
        {
            get { return order; }
            set { }
        }

        public bool IsCanInvoke
        {
            get
            {
                // If the skill is neither continuous nor off cooldown, it refuses without
                // searching.
                if (!IsContinuous && !(_lastUseTime + RollbackTime <= Time.time))
                    return false;

                if (IsContinuous)
                    return true;

                if (!IsInBattleArea)
                {
                    // Failed checks move the last-use time one second forward, so searches repeat
                    // about once a second after the cooldown.
                    _lastUseTime++;
                    return false;
                }

                _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, Targets);

                if (_count < 1)
                {
                    _lastUseTime++;
                    return false;
                }

                // One eligible enemy is enough to allow the cast; Action later applies the effect
                // to every eligible one.
                for (int i = 0; i < _count; i++)
                {
                    if (Targets[i].IsBuilding || Targets[i].DefendData.Stats.IsHero)
                        continue;
                    return true;
                }
                _lastUseTime++;
                return false;
            }
            set { }
        }

        public bool IsContinuous
        {
            get;
            set;
        }

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
        }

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
                {
                    Stop();
                }
                return;
            }

            for (int i = 0; i < _count; i++)
            {
                // Skips heroes, tested here through Stats.isHero, and buildings.
                if (Targets[i].DefendData.Stats.isHero || Targets[i].IsBuilding)
                    continue;

                MergeAttack.SetSkillDamage(AttackData, Targets[i].DefendData, this);
            }

            _lastUseTime = Time.time;
            IsContinuous = true;
            Activate();
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            // Enemies without a TargetSystem receive the effect but no change to their attacker
            // list.
            if (target.TargetSystem)
            {
                target.TargetSystem.AddAttacker(user.TargetSystem.Current, TargetSystem.TargetOrder.PRIORITY_ORDER);
            }
        }

        public override void Activate()
        {
            ActiveActivate();
            _isAnimate = true;
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
            Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }
        #endregion

        #region IPlayerComponent Members

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        #endregion
        public event Action<IOrderableAction> ComplateEvent;
    }
}
