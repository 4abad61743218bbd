/*
 * Implements a healing skill that restores HillHp either to the caster or to one wounded ally
 * nearby. IsCanInvoke searches friends around the caster's hex and stores the index of the first
 * one missing at least half of HillHp, so Action must follow it. Action heals the caster instead
 * whenever the caster is missing more than half. After the cast the skill stays continuous,
 * clearing its animation after 0.2 seconds and stopping after ActivateTime.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Cпособность "Касание природы"
    /// </summary>
    [AddComponentMenu("PlayerObject/Nature/NaturesTouch")]
    class NaturesTouch : Skill, IOrderableAction
    {
        public int order;

        private bool _isAnimate;

        /// <summary>
        /// Радиус действия.
        /// </summary>
        public float radius = 450.0f;

        /// <summary>
        /// Лечение себя.
        /// </summary>
        public float hillHp = 75.0f;

        /// <summary>
        /// Время последнего использования.
        /// </summary>
        private float _lastUseTime;

        /// <summary>
        /// Static, so the four slots are shared by every NaturesTouch instance; _index refers to
        /// whatever the last search wrote.
        /// </summary>
        private static readonly Target[] Targets = new Target[4];

        private int _count;

        private int _index;

        public float HillHp
        {
            get;
            set;
        }

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.NaturesTouch; }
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
                // && binds tighter than ||, so this reads IsContinuous || (cooldown passed &&
                // IsInBattleArea); a continuous skill returns true at once.
                if(IsContinuous || _lastUseTime + RollbackTime <= Time.time && IsInBattleArea)
                {
                    if(IsContinuous)
                        return true;
                }
                else
                    return false;

                _count = AttackData.TargetSystem.GetFriendsInArea(AttackData.Target.Hex.Index, radius, Targets);

                // Allies need missing Hp of at least half the heal. With HillHp 75 the threshold
                // is 37.5, so an ally at 170 of 200 (missing 30) is skipped and one at 150 of 200
                // (missing 50) is chosen. Allies without an EffectController are skipped too.
                var halfHillHp = HillHp/2;
                for (int i = 0; i < _count; i++)
                {
                    if (Targets[i].DefendData.EffectController == null || Targets[i].DefendData.Stats.Hp - Targets[i].Hp < halfHillHp)
                        continue;
                    _index = i;
                    return true;
                }

                // A failed search moves the cooldown one second forward, spacing out further
                // searches.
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
            HillHp = NetServices.CalculateCoeffDamage(hillHp, coef);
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

            // The self-heal takes priority and uses a strict comparison, unlike the ally check;
            // the result is clamped to the caster's maximum Hp.
            if(AttackData.Stats.Hp - AttackData.Target.Hp > HillHp/2)
            {
                AttackData.Target.Hp = Mathf.Clamp(AttackData.Target.Hp + HillHp, 0, AttackData.Stats.Hp);
                MergeAttack.SetSkillDamage(AttackData, AttackData.Target.DefendData, this);
            }
            else
            {
                Targets[_index].Hp = Mathf.Clamp(Targets[_index].Hp + HillHp, 0, Targets[_index].DefendData.Stats.Hp);
                MergeAttack.SetSkillDamage(AttackData, Targets[_index].DefendData, this);
            }

            Activate();
            _lastUseTime = Time.time;
            IsContinuous = true;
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
