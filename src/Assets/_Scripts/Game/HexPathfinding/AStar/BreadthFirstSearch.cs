/*
 * Holds generic graph search helpers. A dictionary-backed graph feeds a breadth-first walk that
 * prints each node it visits. A linear-scan priority queue drives an A* search that fills cameFrom
 * and costSoFar for a weighted graph of Location values. A console printer then draws each reached
 * cell's parent as an arrow on a 10 by 10 grid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game.HexPathfinding.AStar
{
    public class Graph<Location>
    {
        public Dictionary<Location, Location[]> edges
           = new Dictionary<Location, Location[]>();

        public Location[] Neighbors(Location id)
        {
            // The dictionary indexer throws KeyNotFoundException for a node with no entry, so
            // every reachable node needs one, even an empty array.
            return edges[id];
        }
    }

    class BreadthFirstSearch
    {
        static void Search(Graph<string> graph, string start)
        {
            var frontier = new Queue<string>();
            frontier.Enqueue(start);

            var reached = new HashSet<string>();
            // Nodes are marked when enqueued, not when visited, so each enters the queue once.
            reached.Add(start);

            while (frontier.Count > 0)
            {
                var current = frontier.Dequeue();
                Console.WriteLine("Visiting {0}", current);
                foreach (var next in graph.Neighbors(current))
                {
                    if (!reached.Contains(next))
                    {
                        frontier.Enqueue(next);
                        reached.Add(next);
                    }
                }
            }
        }
    }

    public class PriorityQueue<T>
    {
        private List<KeyValuePair<T, double>> elements = new List<KeyValuePair<T, double>>();

        public int Count
        {
            get { return elements.Count; }
        }

        public void Enqueue(T item, double priority)
        {
            elements.Add(new KeyValuePair<T, double>(item, priority));
        }

        /// <summary>
        /// Scans every item, O(n) per call; the strict comparison keeps the earliest-added item
        /// among equal priorities. On an empty queue the read at index 0 throws.
        /// </summary>
        public T Dequeue()
        {
            int bestIndex = 0;

            for (int i = 0; i < elements.Count; i++)
            {
                if (elements[i].Value < elements[bestIndex].Value)
                {
                    bestIndex = i;
                }
            }

            T bestItem = elements[bestIndex].Key;
            elements.RemoveAt(bestIndex);
            return bestItem;
        }
    }

    public class AStarSearch
    {
        public Dictionary<Location, Location> cameFrom
            = new Dictionary<Location, Location>();
        public Dictionary<Location, double> costSoFar
            = new Dictionary<Location, double>();

        static public double Heuristic(Location a, Location b)
        {
            // Manhattan distance: (1,2) to (4,6) gives 3 + 4 = 7.
            return Math.Abs(a.x - b.x) + Math.Abs(a.y - b.y);
        }

        public AStarSearch(WeightedGraph<Location> graph, Location start, Location goal)
        {
            var frontier = new PriorityQueue<Location>();
            frontier.Enqueue(start, 0);

            // The start is its own parent, which marks where a walk back along cameFrom ends.
            cameFrom[start] = start;
            costSoFar[start] = 0;

            while (frontier.Count > 0)
            {
                var current = frontier.Dequeue();

                // Stops when the goal is dequeued; if the goal is unreachable, the loop runs until
                // every reachable node has been expanded.
                if (current.Equals(goal))
                {
                    break;
                }

                foreach (var next in graph.Neighbors(current))
                {
                    double newCost = costSoFar[current]
                        + graph.Cost(current, next);
                    // A node is queued again when a cheaper cost is found; the older entry stays
                    // in the queue and is expanded again later.
                    if (!costSoFar.ContainsKey(next)
                        || newCost < costSoFar[next])
                    {
                        costSoFar[next] = newCost;
                        double priority = newCost + Heuristic(next, goal);
                        frontier.Enqueue(next, priority);
                        cameFrom[next] = current;
                    }
                }
            }
        }
    }

    public class Test
    {
        static void DrawGrid(SquareGrid grid, AStarSearch astar)
        {
            for (int y = 0; y < 10; y++)
            {
                for (int x = 0; x < 10; x++)
                {
                    var id = new Location(x, y);
                    Location ptr;
                    // Cells the search never reached have no parent and fall back to themselves,
                    // printing "*"; the start prints "*" as well.
                    if (!astar.cameFrom.TryGetValue(id, out ptr))
                    {
                        ptr = id;
                    }

                    // Each arrow points from a cell toward its parent.
                    if (grid.walls.Contains(id)) Console.Write("##");
                    else if (ptr.x == x + 1) Console.Write("→ ");
                    else if (ptr.x == x - 1) Console.Write("← ");
                    else if (ptr.y == y + 1) Console.Write("↓ ");
                    else if (ptr.y == y - 1) Console.Write("↑ ");
                    else Console.Write("* ");
                }
                Console.WriteLine();
            }
        }
    }
}
