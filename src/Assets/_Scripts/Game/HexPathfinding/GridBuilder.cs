/*
 * Loads a hex pathfinding grid from the JSON text in DatAsset when the component awakes. It can
 * also build a new grid from a rectangle and a hex radius, or write the current grid back to JSON.
 * Unity's JsonUtility cannot store a two-dimensional array, so the nested GridSerializer flattens
 * the node array into rows on save and rebuilds it on load. PathNode.Neighbors is not serialized,
 * so after building or loading, each node's Neighbors is filled from the grid with radius 1.
 * Instance is assigned in Awake only after loading, so code that reads it before this component's
 * Awake sees null.
 */
using System;
using UnityEngine;

namespace Assets._Scripts.Game.HexPathfinding
{
    internal class GridBuilder : MonoBehaviour
    {
        public TextAsset DatAsset;
        public static GridBuilder Instance;

        private Grid _grid;

        /// <summary>
        /// The grid is stored as an array of rows, each a PathNodeArray, plus the Is2D flag,
        /// because JsonUtility can write these but not a PathNode[,].
        /// </summary>
        [Serializable]
        private class GridSerializer
        {
            public PathNodeArray[] PathNodes;
            public bool Is2D;

            public GridSerializer()
            {
            }

            public GridSerializer(Grid grid)
            {
                // Row i receives one slot per column, with the column count taken from
                // GetLength(1).
                PathNodes = new PathNodeArray[grid.PathNodes.GetLength(0)];
                for (var i = 0; i < grid.PathNodes.GetLength(0); i++)
                {
                    PathNodes[i] = new PathNodeArray { PathNodes = new PathNode[grid.PathNodes.GetLength(1)] };
                    for (var j = 0; j < grid.PathNodes.GetLength(1); j++)
                    {
                        PathNodes[i].PathNodes[j] = grid.PathNodes[i, j];
                    }
                }
                Is2D = grid.Is2D;
            }

            /// <summary>
            /// FromJson returns a new instance, so its two fields are copied into this one.
            /// </summary>
            public GridSerializer(string data)
            {
                var loadedGrid = JsonUtility.FromJson<GridSerializer>(data);
                PathNodes = loadedGrid.PathNodes;
                Is2D = loadedGrid.Is2D;
            }

            public PathNode[,] ConvertTo2D()
            {
                // The column count is read from row 0, so the data must hold at least one row, and
                // every row must be at least as long as the first.
                var nodes = new PathNode[PathNodes.Length, PathNodes[0].PathNodes.Length];
                for (var i = 0; i < nodes.GetLength(0); i++)
                {
                    for (var j = 0; j < nodes.GetLength(1); j++)
                    {
                        nodes[i, j] = PathNodes[i].PathNodes[j];
                    }
                }
                return nodes;
            }

            public string Serialize()
            {
                return JsonUtility.ToJson(this);
            }

        }

        [Serializable]
        private class PathNodeArray
        {
            public PathNode[] PathNodes;
        }

        public Grid Grid
        {
            get { return _grid; }
        }

        private void Awake()
        {
            // DatAsset must be set before Awake runs, because the grid is loaded from its text
            // here.
            DeserializeGrid(DatAsset.text);
            Instance = this;
        }

        /// <summary>
        /// Replaces any loaded grid, so later SerializeGrid calls write this new grid.
        /// </summary>
        public Grid BuildGrid(Rect rect, float hexCircumcircleRadius)
        {
            var hex = new Hex { R = hexCircumcircleRadius };
            _grid = new Grid(rect, hex, true);
            // A built grid's nodes get their neighbours as a loaded one's do (DeserializeGrid).
            foreach (var node in _grid.PathNodes)
                node.Neighbors = _grid.GetNodes(node.Index, 1);
            return _grid;
        }

        public void PlaceObject(Collider collider)
        {

        }

        public void RemoveObject(Collider collider)
        {

        }

        public string SerializeGrid()
        {
            // _grid must already exist, from Awake or from BuildGrid.
            return new GridSerializer(_grid).Serialize();
        }

        public void DeserializeGrid(string gridData)
        {
            var serializer = new GridSerializer(gridData);
            // The grid is made with an object initializer and given only the loaded nodes and the
            // Is2D flag.
            _grid = new Grid { Is2D = serializer.Is2D, PathNodes = serializer.ConvertTo2D() };
            
            var nodes = _grid.PathNodes;

            var dim1 = nodes.GetLength(0);
            var dim2 = nodes.GetLength(1);
            for (var w = 0; w < dim1; w++)
            {
                for (var l = 0; l < dim2; l++)
                {
                    var node = nodes[w, l];
                    // Neighbors must be set before any unit moves, because HexMoveObject reads it
                    // on every step.
                    node.Neighbors = _grid.GetNodes(node.Index, 1);
                }
            }
            
        }
    }
}
