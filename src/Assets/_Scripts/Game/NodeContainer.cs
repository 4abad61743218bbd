/*
 * Lets a scene object carry a PathNode as a public, inspector-assignable field.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game
{
    class NodeContainer : MonoBehaviour
    {
        public PathNode PathNode;
    }
}
