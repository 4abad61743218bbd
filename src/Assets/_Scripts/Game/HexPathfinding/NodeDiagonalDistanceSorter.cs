using System;
using System.Collections;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    /// <summary>
    /// Like NodeDistanceSorter, but ties are broken by how closely the step from center matches the
    /// previous step (priv→center). This keeps a unit heading the same way.
    /// </summary>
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
            var temp = (PathNode)x;
            var temp2 = (PathNode)y;

            if (temp == null)
            {
                return temp2 == null ? 0 : -1;
            }

            if (temp2 == null)
            {
                return 1;
            }

            var length1 = Index.Distance(temp.Index, _index);
            var length2 = Index.Distance(temp2.Index, _index);

            if (length1 > length2)
            {
                return 1;
            }

            if (length2 > length1)
            {
                return -1;
            }

            var center = _sorter._center;
            var c = new Vector2(center.Position.x - _priv.Position.x, center.Position.z - _priv.Position.z);
            // If priv and center are the same cell there is no direction, and ties stay equal.
            if (c == Vector2.zero)
            {
                return 0;
            }

            

            var a = new Vector2(temp.Position.x - center.Position.x, temp.Position.z - center.Position.z);
            var b = new Vector2(temp2.Position.x - center.Position.x, temp2.Position.z - center.Position.z);
            
            if ((a - c).sqrMagnitude < (b - c).sqrMagnitude)
            {
                return -1;
            }
            
            return (a - c).sqrMagnitude > (b - c).sqrMagnitude ? 1 : 0;
        }
    }
}
