/*
 * Stores a grid with start and goal indexes. GetShortPath returns a new Path with no cells, whose
 * IsContinius is false.
 */
using System;

namespace Assets._Scripts.Game.HexPathfinding
{
    class PathFinder
    {

        private Grid _grid;

        private Index _start;
        private Index _goal;



        public PathFinder(Grid grid, Index start, Index goal)
        {
            _grid = grid;
            _start = start;
            _goal = goal;
        }

        public Path GetShortPath()
        {
            
            return new Path();
        }
        
    }
}
