/*
 * Builds a 160 by 160 hex pathfinding grid at startup, draws one tilted cube per node so the grid
 * can be seen, and hands the grid to a move agent with a fixed start node and target node. The
 * agent's grid and current node are set before its transform is moved, because the position is
 * read from that node.
 */
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game
{
    internal class Test : MonoBehaviour
    {
        public HexPathfinding.Grid Grid;
        public MoveAgent Agent;

        private void Awake()
        {
            var builder = new GridBuilder();
            Grid = builder.BuildGrid(new Rect(Vector2.zero, Vector2.one * 160), 1f);
            Visualize();
            Agent.MoveObject.Grid = Grid;
            Agent.MoveObject.CurrentNode = Grid.GetNode(69, 25);
            Agent.transform.position = Agent.MoveObject.CurrentNode.Position;
            Agent.Target = Grid.GetNode(20, 80);
        }

        private void Visualize()
        {
            var parent = new GameObject().transform;
            for (int i = 0; i < Grid.PathNodes.GetLength(0); i++)
            {
                for (int j = 0; j < Grid.PathNodes.GetLength(1); j++)
                {
                    var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
                    cube.transform.eulerAngles = new Vector3(45, 0, 45);
                    cube.transform.parent = parent;
                    cube.transform.position = Grid.PathNodes[i, j].Position;
                    // Each cube is named by its node's W and L index, so a node can be found in
                    // the hierarchy.
                    cube.name = Grid.PathNodes[i, j].Index.W + " " + Grid.PathNodes[i, j].Index.L;
                }
            }
        }
    }
}
