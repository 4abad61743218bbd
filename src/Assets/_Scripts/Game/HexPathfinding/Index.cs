/*
 * Integer grid coordinate with a W and an L component, with arithmetic and two distance measures
 * that the sorters and the mover use to rank cells.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    [Serializable]
    public struct Index
    {
        private const float Sqrt2 = 1.4142135F;

        public int L;
        public int W;

        /// <summary>
        /// Arguments are W first, then L, the reverse of the field order.
        /// </summary>
        public Index(int widthIndex, int lengthIndex)
        {
            W = widthIndex;
            L = lengthIndex;
        }

        public static Index operator +(Index i1, Index i2)
        {
            return new Index(i1.W + i2.W, i1.L + i2.L);
        }
        
        public static Index operator -(Index i1, Index i2)
        {
            return new Index(i1.W - i2.W, i1.L - i2.L);
        }

        public static Index operator *(Index i1, float f)
        {
            // Each component is truncated toward zero. Example: (W 3, L 5) * 0.5 gives (1, 2).
            return new Index((int)(i1.W * f), (int)(i1.L * f));
        }

        //Chebyshev Distance
        public static int Distance(Index from, Index to)
        {
            // Example: from (0, 0) to (3, 1) the result is max(3, 1) = 3.
            return Mathf.Max(Mathf.Abs(to.W - from.W), Mathf.Abs(to.L - from.L));
        }

        //Diagonal Distance
        public static float DiagonalDistance(Index from, Index to)
        {
            var dx = Mathf.Abs(from.W - to.W);
            var dy = Mathf.Abs(from.L - to.L);
            var t = Mathf.Min(dx, dy);
            var t2 = dx + dy;
            // Diagonal steps cost √2 and straight steps cost 1. Example: from (0, 0) to (3, 1), t
            // = 1 and t2 = 4, giving 1.414 + 2 ≈ 3.414.
            return Sqrt2 * t + (t2 - 2 * t);
        }

        public override string ToString()
        {
            return "W "+W + " L "+L;
        }
    }
}
