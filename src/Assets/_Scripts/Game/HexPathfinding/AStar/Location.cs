using System.Collections.Generic;

namespace Assets._Scripts.Game.HexPathfinding.AStar
{
    /// <summary>
    /// A cell of a square grid; two locations with the same x and y are equal.
    /// </summary>
    public struct Location
    {
        public readonly int x;
        public readonly int y;

        public Location(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    /// <summary>
    /// A graph whose edges have a cost, searched by AStarSearch.
    /// </summary>
    public interface WeightedGraph<L>
    {
        IEnumerable<Location> Neighbors(Location id);
        double Cost(Location a, Location b);
    }

    /// <summary>
    /// A square grid with the cells that are walls.
    /// </summary>
    public class SquareGrid
    {
        public HashSet<Location> walls = new HashSet<Location>();
    }
}
