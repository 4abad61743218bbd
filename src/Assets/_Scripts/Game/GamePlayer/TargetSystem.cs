/*
 * Base for a unit's target selection, over one static set of attackable targets shared by all
 * instances and emptied whenever a scene unloads. Static Registration and Unsubscribe maintain
 * that set; derived classes provide Current and the area queries, while the helpers here pick
 * fortified targets by command and distance. TargetOrder keeps attackers sorted by priority with a
 * six-second expiry. SelectPredicate decides enemy and friend matches from command ids, air or
 * ground attack ability, and each target's own predicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.Game.GamePlayer.Sync;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using Grid = Assets._Scripts.Game.HexPathfinding.Grid;

namespace Assets._Scripts.Game.GamePlayer
{
    public abstract class TargetSystem : MonoBehaviour, IPlayerComponent
    {
        public const string AttackTag = "DestructibleTarget";

        /// <summary>
        /// Static, so every TargetSystem reads and edits the same set; HashSet order is
        /// unspecified, so FirstOrDefault picks from it are not stable.
        /// </summary>
        static public readonly HashSet<ITarget> Targets;

        protected readonly byte[] AllEnamyIds = new byte[] { 0, 1 };

        /// <summary>
        /// Command ids that DefaultMatching treats as hostile; by default both 0 and 1.
        /// </summary>
        protected byte[] EnamyIds = { 0, 1 };

        public Grid Grid
        {
            get { return GridBuilder.Instance.Grid; }
        }

        public Transform Target { get; protected set; }
        public ITarget TargetObject { get; protected set; }

        public ITarget FrozenTarget { get; set; }

        public bool IsAttackableTarget { get; set; }

        public PathNode TargetNode { get; set; }

        public SelectPredicate Matching { get; set; }

        public abstract IDynamicTarget Current { get; protected set; }

        public abstract void SetNextTarget();

        public abstract void NeadNewTarget(bool force);

        /// <summary>
        /// Every target gets the tag, even one that is not attackable, but only attackable ones
        /// join the set; the target must be a Component, since it is cast to one.
        /// </summary>
        public static void Registration(ITarget target)
        {
            ((Component)target).tag = AttackTag;
            if (!target.IsAttackable) return;
            Targets.Add(target);
        }

        public static void Unsubscribe(ITarget target)
        {
            Targets.Remove(target);
        }

        static TargetSystem()
        {
            Targets = new HashSet<ITarget>();

            // Clearing on every unload means targets must register again in each scene.
            SceneManager.sceneUnloaded += _ => { Targets.Clear(); };
        }

        protected void SetStaticTarget(int commandId)
        {
            // Takes any fortified target of the given command regardless of distance; when there
            // is none, Target is cleared as well.
            TargetObject = Targets.FirstOrDefault(t =>
            {
                return t.DefType == DefType.Fortired && commandId == t.CommandId;
            });

            if (TargetObject == null)
            {
                Target = null;
                return;
            }

            Target = ((Component)TargetObject).transform;
        }

        protected void SetNearStaticTarget(int commandId, Vector3 startPos)
        {
            // Picks the fortified target of the command that is closest to startPos by squared
            // distance, and also stores its hex in TargetNode, which SetStaticTarget leaves
            // untouched.
            TargetObject = Targets.Where(t => t.DefType == DefType.Fortired && commandId == t.CommandId).OrderBy(t => (((Component)t).transform.position - startPos).sqrMagnitude).FirstOrDefault();

            if (TargetObject == null)
            {
                Target = null;
                return;
            }

            Target = ((Component)TargetObject).transform;
            TargetNode = TargetObject.Hex;
        }

        public ITarget NearFriendstatictarget()
        {
            return Targets.FirstOrDefault(t =>
            {
                // Uses Current's command, so Current must be set first.
                return t.DefType == DefType.Fortired && Current.CommandId == t.CommandId;
            });
        }


        public class TargetOrder
        {
            public const int DEFAULT_ORDER = 1;
            public const int PRIORITY_ORDER = 0;
            public const int NOT_PRIORITY_ORDER = 2;
            private const float TIME_TRESHOLD = 6f;

            private readonly List<PriorityTarget> _targets = new List<PriorityTarget>(20);

            public void AddTarget(IDynamicTarget target, int order)
            {
                var priorityTarget = _targets.Find(p => p.Target == target);
                // A new attacker gets an entry that expires six seconds from now. An existing one
                // has its expiry refreshed, and if its order is unchanged it keeps its place.
                if (priorityTarget == null)
                    priorityTarget = new PriorityTarget() { Target = target, Order = order, TimeRemove = Time.time + TIME_TRESHOLD };
                else
                {
                    priorityTarget.TimeRemove = Time.time + TIME_TRESHOLD;
                    if (priorityTarget.Order != order)
                    {
                        priorityTarget.Order = order;
                        _targets.Remove(priorityTarget);
                    }
                    else return;
                }
                // Inserts after the last entry with a smaller order, which keeps the list
                // ascending and puts the newest first among equals: adding order 1 to orders
                // [0,1,2] finds index 0, inserts at 1 and gives [0,1new,1,2].
                _targets.Insert(Mathf.Clamp(_targets.FindLastIndex(p => p.Order < order) + 1, 0, 100), priorityTarget);
            }

            public IDynamicTarget GetPriorityTardet()
            {
                // Once 20 or more entries build up, all dead or expired ones are purged in one
                // pass.
                if (_targets.Count >= 20)
                {
                    for (var i = 0; i < _targets.Count; i++)
                    {
                        if (_targets[i].Target.Hp <= 0 || _targets[i].TimeRemove < Time.time)
                        {
                            _targets.RemoveAt(i);
                            i--;
                        }
                    }
                }
                // The index never moves past 0: each dead or expired head is removed and the new
                // head is checked, so the method returns the first live entry, which has the
                // lowest order and is newest among equals.
                for (var i = 0; i < _targets.Count; i--, i++)
                {
                    if (_targets[i].Target.Hp > 0 && _targets[i].TimeRemove > Time.time)
                        return _targets[i].Target;
                    else
                        _targets.RemoveAt(i);
                }
                return null;
            }

            public void Clear()
            {
                _targets.Clear();
            }
        }

        public class PriorityTarget
        {
            public IDynamicTarget Target;
            public int Order;
            public float TimeRemove;
        }

        public class SelectPredicate
        {
            private List<Predicate<ITarget>> _predicates;
            private TargetSystem _targetSystem;

            public SelectPredicate(TargetSystem targetSystem)
            {
                // Every selector starts with the enemy check, so any added predicates only narrow
                // it further.
                _predicates = new List<Predicate<ITarget>> { IsEnemy };
                _targetSystem = targetSystem;

            }

            public Predicate<ITarget> IsEnemy
            {
                get { return DefaultMatching; }
            }

            public Predicate<ITarget> IsFriend
            {
                get { return DefaultFriendMatching; }
            }

            public void AddPredicate(Predicate<ITarget> predicate)
            {
                _predicates.Add(predicate);
            }

            public void RemovePredicate(Predicate<ITarget> predicate)
            {
                _predicates.Remove(predicate);
            }

            public bool CheckTerget(ITarget target, Predicate<ITarget> aditivePredicate = null)
            {
                if (aditivePredicate != null && !aditivePredicate(target)) return false;
                // The optional extra predicate is tested first, then every registered one must
                // accept the target.
                return _predicates.TrueForAll(p => p(target));
            }

            private bool DefaultMatching(ITarget target)
            {
                if (target == null) return false;
                if (target.Hp <= 0) return false;
                if (!Array.Exists(_targetSystem.EnamyIds, id => id == target.CommandId)) return false;

                var attStats = _targetSystem.Current.DefendData.Stats;
                var defStats = target.DefendData.Stats;

                // Buildings skip the air/ground check; otherwise a flying target needs an air
                // attacker and a ground target needs a ground attacker.
                if (!target.IsBuilding)
                {
                    if ((defStats.IsFly && !attStats.IsAirAttacker) || (!defStats.IsFly && !attStats.IsGroundAttacker))
                    {
                        return false;
                    }
                }

                // The target's own predicates are tested against the attacking unit, letting a
                // target refuse certain attackers; when there are none, the check is skipped.
                if (target.TargetingPredicates.Count != 0 && !target.TargetingPredicates.TrueForAll(p => p(_targetSystem.Current))) return false;

                return true;
            }

            private bool DefaultFriendMatching(ITarget target)
            {
                if (target == null) return false;
                if (target.Hp <= 0) return false;
                if (target.CommandId != _targetSystem.Current.CommandId) return false;
                return true;
            }
        }


        protected TargetSystem()
        {
        }

        public abstract void Stop();

        public abstract void ResetComponent();

        public abstract void SysReinit(bool isController);

        public abstract void CheckTarget(RaycastHit hit);
        public abstract void CheckTarget(PathNode[] pathNodes);

        public abstract int GetEnamyesInArea(Index center, float radius, Target[] targets);
        public abstract int GetEnamyesInArea(Index center, float radius, Vector3[] offset, Target[] targets);
        public abstract int GetEnamyesInArea(Index center, Vector3 halfExtends, Quaternion rotation, Target[] targets);
        public abstract int GetFriendsInArea(Index center, float radius, Target[] targets);
        public abstract void AddAttacker(IDynamicTarget attacker, int order);
    }
}
