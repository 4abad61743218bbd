/*
 * Sorts a node array in place with nulls first, then by Chebyshev distance to a given index. Ties
 * go to the cell lying closer to being in line with the index along W or L. The goal index lives
 * in one shared static comparer that each Sort call overwrites before Array.Sort runs.
 */
using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    class NodeDistanceSorter : IComparer
    {
        private Index _index;

        private static readonly NodeDistanceSorter _sorter;

        static NodeDistanceSorter()
        {
            _sorter = new NodeDistanceSorter();
        }

        public static void Sort(PathNode[] pathNodes, Index index)
        {
            _sorter._index = index;
            Array.Sort(pathNodes, _sorter);
        }

        public int Compare(object x, object y)
        {
            var first = (PathNode)x;
            var second = (PathNode)y;

            // Nulls sort before every node and compare equal to each other.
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

            // Always true at this point. The tie-break uses the smaller of the two axis gaps.
            // Example: toward (0, 0), cells (3, 0) and (3, 2) both have distance 3, but their
            // smaller gaps are 0 and 2, so (3, 0) sorts first.
            if (length1 == length2)
            {
                length1 = Mathf.Min(Mathf.Abs(_index.W - first.Index.W), Mathf.Abs(_index.L - first.Index.L));
                length2 = Mathf.Min(Mathf.Abs(_index.W - second.Index.W), Mathf.Abs(_index.L - second.Index.L));
                if (length1 > length2)
                {
                    return 1;
                }

                if (length2 > length1)
                {
                    return -1;
                }
            }

            return 0;
        }
    }
}
