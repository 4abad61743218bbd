/*
 * Maps between world positions and a staggered hex grid of PathNodes. Grid lays out nodes column
 * by column, shifting every odd column by r. It converts indexes to positions, bounds-checks
 * lookups and lists the rings of nodes around a center. DistancePositionFinding takes a snapshot
 * of the unlocked nodes and finds the node for a position by squared distance.
 * Grid.GetNode(Vector3) works only once DistancePositionFinding is assigned, and that finder sees
 * lock state only as it was when built.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace Assets._Scripts.Game.HexPathfinding
{
    public class DistancePositionFinding
    {
        private List<Point> _availableNodes;
        private Grid _grid;
        private float _treshlold;
        public DistancePositionFinding(Grid grid)
        {
            _grid = grid;
            // Squared so distances compare without square roots; a position within r of a node
            // center is taken as that node at once.
            _treshlold = grid.HexSettings.r * grid.HexSettings.r;
            _availableNodes = new List<Point>();
            for (var w = 0; w < grid.PathNodes.GetLength(0); w++)
                for (var l = 0; l < grid.PathNodes.GetLength(1); l++)
                {
                    // Locked nodes are left out, so GetIndex never returns one; later changes to
                    // IsLock are not seen.
                    if (grid.PathNodes[w, l].IsLock) continue;
                    // In 2D the node's x and y are kept, otherwise x and z.
                    _availableNodes.Add(new Point()
                    {
                        PathNode = grid.PathNodes[w, l],
                        Position = _grid.Is2D ? grid.PathNodes[w, l].Position :
                                                                new Vector2(grid.PathNodes[w, l].Position.x, grid.PathNodes[w, l].Position.z)
                    });

                }
        }

        public Index GetIndex(Vector3 pos)
        {
            var position = _grid.Is2D ? (Vector2) pos : new Vector2(pos.x, pos.z);
            PathNode nearest = null;
            var distance = float.MaxValue;
            for (var i = 0; i < _availableNodes.Count; i++)
            {
                float dist;
                // A node farther than the best so far is skipped; a tie still replaces the best.
                if (distance < (dist = (position - _availableNodes[i].Position).sqrMagnitude)) continue;
                // Returns the first node within r that is no farther than any node checked before
                // it, without scanning the rest.
                if (dist <= _treshlold) return _availableNodes[i].PathNode.Index;
                    nearest = _availableNodes[i].PathNode; distance = dist;
                
            }
            // Requires at least one unlocked node; otherwise nearest stays null.
            return nearest.Index;
        }

        private struct Point
        {
            public Vector2 Position;
            public PathNode PathNode;
        }
    }

    [Serializable]
    public class Grid
    {
        public bool Is2D;
        public Hex HexSettings;
        private PathNode[,] _pathNodes;
        float _widthStepSize;
        float _lengthStepSize;
        public RadialPositionFinding PositionFinding;
        public DistancePositionFinding DistancePositionFinding;

        /// <summary>
        /// Columns are 2r apart and rows 1.5R apart, with truncated counts: a rect 100 wide with r
        /// 5 gives 10 columns.
        /// </summary>
        public Grid(Rect rect, Hex hex)
        {
            HexSettings = hex;
            _widthStepSize = hex.r*2;
            _lengthStepSize = hex.R*1.5f;
            var width = (int)(rect.width / _widthStepSize);
            var length = (int)(rect.height / _lengthStepSize);
            _pathNodes = new PathNode[width, length];
            for (var w = 0; w < width; w++)
                for (var l = 0; l < length; l++)
                {
                    _pathNodes[w, l] = new PathNode()
                    {
                        Index = new Index(w, l),
                        IsLock = false,
                        Position = GetIndexPosition(w, l)
                    };
                }
        }

        /// <summary>
        /// Same layout with the steps swapped, 1.5R across columns and 2r along rows; the bool's
        /// value is not read.
        /// </summary>
        public Grid(Rect rect, Hex hex, bool b)
        {
            HexSettings = hex;
            _widthStepSize = hex.R * 1.5f;
            _lengthStepSize = hex.r * 2;
            var width = (int)(rect.width / _widthStepSize);
            var length = (int)(rect.height / _lengthStepSize);
            _pathNodes = new PathNode[width, length];
            for (var w = 0; w < width; w++)
                for (var l = 0; l < length; l++)
                {
                    _pathNodes[w, l] = new PathNode()
                    {
                        Index = new Index(w, l),
                        IsLock = false,
                        Position = GetIndexPosition(w, l)
                    };
                }
        }

        public Grid()
        {
        }

        public PathNode[,] PathNodes
        {
            get { return _pathNodes; }
            set
            {
                _pathNodes = value;
                // Rebuilds the steps from the assigned nodes, taking the distance between [0,0]
                // and [0,1], the length step, as 2r. This needs at least two rows and writes r
                // back into HexSettings.
                _lengthStepSize = (_pathNodes[0, 0].Position - _pathNodes[0, 1].Position).magnitude;
                HexSettings.r = _lengthStepSize / 2;
                _widthStepSize = HexSettings.R * 1.5f;
            }
        }


        public Vector3 GetIndexPosition(Index index)
        {
            return GetIndexPosition(index.W, index.L);
        }

        public Vector3 GetIndexPosition(int widthIndex, int lengthIndex)
        {
            // Node (1, 2) sits at x = R/2 + one width step, with length coordinate r + two length
            // steps, because column 1 is odd.
            var w = HexSettings.R / 2;
            var l = (widthIndex % 2 == 0) ? 0 : HexSettings.r;
            // In 2D the length axis is y, otherwise z.
            return Is2D ? new Vector3(w + _widthStepSize * widthIndex, l + _lengthStepSize * lengthIndex) : 
                                        new Vector3(w + _widthStepSize * widthIndex, 0, l + _lengthStepSize * lengthIndex);
        }

        public PathNode GetNode(Index index)
        {
            // Out-of-range indexes give null instead of throwing, so callers must expect null.
            if (index.W < 0 || index.L < 0 || PathNodes.GetLength(0) <= index.W || PathNodes.GetLength(1) <= index.L)
                return null;
            return PathNodes[index.W, index.L];
        }

        public PathNode GetNode(int w, int l)
        {
            if (w < 0 || l < 0 || PathNodes.GetLength(0) <= w || PathNodes.GetLength(1) <= l)
                return null;
            return PathNodes[w, l];
        }

        public PathNode GetNode(Vector3 position)
        {
            return GetNode(DistancePositionFinding.GetIndex(position));
        }

        public PathNode[] GetNodesAround(Index center)
        {
            return GetNodes(center, 1);
        }

        public PathNode[] GetNodes(Index center, int size)
        {
            // A size of 0 or less yields null.
            if (size <= 0) return null;
            var offset = center.W % 2 == 0 ? 0 : 1;
            // Counts the cells in rings 1 to size: for size 1, count starts at 2 and adds 4 for d
            // = 2, giving 6; for size 2 it is 4 + 6 + 8 = 18.
            var count = size * 2;
            var length = count + 1;
            var d = size + 1;
            for (; d < length; d++)
            {
                count += d * 2;
            }
            var pathNodes = new PathNode[count];
            int x = 0;
            for (d = 0; d < size + 1; d++)
            {
                // Column offset d holds length - d cells. On odd offsets the range shifts by one when
                // the center column is odd, matching the staggered layout.
                var ll = length - d;
                var wOffset = d % 2 == 0 ? 0 : offset;
                // For size 1 and an even center, d = 0 gives rows -1 and 1, and d = 1 gives rows
                // -1 and 0 in columns +1 and -1; with an odd center, d = 1 uses rows 0 and 1.
                for (int i = (d % 2 == 0) ? 1 : 0, l = -(ll / 2) + wOffset; l < ll / 2 + wOffset + i; l++)
                {
                    if (d == 0 && l == 0) continue;
                    // Off-grid cells are stored as null, so the array keeps its full length near
                    // edges.
                    pathNodes[x++] = GetNode(center + new Index(d, l));
                    if (d == 0) continue;
                    pathNodes[x++] = GetNode(center + new Index(-d, l));
                }

            }
            return pathNodes;
        }

        public PathNode[] GetNodes(Vector3 center, Vector3 size, float angle)
        {
            return null;
        }

        public PathNode[] GetNodes(Vector3 center, float radius)
        {
            return null;
        }

        public int GetNodesNonAlloc(Index center, int size, PathNode[] nodes)
        {
            // Runs the same walk as GetNodes but writes into the caller's array and returns how
            // many entries were written, nulls included. The array must hold 6 entries for size 1
            // or 18 for size 2.
            if (size <= 0) return 0;
            var offset = center.W % 2 == 0 ? 0 : 1;
            var length = size * 2 + 1;
            var x = 0;
            for (var d = 0; d < size + 1; d++)
            {
                var z = length - d;
                var wOffset = d % 2 == 0 ? 0 : offset;
                for (int i = (d % 2 == 0) ? 1 : 0, l = -(z / 2) + wOffset; l < z / 2 + wOffset + i; l++)
                {
                    if (d == 0 && l == 0) continue;
                    nodes[x++] = GetNode(center + new Index(d, l));
                    if (d == 0) continue;
                    nodes[x++] = GetNode(center + new Index(-d, l));
                }

            }
            return x;
        }

        public int GetNodesNonAlloc(Vector3 center, Vector3 size, float angle, PathNode[] nodes)
        {
            return 0;
        }

        public int GetNodesNonAlloc(Vector3 center, float radius, PathNode[] nodes)
        {
            return 0;
        }
    }
}
