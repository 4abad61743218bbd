/*
 * Marks the grid nodes an object occupies. ResetComponent sets the object's own hex, then marks
 * either every node within Radius rings or the node at each offset. It uses layer 1 for flyers and
 * 0 otherwise. Stop frees the stored nodes, and Init must run first to find the Target.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Data;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer
{
    class UnitGrid : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public bool IsRadial;
        public int Radius;
        public Vector3[] Offsets;
        private PathNode[] _filledNodes;
        private Target _current;
        public void Stop()
        {
            // Needs ResetComponent to have run first, since only SetGrid assigns _filledNodes.
            foreach (var pathNode in _filledNodes)
                pathNode.SetEmpty(_current.IsFly ? 1 : 0);
        }

        public void ResetComponent()
        {
            SetGrid();
        }

        private void SetGrid()
        {
            // GetNodes leaves out the center, so the own hex is set separately.
            _current.Hex.Set(_current, _current.IsFly ? 1 : 0);
            if (IsRadial)
            {
                _filledNodes = GridBuilder.Instance.Grid.GetNodes(_current.Hex.Index, Radius);
                foreach (var pathNode in _filledNodes)
                    pathNode.Set(_current, _current.IsFly ? 1 : 0);
            } else
            {
                _filledNodes = _current.Hex.Neighbors;

                _filledNodes = new PathNode[Offsets.Length];
                for (var i = 0; i < Offsets.Length; i++)
                {
                    // Each offset is resolved against the own hex by GetOffsetNodeIndex.
                    _filledNodes[i] = GridBuilder.Instance.Grid.GetNode(_current.Hex.GetOffsetNodeIndex(Offsets[i]));
                    _filledNodes[i].Set(_current, _current.IsFly ? 1 : 0);
                }
            }  
        }

        public void SysReinit(bool isController)
        {}

        public void Init()
        {
            _current = GetComponent<Target>();
        }
    }
}
