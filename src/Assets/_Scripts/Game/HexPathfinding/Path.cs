/*
 * Wraps a stack of path cells. The last cell pushed is the first returned, so
 * HexMoveObject.PathFind pushes the far end first and the first step last. GetNextNode and
 * CurrentNode use Stack.Pop and Peek, which throw on an empty stack, so callers check IsContinius
 * first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Assets._Scripts.Game.HexPathfinding
{
    class Path
    {
        private readonly Stack<PathNode> _path;

        public Path()
        {
            _path = new Stack<PathNode>();
        }

        public void AddNode(PathNode node)
        {
            _path.Push(node);
        }

        public PathNode GetNextNode()
        {
            return _path.Pop();
            
        }
        
        public PathNode CurrentNode
        {
            get { return _path.Peek(); }
        }

        public bool IsContinius
        {
            get { return _path.Count > 0; }
        }

        public override string ToString()
        {
            // Lists cell indexes from the next step outward, each prefixed with "|".
            return _path.Aggregate(string.Empty, (current, node) => current + ("|" + node.Index));
        }

        public void Clear()
        {
            _path.Clear();
        }
    }
}
