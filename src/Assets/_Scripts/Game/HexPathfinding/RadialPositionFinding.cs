/*
 * Maps a world position to a grid index. It first picks the closest reference index, using octile
 * distance on x/y when the grid is 2D and on x/z otherwise. It then estimates how many hex rings
 * separate the position from that reference, and probes cells on those rings. The result is the
 * index of the nearest existing, unlocked probed cell. The reference itself is returned when the
 * position is within half a ring of it or when no probe finds a usable cell.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    public class RadialPositionFinding
    {
        private const float Sqrt2 = 1.4142135F;
        
        private Index[] _referencePoints;
        private Grid _grid;

        public RadialPositionFinding(Grid grid, Index[] referencePoints)
        {
            _referencePoints = referencePoints;
            _grid = grid;
        }

        private Index GetClosestReferencePoint(Vector3 pos)
        {
            // Needs at least one reference point. On a distance tie the earlier reference is kept,
            // because the comparison is strict.
            var closest = _referencePoints[0];
            var distance = float.MaxValue;
            // Casting a Vector3 to Vector2 keeps x and y and drops z.
            var tempPos = _grid.Is2D ? (Vector2) pos : new Vector2(pos.x, pos.z);

            Vector2 tempVector;
            PathNode tempNode;

            for (var i = 0; i < _referencePoints.Length; i++)
            {
                tempNode = _grid.GetNode(_referencePoints[i]);
                tempVector = _grid.Is2D ? (Vector2) tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z);
                var dist = DiagonalDistance(tempPos, tempVector);
                if (dist < distance)
                {
                    distance = dist;
                    closest = _referencePoints[i];
                }
            }
            return closest;
        }

        private float GetRadius(Index center, Vector3 pos)
        {
            var tempPos = _grid.Is2D ? (Vector2)pos : new Vector2(pos.x, pos.z);
            var tempNode = _grid.GetNode(center);
            var tempVector = _grid.Is2D ? (Vector2) tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z);
            return DiagonalDistance(tempPos, tempVector);
        }

        public Index GetIndex(Vector3 pos)
        {
            PathNode tempNode;

            var reference = GetClosestReferencePoint(pos);
            // Neighbouring hex centres are twice the inscribed radius apart, so this is the
            // spacing between rings.
            var ringStep = _grid.HexSettings.r * 2;
            var radius = GetRadius(reference, pos);
            // Example: with r = 0.5 and a distance of 2.3, 2.3 / 1 rounds to 2 rings.
            var count = (int) Mathf.Round(radius/ringStep);

            if (count <= 0)
            {
                return reference;
            }

            // Alternate columns are shifted by one row, so the row offset depends on the parity of
            // the reference column and of the ring step i.
            var offsetD = reference.W % 2 == 0 ? 0 : 1;
            var numPuncts = count*2 + 1;
            var ti = 0;

            var tempPos = _grid.Is2D ? (Vector2) pos : new Vector2(pos.x, pos.z);

            var closestPoint = reference;
            float closestDist = float.MaxValue, tempDist;
            // For each column offset ±i, the two ends of that column's span are probed, and the
            // whole span is probed on the last ring. Example: with count 1 and an even reference
            // column, the probes are (0, ±1), (±1, -1) and (±1, 0), which are exactly the
            // even-column neighbours in PathNode.
            for (var i = 0; i < count + 1; i++)
            {
                var rowLength = numPuncts - i; //количество точек для i-ого круга
                var offset = i % 2 == 0 ? 0 : offsetD;
                var offsetU = i % 2 == 0 ? 1 : 0;
                var l = -rowLength/2 + offset;
                if (i == 0 && l == 0)
                {
                    continue;
                }
                tempNode = _grid.GetNode(reference + new Index(i, l));
                // Missing or locked cells get float.MaxValue, which never beats the starting
                // closestDist, so tempNode.Index is only read for real cells.
                tempDist = tempNode == null || tempNode.IsLock ? float.MaxValue : DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                if (tempDist < closestDist)
                {
                    closestDist = tempDist;
                    closestPoint = tempNode.Index;
                }

                // On row 0 the mirrored cell is the same cell, probed again to no effect.
                tempNode = _grid.GetNode(reference + new Index(-i, l));
                tempDist = tempNode == null || tempNode.IsLock ? float.MaxValue : DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                if (tempDist < closestDist)
                {
                    closestDist = tempDist;
                    closestPoint = tempNode.Index;
                }

                // Upper end of the span for this column offset. offsetU widens it by one on even
                // steps.
                l = rowLength / 2 + offset + offsetU-1;
                if (i == 0 && l == 0)
                {
                    continue;
                }

                tempNode = _grid.GetNode(reference + new Index(i, l));
                tempDist = tempNode == null || tempNode.IsLock ? float.MaxValue : DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                if (tempDist < closestDist)
                {
                    closestDist = tempDist;
                    closestPoint = tempNode.Index;
                }


                if (i == 0)
                {
                    continue;
                }


                tempNode = _grid.GetNode(reference + new Index(-i, l));
                tempDist = tempNode == null || tempNode.IsLock ? float.MaxValue : DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                if (tempDist < closestDist)
                {
                    closestDist = tempDist;
                    closestPoint = tempNode.Index;
                }
                // On the outermost ring every cell in the span is probed, not just the ends.
                if (i == count)
                {
                    for (l = -rowLength / 2 + offset; l < rowLength / 2 + offset + offsetU; l++)
                    {
                        if (i == 0 && l == 0)
                        {
                            continue;
                        }

                        tempNode = _grid.GetNode(reference + new Index(i, l));
                        tempDist = tempNode == null || tempNode.IsLock ? float.MaxValue : DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                        if (tempDist < closestDist)
                        {
                            closestDist = tempDist;
                            closestPoint = tempNode.Index;
                        }


                        if (i == 0)
                        {
                            continue;
                        }


                        tempNode = _grid.GetNode(reference + new Index(-i, l));

                        if (tempNode == null || tempNode.IsLock)
                        {
                            continue;
                        }
                        tempDist = DiagonalDistance(tempPos, _grid.Is2D ? (Vector2)tempNode.Position : new Vector2(tempNode.Position.x, tempNode.Position.z));

                        if (tempDist < closestDist)
                        {
                            closestDist = tempDist;
                            closestPoint = tempNode.Index;
                        }

                    }
                }
            }

            // Falls back to the reference if no probe found an existing, unlocked cell.
            return closestPoint;
        }


        public static float DiagonalDistance(Vector2 from, Vector2 to)
        {
            var dx = Mathf.Abs(from.x - to.x);
            var dy = Mathf.Abs(from.y - to.y);
            var t = Mathf.Min(dx, dy);
            var t2 = dx + dy;
            // Octile distance on floats, as in Index.DiagonalDistance. Example: (0, 0) to (3, 4)
            // gives 1.414 · 3 + 1 ≈ 5.243.
            return Sqrt2 * t + (t2 - 2 * t);
        }
    }
}
