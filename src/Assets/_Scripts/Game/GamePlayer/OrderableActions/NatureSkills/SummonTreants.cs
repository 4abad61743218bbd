/*
 * Implements an active skill that, as soon as it is cast, spawns summonCount units named by
 * summonObject for the caster's team around the caster's hex, applying this skill's effect to
 * each. Empty neighbours are used first, then the nearest empty nodes within the hex count derived
 * from searchRadiys in Init. After the cast the skill stays continuous until ActivateTime has
 * passed, and ResetComponent makes it ready again immediately.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Способность Призыва Древоней.
    /// </summary>
    [AddComponentMenu("PlayerObject/Nature/SummonTreants")]
    class SummonTreants : Skill, IOrderableAction
    {
        public int order;
        public int summonCount;
        public string summonObject;
        public float searchRadiys;

        private float _lastUseTime;

        private bool _isAnimate;

        private int _hexCount;
        private HexPathfinding.PathNode[] _pathNodes;

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.SummonTreants; }
        }

        #region IOrderableAction Members

        public int Order
        {
            get { return order; }
            set { }
        }

        public bool IsCanInvoke
        {
            // Reads as IsContinuous || (cooldown passed && IsInBattleArea); there is no target
            // search, since units are placed around the caster.
            get { return IsContinuous || _lastUseTime + RollbackTime <= Time.time && IsInBattleArea; }
            set { }
        }

        public bool IsContinuous
        {
            get;
            set;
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
            // The cast time and the continuous flag are set before spawning; the continuous branch
            // above measures both the 0.2-second animation window and ActivateTime from this time.
            _lastUseTime = Time.time;
            IsContinuous = true;
            var count = summonCount;
            for (int i = 0; i < AttackData.Target.Hex.Neighbors.Length && count > 0; i++)
            {
                if (!AttackData.Target.Hex.Neighbors[i].IsEmpty(AttackData.Target, 0))
                    continue;
                count--;
                SpawnUnit(AttackData.Target.Hex.Neighbors[i]);
            }
            // With summonCount 3 and two empty neighbours, one unit is still owed and goes to the
            // nearest empty node after the distance sort; if no node is empty, fewer than
            // summonCount units appear.
            if (count > 0)
            {
                if (_pathNodes == null)
                {
                    _pathNodes = AttackData.TargetSystem.Grid.GetNodes(AttackData.Target.Hex.Index, _hexCount);
                }
                else
                {
                    AttackData.TargetSystem.Grid.GetNodesNonAlloc(AttackData.Target.Hex.Index, _hexCount, _pathNodes);
                }

                HexPathfinding.NodeDistanceSorter.Sort(_pathNodes, AttackData.Target.Hex.Index);

                for (int i = 0; i < _pathNodes.Length && count > 0; i++)
                {
                    if (!_pathNodes[i].IsEmpty(AttackData.Target, 0))
                        continue;
                    count--;
                    SpawnUnit(_pathNodes[i]);
                }
            }
            Activate();
        }

        private void SpawnUnit(HexPathfinding.PathNode node)
        {
            var unit = NetServices.Instance.GetFreeObject(summonObject, AttackData.Target.CommandId, node.Index, transform.rotation);

            MergeAttack.SetSkillDamage(AttackData, unit.GetComponent<Target>().DefendData, this);
        }

        #endregion

        public override void Activate()
        {
            ActiveActivate();
            _isAnimate = true;
        }

        public override void Init()
        {
            base.Init();
            searchRadiys /= ObjectStats.RangeKof;
            _hexCount = (int)(searchRadiys / AttackData.TargetSystem.Grid.HexSettings.r);
        }

        public override void ScaleStats(float coef)
        {
        }

        /// <summary>
        /// Stop clears only the flags; the animator bool is set false solely by the 0.2-second
        /// check in Action.
        /// </summary>
        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
        }

        #region IPlayerComponent Members

        public void ResetComponent()
        {
            // -100 puts the last use far in the past so the cooldown check passes on the next
            // IsCanInvoke.
            _lastUseTime = -100;
        }

        public void SysReinit(bool isController)
        {
        }

        #endregion

        public event Action<IOrderableAction> ComplateEvent;
    }
}
