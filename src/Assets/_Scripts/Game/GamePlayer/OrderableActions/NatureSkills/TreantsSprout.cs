/*
 * Implements an active skill that spawns up to summonCount units named by summonObject for the
 * caster's team, on empty neighbours of the caster's hex only, with no wider search. Readiness is
 * kept as an absolute deadline in _cooldownTime. A successful cast starts the continuous phase, in
 * which Action clears the animation after 0.2 seconds and calls Stop after ActivateTime. Stop
 * turns the animation off and raises ComplateEvent.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Способнсоть Росток.
    /// </summary>
    [AddComponentMenu("PlayerObject/Skills/TreantsSprout")]
    class TreantsSprout : Skill, IOrderableAction
    {
        public int order;
        public string summonObject;
        public int summonCount;

        /// <summary>
        /// Absolute time at which the skill becomes ready: now plus RollbackTime after a cast, now
        /// plus one second when nothing could be placed, and -100 after ResetComponent.
        /// </summary>
        private float _cooldownTime;
        /// <summary>
        /// Start of the current cast, used only for the continuous-phase timings.
        /// </summary>
        private float _lastUseTime;

        private bool _isAnimate;

        public void ResetComponent()
        {
            _cooldownTime = -100;
        }

        public void SysReinit(bool isController)
        {
        }

        public int Order
        {
            get { return order; }
            set { order = value; }
        }

        public bool IsCanInvoke
        {
            get { return IsContinuous || _cooldownTime <= Time.time && IsInBattleArea; }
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
                {
                    Stop();
                }
                return; 
            }

            var count = summonCount;
            // Spawns on at most summonCount empty neighbours; if fewer are empty, fewer units
            // appear.
            for (int i = 0; i < AttackData.Target.Hex.Neighbors.Length && count > 0; i++)
            {
                if (!AttackData.Target.Hex.Neighbors[i].IsEmpty(AttackData.Target, 0))
                    continue;

                SpawnUnit(AttackData.Target.Hex.Neighbors[i]);
                count--;
            }

            // When no neighbour was free nothing is summoned and the skill stays non-continuous; it
            // tries again a second later, so the unit fights on meanwhile.
            if (count == summonCount)
            {
                _cooldownTime = Time.time + 1;
                return;
            }

            _cooldownTime = Time.time + RollbackTime;
            _lastUseTime = Time.time;

            IsContinuous = true;
            Activate();
        }

        private void SpawnUnit(HexPathfinding.PathNode node)
        {
            var unit = NetServices.Instance.GetFreeObject(summonObject, AttackData.Target.CommandId, node.Index, transform.rotation);

            MergeAttack.SetSkillDamage(AttackData, unit.GetComponent<Target>().DefendData, this);
        }

        public void Stop()
        {
            Animator.SetBool(ActivationAnimationKey, false);
            IsContinuous = false;

            // Listeners are notified only when a cast finishes, not when a cast is skipped for
            // lack of space.
            if (ComplateEvent != null)
                ComplateEvent(this);
        }

        public event Action<IOrderableAction> ComplateEvent;

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.TreantsSprout; }
        }

        public override void Activate()
        {
            ActiveActivate();
            _isAnimate = true;

            // Activate sets the animator's activation flag itself, so the animation starts with
            // the cast.
            if (Animator != null)
            {
                Animator.SetBool(ActivationAnimationKey, true);
            }
        }

        public override void ScaleStats(float coef)
        {
        }

    }
}
