/*
 * Holds the measurements of one regular hexagon and tests whether a point lies inside a hex
 * centred at a given point. Setting r, the inscribed radius, or R or T, the circumradius,
 * recomputes the other radius, both squared radii and the six vertices, so the fields stay in
 * agreement. R and T always hold the same value. PointInHex accepts points inside the inscribed
 * circle and rejects points outside the circumscribed circle by squared distance alone. It runs
 * the polygon test Pnpoly only for points in the ring between the two circles.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{

    [Serializable]
    public struct Hex
    {
        [SerializeField]
        private float _r;
        [SerializeField]
        private float _R;
        [SerializeField]
        private float _t;

        [SerializeField]
        private float _sqrRadiusInscribedCircle;
        [SerializeField]
        private float _sqrRadiusCircumscribedCircle;

        [SerializeField]
        private Vector2[] _vertexes;

        // small size of hex
        public float r
        {
            get { return _r; }
            set
            {
                _r = value;
                // Example: r = 1 gives R = T = 2 / √3 ≈ 1.155.
                _t = _R = _r * 2 / Mathf.Sqrt(3);
                _sqrRadiusInscribedCircle = _r * _r;
                _sqrRadiusCircumscribedCircle = _R * _R;
                SetVertexes();
            }
        }

        // big size of hex
        public float R
        {
            get { return _R; }
            set
            {
                _R = value;
                _t = _R;
                // Example: R = 2 gives r = 2 · √3 / 2 ≈ 1.732.
                _r = _R * Mathf.Sqrt(3) / 2;
                _sqrRadiusInscribedCircle = _r * _r;
                _sqrRadiusCircumscribedCircle = _R * _R;
                SetVertexes();
            }
        }

        // R = T
        public float T
        {
            get { return _t; }
            set
            {
                _R = value;
                _t = _R;
                _r = _R * Mathf.Sqrt(3) / 2;
                _sqrRadiusInscribedCircle = _r * _r;
                _sqrRadiusCircumscribedCircle = _R * _R;
                SetVertexes();
            }
        }

        /// <summary>
        /// Vertices are relative to the centre, starting at 30° and stepping by 60°. Vertex 0 is
        /// (R·cos30°, R·sin30°) = (r, R/2), and vertices 1 and 4 sit straight above and below the
        /// centre at (0, ±R).
        /// </summary>
        void SetVertexes()
        {
            _vertexes = new Vector2[6];
            for (var i = 0; i < 6; i++)
            {
                var angleDeg = 60 * i + 30;
                var angleRad = Mathf.Deg2Rad * angleDeg;
                _vertexes[i] = new Vector2(R * Mathf.Cos(angleRad), R * Mathf.Sin(angleRad));
            }
        }

        public bool PointInHex(Vector2 hexCenter, Vector2 point)
        {
            var squareMagnitude = (hexCenter - point).sqrMagnitude;
            if (squareMagnitude <= _sqrRadiusInscribedCircle) return true;
            if (squareMagnitude > _sqrRadiusCircumscribedCircle) return false;
            return Pnpoly(hexCenter, point);
        }

        /// <summary>
        /// Even-odd ray test. The point is moved into hex-local coordinates. An edge counts as
        /// crossed when its y-span holds point.y (lower end included, upper end excluded) and the
        /// point lies to the right of the edge at that height. An odd number of crossings means the
        /// point is inside.
        /// </summary>
        public bool Pnpoly(Vector2 hexCenter, Vector2 point)
        {
            var result = 0;
            point -= hexCenter;

            for (int i = 0, j = _vertexes.Length - 1; i < _vertexes.Length; j = i++)
            {              
                if (((_vertexes[i].y <= point.y) && (point.y < _vertexes[j].y)) || ((_vertexes[j].y <= point.y) && (point.y < _vertexes[i].y)))
                {
                    if (point.x > (_vertexes[j].x - _vertexes[i].x) * (point.y - _vertexes[i].y) / (_vertexes[j].y - _vertexes[i].y) + _vertexes[i].x)
                    {
                        result++;
                    }
                }
            }
            return !(result % 2 == 0);
        }

        /// <summary>
        /// Returns 1 when, for each vertex i, the point lies in one of the triangles fanned from i
        /// over the following vertex pairs, and returns 0 otherwise. It stops at the first i with
        /// no containing triangle.
        /// </summary>
        int IsPointInsidePolygon(Vector2[] p, Vector2 point)
        {
            float a, b, c, d, e;
            int i, j, k;
            var result = 0;

            a = p.Length;

            for (i = 0; i < a; i++)
            {
                result = 0;
                j = i < a - 1 ? i + 1 : 0;
                while (result == 0)
                {
                    k = j + 1;
                    if (k >= a)
                    {
                        k = 0;
                    }
                    if (k == (i < a - 1 ? i + 1 : 0))
                    {
                        break;
                    }
                    // b is twice the triangle's area, and c, d and e are twice the areas of the
                    // triangles the point forms with each side. b == c + d + e therefore means the
                    // point is inside or on the triangle.
                    b = Mathf.Abs((p[j].x * (p[k].y - p[i].y)) + (p[k].x * (p[i].y - p[j].y)) + (p[i].x * (p[j].y - p[k].y)));
                    c = Mathf.Abs((p[j].x * (p[k].y - point.y)) + (p[k].x * (point.y - p[j].y)) + (point.x * (p[j].y - p[k].y)));
                    d = Mathf.Abs((p[i].x * (p[k].y - point.y)) + (p[k].x * (point.y - p[i].y)) + (point.x * (p[i].y - p[k].y)));
                    e = Mathf.Abs((p[j].x * (p[i].y - point.y)) + (p[i].x * (point.y - p[j].y)) + (point.x * (p[j].y - p[i].y)));
                    if (b == c + d + e)
                    {
                        result = 1;
                        break;
                    }
                    j++;

                    if (j >= a)
                    {
                        j = 0;
                    }
                }
                if (result == 0)
                {
                    break;
                }
            }
            return result;
        }
    }
}
