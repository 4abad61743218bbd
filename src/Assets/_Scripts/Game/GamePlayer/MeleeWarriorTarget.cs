/*
 * Picks targets for a melee unit on a hex grid. Candidates come from attackers queued through
 * AddAttacker, from neighbouring hex nodes, and from an area search over all registered targets.
 * NeadNewTarget tries these sources in that order, keeping a candidate only if it is no farther
 * than the current target. Init sets Matching, Current and the enemy command ids, and
 * ResetComponent marks the unit as playing, so later command changes force an immediate new
 * search.
 */
using System.Collections;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    [AddComponentMenu("PlayerObject/MeleeWarriorTarget")]
    class MeleeWarriorTarget : TargetSystem, IInitializable
    {
        /// <summary>
        /// Frame of the last full search in NeadNewTarget, used for its 12-frame limit.
        /// </summary>
        int _frameCount;
        /// <summary>
        /// Frame in which a target was last taken or checked, so later calls in the same frame
        /// return early.
        /// </summary>
        int _lastFrame;
        bool _isPlay = false;
        const float Sqrt2 = 1.4142135f;
        /// <summary>
        /// Queue of attackers reported by AddAttacker; NeadNewTarget takes its priority entry
        /// first, and both Stop and command changes clear it.
        /// </summary>
        readonly TargetOrder _targetOrder = new TargetOrder();

        public override IDynamicTarget Current { get; protected set; }

        IEnumerator _SearchTarget()
        {
            while (true)
            {
                yield return new WaitForSeconds(0.1f);

                if (TargetObject != null && TargetObject.Hp > 0) continue;
                if (TargetObject == null || TargetObject.Hp <= 0)
                {
                    SetNextTarget();
                }
            }
        }

        /// <summary>
        /// Adopts the hit object as the target only when Matching accepts it; otherwise the current
        /// target stays.
        /// </summary>
        public override void CheckTarget(RaycastHit hit)
        {
            Target target = hit.transform.GetComponent<Target>();
            if (!Matching.CheckTerget(target))
            {
                return;
            }

            Target = target.transform;
            TargetObject = target;
        }

        public override void CheckTarget(PathNode[] pathNodes)
        {
            int distance;
            // Only nodes no farther than the current target are considered. bestDistance shrinks as
            // closer targets are found, so the last match is the nearest.
            int bestDistance = Index.Distance(Current.Hex.Index, TargetObject.Hex.Index);
            Target newTarget = null;
            for (int i = 0; i < pathNodes.Length; i++)
            {
                if (pathNodes[i].IsLock || pathNodes[i].IsFoolEmpty) continue;
                distance = Index.Distance(Current.Hex.Index, pathNodes[i].Index);
                // Equal distances also pass, so among equally near nodes the later one in the
                // array wins.
                if (distance > bestDistance) continue;
                var iterator = pathNodes[i].GetTargets();

                // The first acceptable target on the node is taken; newTarget is reset to null
                // after each rejected one, so a node with no acceptable target is skipped.
                while (iterator.MoveNext())
                {
                    newTarget = iterator.Current.Value;
                    if (Matching.CheckTerget(newTarget))
                    {
                        break;
                    }
                    newTarget = null;
                }

                if (newTarget == null)
                {
                    continue;
                }
                Target = newTarget.transform;
                TargetObject = newTarget;
                bestDistance = distance;
            }
        }
        /// <summary>
        /// Octile distance, where diagonal steps cost Sqrt2 and straight steps cost 1: for dx 3 and
        /// dy 1 it gives 1.414 + 2 = 3.414.
        /// </summary>
        public static float DiagonalDistance(float fromx, float fromy, float tox, float toy)
        {
            float dx = Mathf.Abs(fromx - tox);
            float dy = Mathf.Abs(fromy - toy);
            float minDist = Mathf.Min(dx, dy);
            float maxDist = dx + dy;
            return Sqrt2 * minDist + (maxDist - 2 * minDist);
        }

        public override int GetEnamyesInArea(Index center, float radius, Target[] targets)
        {

            int found = 0;
            Vector3 start = Grid.GetNode(center).Position;

            int count = 0;
            // OrderBy computes every key before it yields the first item, so count already holds
            // the number of enemies within radius when the loop starts; enemies outside the radius
            // sort last with float.MaxValue.
            var overlaped = TargetSystem.Targets.Where(target => EnamyIds.Contains(target.CommandId))
                .OrderBy(target =>
                {
                    Vector3 end = target.Hex.Position;

                    float distance = DiagonalDistance(start.x, start.z, end.x, end.z);
                    if (distance > radius)
                    {
                        return float.MaxValue;
                    }
                    count++;
                    return distance;
                });


            // count ends the loop once every in-radius target has been visited, so targets outside
            // the radius are never returned; with three enemies in range, at most three entries
            // are filled even when there is room for twenty.
            foreach (var target in overlaped)
            {
                if (found == targets.Length || count == 0)
                {
                    return found;
                }
                count--;
                // A target that fails IsEnemy still uses up one in-radius slot but is not stored.
                if (!Matching.IsEnemy(target))continue;
                targets[found++] = (Target)target;
            }
            return found;
        }

        public override int GetEnamyesInArea(Index center, float radius, Vector3[] offset, Target[] targets)
        {
            // Each ring step covers one hex diameter: with r 1 and radius 5 there are 2 rings, and
            // a radius below 2r searches nothing and returns 0.
            int rings = (int)(radius / (Grid.HexSettings.r * 2));
            int found = 0;
            var nodes = new System.Collections.Generic.List<PathNode>() { Grid.GetNode(center) };

            for (int i = 0; i < rings; i++)
            {
                var newNodes = new System.Collections.Generic.List<PathNode>();
                for (int n = 0; n < nodes.Count; n++)
                {
                        found = AddTarget(nodes[n], offset, targets, found, newNodes);
                }
                nodes = newNodes;
            }
            return found;
        }

        /// <summary>
        /// Visits each offset neighbour of node, adds it to update for the next ring and copies
        /// matching enemies into targets, returning the new count; it stops as soon as targets is
        /// full.
        /// </summary>
        private int AddTarget(PathNode node, Vector3[] offset, Target[] targets, int count,System.Collections.Generic.List<PathNode> update)
        {
            if (targets.Length == count)
            {
                return count;
            }

            for (int i = 0; i < offset.Length; i++)
            {
                Index index = node.Index + node.PathNodesOffsets[offset[i]];
                bool isCollected = false;
                // A neighbour whose index equals the hex of a target already collected is skipped
                // entirely, and it is also left out of the next ring.
                for (int f = 0; f < count; f++)
                {
                    if (targets[f].Hex.Index.Equals(index))
                    {
                        isCollected = true;
                        break;
                    }
                }
                if (isCollected) continue;
                var offsetNode = Grid.GetNode(index);

                if (offsetNode == null)
                {
                    continue;
                }

           
                // Locked or empty nodes are added to update before the check below, so the search
                // still expands through them.
                update.Add(offsetNode);
                if (offsetNode.IsLock || offsetNode.IsFoolEmpty)
                {
                    continue;
                }
                var enamys = offsetNode.GetTargets();

                while (enamys.MoveNext())
                {
                    if (!Matching.IsEnemy(enamys.Current.Value)) continue;

                    targets[count++] = enamys.Current.Value;
                    if (count == targets.Length)
                    {
                        return count;
                    }
                }
            }
            return count;
        }

        public override int GetEnamyesInArea(Index center, Vector3 halfExtends, Quaternion rotation, Target[] targets)
        {
            return 0;
        }

        public override int GetFriendsInArea(Index center, float radius, Target[] targets)
        {
            int found = 0;
            Vector3 start = Grid.GetNode(center).Position;

            int count = 0;
            // Works like the radius enemy search, but filters with Matching.IsFriend and stores
            // every in-radius target without a further check.
            var overlaped = TargetSystem.Targets.Where(target => Matching.IsFriend(target))
                .OrderBy(target =>
                {
                    Vector3 end = target.Hex.Position;

                    float distance = DiagonalDistance(start.x, start.z, end.x, end.z);
                    if (distance > radius)
                    {
                        return float.MaxValue;
                    }
                    count++;
                    return distance;
                });


            foreach (var target in overlaped)
            {
                if (found == targets.Length || count == 0)
                {
                    return found;
                }
                count--;
                targets[found++] = (Target)target;
            }
            return found;
        }

        public override void AddAttacker(IDynamicTarget attacker, int order)
        {
            if (!Matching.CheckTerget(attacker)) return;
            Target attackerTarget = (Target)attacker;
            // Order 0 is always queued, and so is any order while there is no current target.
            // Higher orders are queued only when the attacker is a better match than the current
            // target.
            if (order == TargetOrder.PRIORITY_ORDER || TargetObject == null)
            {
                _targetOrder.AddTarget(attacker, order);
                return;
            }

            // The attacker is queued only in three cases: the current target is a building and the
            // attacker is not; this unit flies and the attacker can hit air while the current
            // target cannot; or this unit is on the ground and the same holds for ground attacks.
            ObjectStats targetStats = TargetObject.GetComponent<ObjectStats>();
            ObjectStats attackerStats = attackerTarget.GetComponent<ObjectStats>();
            if ((TargetObject.IsBuilding && !attacker.IsBuilding) ||
                (Current.IsFly && !targetStats.IsAirAttacker && attackerStats.IsAirAttacker)||
                (!Current.IsFly && !targetStats.IsGroundAttacker && attackerStats.IsGroundAttacker))
            {
                _targetOrder.AddTarget(attacker, order);
            }
        }

        /// <summary>
        /// Every instance shares this buffer as scratch space for the area search in NeadNewTarget;
        /// it holds at most 20 results and its contents are only meaningful right after that call.
        /// </summary>
        static readonly Target[] Overlaped = new Target[20];
        public override void SetNextTarget()
        {
            SetNearStaticTarget(EnamyIds.Some(),transform.position);
        }

        /// <summary>
        /// Squared distance on the x-z plane, without a square root. Its results are only compared
        /// with one another: offsets of 3 and 4 give 25.
        /// </summary>
        float HexDistance(PathNode p1, PathNode p2)
        {
            Vector3 dir = p1.Position - p2.Position;
            return dir.x * dir.x + dir.z * dir.z;
        }

        //we update teget onli if in that assete come beat
        //frame count coint the time of potential damage
        public override void NeadNewTarget(bool force)
        {
            // A valid queued attacker takes over at once and stamps this frame, so the check below
            // then returns without any further search.
            var target = _targetOrder.GetPriorityTardet();
            if (Matching.CheckTerget(target))
            {
                Target = ((Target) target).transform;
                TargetObject = (Target) target;
                TargetNode = target.Hex;

                _lastFrame = Time.frameCount;
            }

            if (_lastFrame == Time.frameCount && TargetObject != null && TargetObject.Hp > 0) return;
            _lastFrame = Time.frameCount;

            if (TargetObject == null)
            {
                return;
            }

            // Unless forced or the target has died, a full search runs at most once every 12
            // frames: after one at frame 100, calls through frame 111 return here.
            if (!force && Time.frameCount - _frameCount < 12 && TargetObject.Hp > 0)
            {
                return;
            }

            _frameCount = Time.frameCount;


            float dis = HexDistance(Current.Hex, TargetObject.Hex);

            // SetNextTarget looks for a replacement for a dead target; if Target stays null the
            // method stops, otherwise the new target's distance becomes the bound.
            if (TargetObject.Hp <= 0)
            {

                SetNextTarget();

                if (Target == null)
                {
                    return;
                }
                dis = HexDistance(Current.Hex, TargetObject.Hex);
            }

            float newdis;
            int i;
            // The first neighbouring node that holds an acceptable target no farther than the
            // current one wins at once; a unit target is never swapped for a building.
            for (i = 0; i < Current.Hex.Neighbors.Length; i++)
            {
                if (Current.Hex.Neighbors[i] == null || Current.Hex.Neighbors[i].IsLock || Current.Hex.Neighbors[i].IsFoolEmpty)
                {
                    continue;
                }
                Target newTarget = null;
                var iterator = Current.Hex.Neighbors[i].GetTargets();

                while (iterator.MoveNext())
                {
                    newTarget = iterator.Current.Value;
                    if (Matching.CheckTerget(newTarget))
                    {
                        break;
                    }
                    newTarget = null;
                }
                if (newTarget == null)
                {
                    continue;
                }
                newdis = HexDistance(Current.Hex, Current.Hex.Neighbors[i]);

                if (newdis > dis || (!TargetObject.IsBuilding && newTarget.IsBuilding))
                {
                    continue;
                }
                Target = newTarget.transform;
                TargetObject = newTarget;
                TargetNode = Current.Hex.Neighbors[i];
                return;
            }
            
            // Otherwise up to 20 enemies within radius 20 are scanned. dis shrinks with each pick,
            // so the nearest qualifying enemy wins, and the building rule compares against the
            // latest pick.
            int len = GetEnamyesInArea(Current.Hex.Index, 20,Overlaped);
            for (i = 0; i < len; i++)
            {
                if (Overlaped[i] == null)
                {
                    continue;
                }

                Target newTarget = Overlaped[i];

                if (!Matching.CheckTerget(newTarget))
                {
                    continue;
                }
                newdis = HexDistance(Current.Hex, Overlaped[i].Hex);

                if (newdis > dis ||  (!TargetObject.IsBuilding && newTarget.IsBuilding))
                {
                    continue;
                }
                Target = newTarget.transform;
                TargetObject = newTarget;
                TargetNode = newTarget.Hex;
                dis = newdis;
            }
        }

        public override void Stop()
        {
            _targetOrder.Clear();
            StopAllCoroutines();
        }


        public void Init()
        {
            Matching = new SelectPredicate(this);

            Target target = GetComponent<Target>();
            // On a command change the enemy ids are rebuilt. Once ResetComponent has run, the
            // queue is also cleared and a forced search picks a target from the new enemies.
            target.CommandChange += (id)=> {
                EnamyIds = AllEnamyIds.Distinct(id).ToArray();
                if (_isPlay)
                {
                    _targetOrder.Clear();
                    NeadNewTarget(true);
                }
            };
            // Current must be set before SysReinit, which reads its CommandId.
            Current = (IDynamicTarget)target;
            Registration(Current);
            SysReinit(NetServices.Instance.IsMainPlayer);
        }

        public override void ResetComponent()
        {
            _isPlay = true;
            SysReinit(NetServices.Instance.IsMainPlayer);
        }


        public override void SysReinit(bool isController)
        {
            EnamyIds = AllEnamyIds.Distinct(Current.CommandId).ToArray();
            if (isController)
            {
                // Only the controlling side picks a target; if none is found, the same search is
                // passed to Feature.Invoke to run again.
                SetNearStaticTarget(EnamyIds.Some(), transform.position);

                if (Target == null)
                {
                    Feature.Invoke(null, () => SetNearStaticTarget( EnamyIds.Some(), transform.position));
                }
            }
            else
            {
                StopAllCoroutines();
            }
        }
    }
}
