/*
 * Sorts a neighbour array in place. Nulls come first, then cells by Chebyshev distance to a goal
 * index. Ties are broken by how closely the step from the centre cell to each candidate matches
 * the last step, from priv to centre, measured on x and z. Each Sort call writes its arguments
 * into one shared static comparer before Array.Sort runs. The effect is that a unit choosing
 * between equally near cells prefers to keep moving in the same direction.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    class NodeDiagonalDistanceSorter : IComparer
    {
        private Index _index;
        private PathNode _center;
        private PathNode _priv;

        private static readonly NodeDiagonalDistanceSorter _sorter;

        static NodeDiagonalDistanceSorter()
        {
            _sorter = new NodeDiagonalDistanceSorter();
        }

        public static void Sort(PathNode[] pathNodes, Index index, PathNode priv, PathNode center)
        {
            _sorter._index = index;
            _sorter._priv = priv;
            _sorter._center = center;
            
            Array.Sort(pathNodes, _sorter);
        }

        public int Compare(object x, object y)
        {
            var first = (PathNode)x;
            var second = (PathNode)y;

            // Nulls sort before every node and compare equal to each other, which is why the
            // mover's loop skips leading nulls.
            if (first == null)
            {
                return second == null ? 0 : -1;
            }

            if (second == null)
            {
                return 1;
            }

            var length1 = Index.Distance(first.Index, _index);
            var length2 = Index.Distance(second.Index, _index);

            if (length1 > length2)
            {
                return 1;
            }

            if (length2 > length1)
            {
                return -1;
            }

            var center = _sorter._center;
            var lastStep = new Vector2(center.Position.x - _priv.Position.x, center.Position.z - _priv.Position.z);
            // If priv and centre share a position there is no last direction, so tied cells stay
            // equal.
            if (lastStep == Vector2.zero)
            {
                return 0;
            }

            

            var firstStep = new Vector2(first.Position.x - center.Position.x, first.Position.z - center.Position.z);
            var secondStep = new Vector2(second.Position.x - center.Position.x, second.Position.z - center.Position.z);
            
            // Example: with a last step of (1, 0), a candidate step of (1, 0) differs by 0 and one
            // of (0, 1) differs by 2 in squared length, so the first candidate sorts earlier.
            if ((firstStep - lastStep).sqrMagnitude < (secondStep - lastStep).sqrMagnitude)
            {
                return -1;
            }
            
            return (firstStep - lastStep).sqrMagnitude > (secondStep - lastStep).sqrMagnitude ? 1 : 0;
        }
    }
}
