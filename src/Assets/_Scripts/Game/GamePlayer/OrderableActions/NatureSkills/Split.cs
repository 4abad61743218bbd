/*
 * Implements a one-time death skill that, after a delay, spawns summonCount units of UnitName for
 * the dying unit's team. IsCanInvoke becomes true once the unit's Hp reaches zero while IsUsed is
 * still false, and the first Action call marks the skill used and starts the continuous phase.
 * Later Action calls clear the animation after 0.2 seconds and, once ActivateTime has passed,
 * place the units and call Stop. ResetComponent clears IsUsed so a reused object can split again.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Nature/Split")]
    class Split : Skill, IOrderableAction
    {
        public int order;

        public int summonCount = 2;

        public string UnitName;

        private float _lastUseTime;

        private bool _isAnimate;

        /// <summary>
        /// Set on the first Action and cleared only in ResetComponent, so a unit splits once per
        /// life.
        /// </summary>
        private bool IsUsed;

        /// <summary>
        /// Радиус поисков свободной гексы для спавна.
        /// </summary>
        public float searchRadiys = 450.0f;

        /// <summary>
        /// Allocated by the first fallback search and refilled in place on later ones.
        /// </summary>
        private HexPathfinding.PathNode[] _pathNodes;
        private int _hexCount;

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
                if (IsContinuous)
                    return true;
                if (IsUsed)
                    return false;
                return AttackData.Target.Hp <= 0; 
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
            get { return ObjectEffect.Split; }
        }

        public override void Init()
        {
            base.Init();
            // Converts the search radius to grid units and then to whole hexes, truncated: 450
            // with RangeKof 1.5 and hex r 50 gives 6. The division is in place, so each Init call
            // divides again.
            searchRadiys /= ObjectStats.RangeKof;
            _hexCount = (int)(searchRadiys / AttackData.TargetSystem.Grid.HexSettings.r);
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
                    // Empty neighbours of the unit's hex are filled first; with summonCount 2 and
                    // one empty neighbour, one unit goes there and one is left for the wider
                    // search.
                    var count = summonCount;
                    for (int i = 0; i < AttackData.Target.Hex.Neighbors.Length && count > 0; i++)
                    {
                        if (!AttackData.Target.Hex.Neighbors[i].IsEmpty(AttackData.Target, 0))
                            continue;
                        count--;
                        SpawnUnit(AttackData.Target.Hex.Neighbors[i]);
                    }

                    // Units still owed go to the nearest empty nodes within _hexCount hexes,
                    // sorted by distance from the unit's hex; if none are empty, fewer units than
                    // summonCount appear.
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
                    Stop();
                }
                return; 
            }

            IsUsed = true;
            _lastUseTime = Time.time;
            IsContinuous = true;

            Activate();
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
            Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }

        private void SpawnUnit(HexPathfinding.PathNode node)
        {
            var unit = NetServices.Instance.GetFreeObject(UnitName, AttackData.Target.CommandId, node.Index, transform.rotation);
            // Applies this skill's effect to each spawned unit.
            MergeAttack.SetSkillDamage(AttackData, unit.GetComponent<Target>().DefendData, this);
        }
        #endregion

        #region IPlayerComponent Members

        public void ResetComponent()
        {
            IsUsed = false;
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
