/*
 * Implements an active skill that marks one nearby enemy with a damage-over-time effect and
 * summons spider units for the caster's side when that enemy dies from it. IsCanInvoke searches
 * enemies around the caster's hex, picks the first that is neither a building nor a hero, and
 * stores its index, so it has to run before Action, which applies the effect to that stored
 * target. While IsContinuous is set, later Action calls only turn off the activation animation
 * after 0.2 seconds and call Stop once ActivateTime has passed. TimeEffectTarget deals the
 * per-tick damage and starts the summoning when the target's Hp reaches zero.
 */
using System;
using System.Linq;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    /// <summary>
    /// Способность Инфестация.
    /// </summary>
    [AddComponentMenu("PlayerObject/Nature/Infest")]
    class Infest : Skill, IOrderableAction
    {
        public int order;
        /// <summary>
        /// Радиус действия.
        /// </summary>
        public float radius = 450f;

        public int summonCount = 2;

        public string UnitName = "Forest Spider";

        /// <summary>
        /// Five-slot buffer reused by each area search in IsCanInvoke; only its first _count
        /// entries hold results from the latest search.
        /// </summary>
        private readonly Target[] _targets = new Target[5];

        /// <summary>
        /// Time of the last cast; IsCanInvoke also moves it one second forward on each failed check
        /// to space out repeated searches.
        /// </summary>
        private float _lastUseTime;

        private int _count;

        private bool _isAnimate;

        /// <summary>
        /// Search radius in whole hexes, set in Init and passed to the grid when the caster's
        /// neighbours cannot hold every summon.
        /// </summary>
        private int _hexCount;

        /// <summary>
        /// Index into _targets chosen by IsCanInvoke, or -1 when no eligible enemy was found.
        /// </summary>
        private int _index;

        /// <summary>
        /// Node buffer allocated by the first fallback search and refilled in place by later ones.
        /// </summary>
        private HexPathfinding.PathNode[] _pathNodes;
        #region DamagePerSecond

        public float damagePerSecond = 20f;

        public float Damage { get; set; }
        public float DamagePerSecond { get; set; }

        /// <summary>
        /// Ульта.
        /// </summary>
        public float damage = 100;
        #endregion

        public override void Init()
        {
            base.Init();
            // Converts the inspector radius into grid units and then into a hex count truncated
            // toward zero: 450 with a RangeKof of 1.5 and a hex r of 50 gives 300 and 6 hexes. The
            // division is done in place, so every Init call shrinks radius again.
            radius /= ObjectStats.RangeKof;
            _hexCount = (int)(radius / AttackData.TargetSystem.Grid.HexSettings.r);

            //Out Damage
            AttackData.Attack = Damage;
        }

        /// <summary>
        /// Scales the one-off damage and the per-tick damage by the same coefficient and pushes the
        /// scaled value into AttackData.Attack, which Init also copies; until ScaleStats runs,
        /// Damage is 0.
        /// </summary>
        public override void ScaleStats(float coef)
        {
            Damage = NetServices.CalculateCoeffDamage(damage, coef);
            AttackData.Attack = Damage;
            DamagePerSecond = NetServices.CalculateCoeffDamage(damagePerSecond, coef);
        }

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
                {
                    return true;
                }
                // The cooldown uses a strict comparison: with _lastUseTime 10 and RollbackTime 5,
                // the skill is ready only once Time.time exceeds 15.
                var rollbackPassed = _lastUseTime + RollbackTime < Time.time;
                if (!rollbackPassed)
                    return false;
                if (!IsInBattleArea)
                {
                    // Each failing check after the cooldown moves _lastUseTime one second forward;
                    // in the example above, a failed check at 15.5 sets it to 11, so the next
                    // search waits until 16.
                    _lastUseTime++;
                    return false;
                }
                _count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, _targets);
                if (_count <= 0)
                {
                    _lastUseTime++;
                    return false;
                }

                // Takes the first enemy that is neither a building nor a hero; later entries are
                // not considered.
                _index = -1;
                for (int i = 0; i < _count; i++)
                {
                    if (_targets[i].IsBuilding || _targets[i].DefendData.Stats.IsHero)
                        continue;
                    _index = i;
                    break;
                }

                if (_index < 0)
                {
                    _lastUseTime++;
                    return false;
                }

                return true;
            }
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
                // Continuous phase: the animation flag is cleared 0.2 seconds after the cast, and
                // the skill ends once ActivateTime has passed.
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
            IsContinuous = true;

            Activate();
            _lastUseTime = Time.time;
            // Applies this skill's effect to the target chosen by the last IsCanInvoke; _index is
            // non-negative only when IsCanInvoke returned true on its non-continuous path.
            MergeAttack.SetSkillDamage(AttackData, _targets[_index].DefendData, this);
        }

        public void Stop()
        {
            IsContinuous = false;
            _isAnimate = false;
            Animator.SetBool(ActivationAnimationKey, _isAnimate);
        }

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Infest; }
        }

        /// <summary>
        /// Alternative summon keyed to an action's component. If no neighbour of that unit's hex is
        /// empty, one boss spider is spawned on the unit's own hex. Otherwise two ordinary spiders
        /// appear, one on the unit's hex and one on the first empty neighbour, all owned by that
        /// unit's team.
        /// </summary>
        private void RiseSpider_OnDeath(IOrderableAction action)
        {
            var target = ((Component)action).GetComponent<Target>();
            var node = target.Hex.Neighbors.FirstOrDefault(neighbor => neighbor.IsEmpty(target, 0));
            if (node == null)
            {
                NetServices.Instance.GetFreeObject("Forest Spider Boss", target.CommandId, target.Hex.Index, transform.rotation);
            }
            else
            {
                NetServices.Instance.GetFreeObject("Forest Spider", target.CommandId, target.Hex.Index, transform.rotation);
                NetServices.Instance.GetFreeObject("Forest Spider", target.CommandId, node.Index, transform.rotation);
            }
        }

        /// <summary>
        /// Spawns up to summonCount units of UnitName for the caster's team. It first fills empty
        /// neighbours of the caster's own hex, then any still owed go to nodes within _hexCount
        /// hexes of the dead target, sorted by distance from it. With summonCount 2 and one empty
        /// caster neighbour, one unit goes there and one goes on the nearest empty node around the
        /// target.
        /// </summary>
        private void RiseSpider_OnDeath(Target target)
        {
            var count = summonCount;
            for (int i = 0; i < AttackData.Target.Hex.Neighbors.Length && count > 0; i++)
            {
                if (!AttackData.Target.Hex.Neighbors[i].IsEmpty(AttackData.Target, 0))
                    continue;
                count--;
                SpawnUnit(AttackData.Target.Hex.Neighbors[i]);
            }

            if (count > 0)
            {
                if (_pathNodes == null)
                {
                    _pathNodes = AttackData.TargetSystem.Grid.GetNodes(target.Hex.Index, _hexCount);
                }
                else
                {
                    AttackData.TargetSystem.Grid.GetNodesNonAlloc(target.Hex.Index, _hexCount, _pathNodes);
                }

                HexPathfinding.NodeDistanceSorter.Sort(_pathNodes, target.Hex.Index);

                for (int i = 0; i < _pathNodes.Length && count > 0; i++)
                {
                    if (!_pathNodes[i].IsEmpty(target, 0))
                        continue;
                    count--;
                    SpawnUnit(_pathNodes[i]);
                }
            }
        }

        private void SpawnUnit(HexPathfinding.PathNode node)
        {
            NetServices.Instance.GetFreeObject(UnitName, AttackData.Target.CommandId, node.Index, transform.rotation);
        }

        #endregion

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
        }

        public override void TimeEffectTarget(ObjectData user, ObjectData target)
        {
            // Each tick removes DamagePerSecond from the target's Hp, passed through
            // MergeAttack.GetDamage with the caster's attack type and the target's defence.
            target.Target.Hp -= MergeAttack.GetDamage(DamagePerSecond, AttackData.AttackType, Parametrs, target.Target.DefendData, AttackData);
            
            if (target.Target.Hp <= 0)
            {
                RiseSpider_OnDeath(target.Target);
                // Once the summon has happened, sets the remaining time of this effect on the
                // target to 0.
                target.EffectController.UpdateEffect(Effect, (act) => act.Time = 0);
            }
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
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
            // Sets the animation flag before ActiveActivate; the continuous phase of Action clears
            // it.
            _isAnimate = true;
            ActiveActivate();
        }

        public event Action<IOrderableAction> ComplateEvent;
    }
}
