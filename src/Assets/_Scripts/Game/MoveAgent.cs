/*
 * Moves this object along a path toward Target at 3 units per second. Whenever it comes within
 * about 0.32 units of the current node (squared distance under 0.1), it asks MoveObject for the
 * next node.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game
{
    class MoveAgent : MonoBehaviour
    {
        public HexMoveObject MoveObject;
        public PathNode Target;
        PathNode _nextNode;

        void Start()
        {
            // Start has to set the first node before Update runs, because Update reads _nextNode
            // on every frame.
            _nextNode = MoveObject.GetNextNode(Target);
        }

        void Update()
        {
            if ((_nextNode.Position - transform.position).sqrMagnitude < 0.1)
            {
                _nextNode = MoveObject.GetNextNode(Target);
            }

            // The direction is normalized, so the step is 3 × deltaTime no matter how far away the
            // node is.
            transform.Translate((_nextNode.Position - transform.position).normalized*3f*Time.deltaTime);
        }
    }
}
