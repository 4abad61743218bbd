/*
 * Moves one unit across the hex grid one cell per call to GetNextNode and tracks the cell it
 * occupies at its MoveLevel. For certain column ranges, the goal is first swapped for fixed
 * waypoint indexes. The unit then follows a stored Path while the path's next cell is free.
 * Otherwise it sorts the current cell's neighbours toward the goal and steps to the first free one
 * that is not among its last few cells. When its steps keep pulling away from the goal, it runs
 * PathFind, a depth-limited recursive search that fills _path. Every move frees the old cell,
 * records it in _privNodes and marks the new cell occupied by Target.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Assets._Scripts.Game.GamePlayer;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.HexPathfinding
{
    [Serializable]
    public class HexMoveObject
    {
        /// <summary>
        /// Holds the most recently left cells, trimmed so at most four remain after each
        /// GetNextNode call. Free neighbours found here are skipped, so the unit does not walk
        /// straight back.
        /// </summary>
        private readonly Queue<PathNode> _privNodes = new Queue<PathNode>(5);
        public Grid Grid;

        public int MoveLevel;
        public PathNode CurrentNode;
        public TargetSystem TargetSystem;

        private PathNode _privTarget;
        private PathNode _startTarget;
        /// <summary>
        /// TargetSystem.Current is read and cast once, on first use, and the cached value is kept
        /// afterwards.
        /// </summary>
        private Target Target { get { return _tatget ?? (_tatget = (Target) TargetSystem.Current); } }

        private float _step;
        private int _stepIndex;
        /// <summary>
        /// Counts recent steps that would move away from the goal. Once it reaches 1, GetNextNode
        /// tries a PathFind search instead of a greedy step.
        /// </summary>
        private int _stepBack;

        private bool _rebild;

        private Target _tatget;
        private Path _path;
        private const int MaxDepth = 14;
        private const int OverlapRadius = 4;
        private const int MaxStepBack = 2;

        private int _nextUse;

        private static PathNode[] _overlaped;
        /// <summary>
        /// Branch, _goal and _overlaped are static, so every instance shares them. Each search resets
        /// them when depth is 0.
        /// </summary>
        private static readonly List<PathNode> Branch = new List<PathNode>(MaxDepth + 1);
        private static readonly PathNode[] _goal = new PathNode[3];

        public HexMoveObject()
        {
        }

        public HexMoveObject(Grid grid)
        {
            Grid = grid;
        }

        public PathNode GetNextNode(PathNode targetNode)
        {
            if (targetNode == null)
            {
                return CurrentNode;
            }

            Index goalIndex = targetNode.Index;

            // Fixed column and row thresholds redirect the goal. A unit past column 74 heading
            // below it, more than two columns away, is sent to (74, 45) or (74, 46) depending on
            // its row.
            if (CurrentNode.Index.W > 74 && targetNode.Index.W < 74)
            {
                if (Mathf.Abs(targetNode.Index.W - CurrentNode.Index.W) > 2)
                {
                    if (CurrentNode.Index.L <= 45)
                        goalIndex = new Index(74, 45);
                    else
                        goalIndex = new Index(74, 46);
                }
            }

            // This check runs after the previous one and can overwrite its result.
            if (CurrentNode.Index.W < 32 && targetNode.Index.W > 32)
            {
                if (CurrentNode.Index.L <= 45)
                    goalIndex = new Index(31,66);
                else if (CurrentNode.Index.L == 68)
                    goalIndex = new Index(32, 68);
                else
                    goalIndex = new Index(32, 67);
            }

            // Applies only when neither earlier rule changed the goal.
            if (targetNode.Index.Equals(goalIndex))
            {
                if (targetNode.Index.W < 65 && CurrentNode.Index.W > 65)
                    goalIndex = new Index(65,51);
                else if (targetNode.Index.W > 41 && CurrentNode.Index.W < 41)
                    goalIndex = new Index(41, 63);
            }
            

            // A stored path is followed while its top cell is free for this unit at its level. The
            // unit leaves its cell, pops the next cell and occupies it.
            if (_path != null  && _path.IsContinius && _path.CurrentNode.IsEmpty(Target, MoveLevel))
            {
                CurrentNode.SetEmpty(MoveLevel);
                if (_privNodes.Count > 3)
                {
                    _privNodes.Dequeue();
                }
                _privNodes.Enqueue(CurrentNode);
                CurrentNode = _path.GetNextNode();
                _rebild = true;
                CurrentNode.SetOccupied(Target, MoveLevel);

                return CurrentNode;
            }

            _path = null;

            // The integer overload of Random.Range excludes its upper bound, so Random.Range(1, 2)
            // is always 1. This branch therefore runs only when _privNodes is empty, which keeps
            // _privNodes.Last() from being called on an empty queue.
            if (_privNodes.Count < Random.Range(1, 2))
            {
                NodeDistanceSorter.Sort(CurrentNode.Neighbors, goalIndex);
            }
            else
            {
                if (Random.value <= 0.5f)
                {
                    NodeDistanceSorter.Sort(CurrentNode.Neighbors, goalIndex);
                }
                else
                {
                    // Orders neighbours by distance to the goal, breaking ties in favour of
                    // keeping the direction of the last step.
                    NodeDiagonalDistanceSorter.Sort(CurrentNode.Neighbors, goalIndex, _privNodes.Last(), CurrentNode);
                }
            }

            var allLocked = true;
            // The sorters put null neighbours first, then the nearest cells, so the first free
            // cell reached is the best free one. Neighbors is read as having at least six entries.
            for (var i = 0; i < 6; i++)
            {
                if (CurrentNode.Neighbors[i] == null) continue;

                if (!CurrentNode.Neighbors[i].IsEmpty(Target, MoveLevel))
                {
                    // A locked best neighbour lowers the away-step count.
                    if (CurrentNode.Neighbors[i].IsLock && i == 0)
                        _stepBack--;

                    // allLocked ends true only if every non-null neighbour is locked. Any free
                    // neighbour, or one occupied but unlocked, clears it.
                    allLocked = allLocked && CurrentNode.Neighbors[i].IsLock;
                }
                else
                {
                    allLocked = false;
                    if (_privNodes.Contains(CurrentNode.Neighbors[i]))
                        continue;

                    // Moving to this neighbour would raise the octile distance to the goal, so the
                    // away count goes up. Otherwise the count drops by one, clamped to 0..20.
                    // Example: from 0, one away step makes it 1, which triggers the search below.
                    if (Index.DiagonalDistance(CurrentNode.Index, goalIndex) < Index.DiagonalDistance(CurrentNode.Neighbors[i].Index, goalIndex))
                        _stepBack++;
                    else
                        _stepBack = Mathf.Clamp(_stepBack - 1, 0, 20);

                    if (_stepBack >= 1)
                    {
                        // PathFind sets _nextUse to 200 frames ahead, so each unit searches at
                        // most once per 200 frames. The move is taken only if the search filled
                        // _path.
                        if (_nextUse < Time.frameCount && PathFind(CurrentNode, targetNode) != null && _path.IsContinius)
                        {
                            if (_privNodes.Count > 3)
                            {
                                _privNodes.Dequeue();
                            }
                            CurrentNode.SetEmpty(MoveLevel);
                            _privNodes.Enqueue(CurrentNode);
                            CurrentNode = _path.GetNextNode();
                            _rebild = true;
                            CurrentNode.SetOccupied(Target, MoveLevel);

                            return CurrentNode;
                        }

                        // With no usable path, the unit stays on its current cell for this call.
                        return CurrentNode;
                    }

                    // Greedy step to this free neighbour. The loop stops at the first one taken.
                    CurrentNode.SetEmpty(MoveLevel);
                    _privNodes.Enqueue(CurrentNode);
                    CurrentNode = CurrentNode.Neighbors[i];
                    _rebild = true;

                    break;
                }
            }

            // Every non-null neighbour is locked and no move is possible, so the unit's Hp is set
            // to 0.
            if (allLocked)
            {
                _tatget.Hp = 0;
            }

            if (_privNodes.Count > 3)
            {
                _privNodes.Dequeue();
            }

            // Re-marks the resulting cell, whether or not the unit moved, so its occupancy at
            // MoveLevel always names this unit.
            CurrentNode.SetOccupied(Target, MoveLevel);

            return CurrentNode;

        }

        /// <summary>
        /// Depth-limited search. depth is capped at MaxDepth, and stepBackCount counts
        /// picks ranked after the third-best neighbor, capped at MaxStepBack. Only the call with
        /// depth 0 resets state and picks up to three free goal cells within OverlapRadius of the
        /// unit.
        /// </summary>
        private PathNode PathFind(PathNode current, PathNode target, int depth = 0, int stepBackCount = 0)
        {

            // Depth 0 is the call from GetNextNode. It starts a new Path, clears Branch, gathers
            // the nearby cells into _overlaped and refills _goal.
            if (depth == 0)
            {
                _nextUse = Time.frameCount + 200;
                _path = new Path();
                Branch.Clear();

                // The first search allocates _overlaped, and later searches refill the same array.
                if (_overlaped == null)
                {
                    _overlaped = Grid.GetNodes(Target.Hex.Index, OverlapRadius);
                }
                else
                {
                    Grid.GetNodesNonAlloc(Target.Hex.Index, OverlapRadius, _overlaped);
                }

                // Sorting toward the target makes _goal receive up to three free, unlocked cells,
                // nearest to the target first. Unfilled slots stay null after the clear.
                NodeDistanceSorter.Sort(_overlaped, target.Index);
                Array.Clear(_goal, 0, _goal.Length);

                for (int i = 0, j = 0; i < _goal.Length && j < _overlaped.Length; j++)
                {
                    if (_overlaped[j] == null || _overlaped[j].IsLock || !_overlaped[j].IsEmpty(Target, MoveLevel))
                        continue;

                    _goal[i++] = _overlaped[j];
                }
            }


            // depth is raised before the checks, so the top-level call searches at depth 1 and no
            // branch goes deeper than 14 cells.
            depth++;
            if (depth > MaxDepth)
            {
                return null;
            }

            // stepBackCount grows each time the search takes a neighbour ranked fourth or lower (i
            // > 2). After three such picks the branch is abandoned.
            if (stepBackCount > MaxStepBack)
            {
                return null;
            }

            // Sorts the node's own Neighbors array in place, so this order is also what
            // GetNextNode and other units see.
            NodeDistanceSorter.Sort(current.Neighbors, target.Index);

            for (var i = 0; i < current.Neighbors.Length; i++)
            {
                var node = current.Neighbors[i];

                if (Branch.Contains(node))
                {
                    continue;
                }

                // Branch holds the cells of the current branch, one per depth, so a cell already on
                // the branch is not visited twice.
                if (Branch.Count < depth)
                {
                    Branch.Add(node);
                }
                else
                {
                    Branch[depth - 1] = node;
                }

                // Reaching the target cell ends the branch. The cells before it are pushed onto
                // _path as the recursion unwinds.
                if (node == target)
                {
                    return target;
                }

                // Cells off the grid's edge are null.
                if (node == null || node.IsLock)
                {
                    continue;
                }

                // The search only moves through cells inside _overlaped, which is the
                // OverlapRadius neighbourhood gathered at depth 0.
                if (!Array.Exists(_overlaped, pathNode => pathNode == node))
                {
                    continue;
                }

                // Cells held by the same CommandId are skipped. An enemy cell ends the branch only
                // if this unit can attack at its level and the target-object condition below
                // holds.
                if (!node.IsEmpty(Target, MoveLevel))
                {
                    var occupant = node.GetTarget(MoveLevel);

                    if (occupant.CommandId == Target.CommandId)
                    {
                        continue;
                    }

                    var onGround = MoveLevel == 0; // боты на земле

                    if (onGround && Target.DefendData.Stats.IsGroundAttacker || !onGround && Target.DefendData.Stats.IsAirAttacker)
                    {
                        // A unit left without a target only goes round the enemy.
                        if (TargetSystem.TargetObject != null && (TargetSystem.TargetObject.IsBuilding && occupant.IsBuilding
                        || TargetSystem.TargetObject.IsBuilding && !occupant.IsBuilding
                        ||occupant == (Target) TargetSystem.TargetObject))
                        {
                            return node;
                        }

                        continue;
                    }
                }

                // A free cell among the chosen goals ends the search there.
                if (Array.Exists(_goal, pathNode => pathNode == node))
                {
                    return node;
                }

                // The result is pushed on the way back up, and the first step last, so the Path
                // stack pops the first step first.
                node = PathFind(node, target, depth, i > MaxStepBack ? stepBackCount + 1 : stepBackCount);
                if (node != null)
                {
                    _path.AddNode(node);
                    // Example: the search runs A→B→C→D, with D a goal. The depth-2 frame pushes D
                    // and returns C. The depth-1 frame then pushes C and B. Popping yields B, then
                    // C, then D.
                    if (depth == 1) _path.AddNode(current.Neighbors[i]);
                    return current.Neighbors[i];
                }
            }

            // On a dead end, this depth's Branch entry is removed so sibling branches can reuse
            // the slot.
            if (Branch.Count == depth)
            {
                Branch.RemoveAt(depth - 1);
            }

            return null;
        }

        /// <summary>
        /// Emptying the stored path makes the next GetNextNode call choose a step afresh.
        /// </summary>
        public void ClearPath()
        {
            if (_path != null && _path.IsContinius)
            {
                _path.Clear();
            }
        }

    }
}
