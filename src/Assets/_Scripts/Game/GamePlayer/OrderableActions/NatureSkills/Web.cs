/*
 * Implements an active skill that roots one nearby enemy: while the effect lasts the target's
 * Speed is 0, and when it ends Speed is restored from the base speed value. IsCanInvoke picks the
 * first enemy in range that can receive the Web effect and is neither a building nor a hero, and
 * stores its index for Action. After casting, the skill stays continuous until ActivateTime
 * passes.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Nature/Web")]
    class Web : Skill, IOrderableAction
    {
        public int order;

        /// <summary>
        /// Радиус действия.
        /// </summary>
        public float radius = 450.0f;

        /// <summary>
        /// Время последнего использования.
        /// </summary>
        private float _lastUseTime = -100;

        /// <summary>
        /// Static twenty-slot buffer shared by every Web instance; only the first _count entries
        /// come from the latest search.
        /// </summary>
        private static readonly Target[] Targets = new Target[20];

        private int _count;

        private int _index;

        private bool _isAnimate;

        #region IOrderableAction Members

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public bool IsCanInvoke
        {
            get
            {
                // Reads as IsContinuous || (cooldown passed && IsInBattleArea); the -100 start
                // value means the cooldown is already over at the first check unless RollbackTime
                // exceeds Time.time plus 100.
                if (IsContinuous || _lastUseTime + RollbackTime <= Time.time && IsInBattleArea)
                {
                    if (IsContinuous)
                        return true;
                }
                else
                    return false;

                _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, Targets);

                for (int i = 0; i < _count; i++)
                {
                    var effectController = Targets[i].DefendData.EffectController;
                    // Enemies whose EffectController reports they cannot take this effect are
                    // passed over, so the cast is not spent on them.
                    if (effectController == null || !effectController.IsCanAddEffectTarget(Effect) || Targets[i].DefendData.Stats.IsBuilding || Targets[i].DefendData.Stats.IsHero)
                        continue;
                    _index = i;
                    return true;
                }
                // A failed search moves the last-use time one second forward, spacing out retries.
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

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Web; }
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
            
            // Uses the index stored by the preceding IsCanInvoke.
            MergeAttack.SetSkillDamage(AttackData, Targets[_index].DefendData, this);
            IsContinuous = true;
            Activate();
            _lastUseTime = Time.time;
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
            Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }
        #endregion

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Speed = 0;
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            // Restores from Stats.speed rather than a saved value, so other changes made to Speed
            // during the effect are not kept.
            target.Stats.Speed = target.Stats.speed;
        }

        #region IPlayerComponent Members

        public void ResetComponent()
        {
        }

        public void SysReinit(bool isController)
        {
        }

        #endregion

        public override void Activate()
        {
            _isAnimate = true;
            ActiveActivate();
        }

        public event Action<IOrderableAction> ComplateEvent;
    }
}
