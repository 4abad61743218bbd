/*
 * One grid cell: its index, world position, lock flag, runtime neighbour array, and the unit
 * occupying it at each height level. A locked cell always reports not empty, returns no occupant
 * and ignores Set. Neighbour indexes come from offset tables chosen by the parity of Index.W,
 * because hex rows shift between odd and even columns.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets._Scripts.Game.GamePlayer;

namespace Assets._Scripts.Game.HexPathfinding
{
    [Serializable]
    public class PathNode
    {
        public Index Index;
        public Vector3 Position;
        public bool IsLock;

        [NonSerialized] 
        public PathNode[] Neighbors;

        /// <summary>
        /// Maps a height level to its occupant. SetEmpty stores null rather than removing the key.
        /// </summary>
        private readonly Dictionary<int, Target> _levelPlacesObjs = new Dictionary<int, Target>();

        /// <summary>
        /// Keys are unit direction vectors. Example: for an odd-column node at (3, 5), the offset
        /// (1, 0, 0) adds (-1, 1), giving (2, 6).
        /// </summary>
        private static readonly Dictionary<Vector3, Index> OddColumnOffsets = new Dictionary<Vector3, Index>
        {
            {new Vector3(1, 0, 0), new Index(-1, 1)},
            {new Vector3(0, 1, 0), new Index(0, 1)},
            {new Vector3(0, 0, 1), new Index(-1, 0)},
            {new Vector3(-1, 0, 0), new Index(1, 0)},
            {new Vector3(0, -1, 0), new Index(0, -1)},
            {new Vector3(0, 0, -1), new Index(1, 1)}
        };

        private static readonly Dictionary<Vector3, Index> EvenColumnOffsets = new Dictionary<Vector3, Index>
        {
            {new Vector3(1, 0, 0), new Index(-1, 0)},
            {new Vector3(0, 1, 0), new Index(0, 1)},
            {new Vector3(0, 0, 1), new Index(-1, -1)},
            {new Vector3(-1, 0, 0), new Index(1, -1)},
            {new Vector3(0, -1, 0), new Index(0, -1)},
            {new Vector3(0, 0, -1), new Index(1, 0)}
        };

        public Dictionary<Vector3, Index> PathNodesOffsets
        {
            get
            {
                return Index.W % 2 != 0 ? OddColumnOffsets : EvenColumnOffsets;
            }
        }

        /// <summary>
        /// True only if no level has ever been set. A level emptied with SetEmpty keeps its key, so
        /// this stays false afterwards.
        /// </summary>
        public bool IsFoolEmpty
        {
            get
            {
                return !IsLock && _levelPlacesObjs.Count == 0;
            }
        }

        public bool IsEmpty(Target self, int heightLevel = 0)
        {
            if (IsLock)
            {
                return false;
            }

            if (!_levelPlacesObjs.ContainsKey(heightLevel))
            {
                return true;
            }

            // A missing key, a null occupant, or the asking unit itself all count as free, so a
            // unit never blocks its own cell.
            return _levelPlacesObjs[heightLevel] == null || self == _levelPlacesObjs[heightLevel];
        }

        public Index GetOffsetNodeIndex(Vector3 offset)
        {
            // A vector that is not one of the six table keys throws KeyNotFoundException.
            return PathNodesOffsets[offset] + Index;
        }

        public void SetEmpty(int heightLevel = 0)
        {
            Set(null, heightLevel);
        }

        public void SetOccupied(Target value, int heightLevel = 0)
        {
            Set(value, heightLevel);
        }

        public void Set(Target value, int heightLevel = 0)
        {
            if (IsLock)
            {
                return;
            }

            _levelPlacesObjs[heightLevel] = value;
        }

        public Target GetTarget(int heightLevel)
        {
            if (IsLock || !_levelPlacesObjs.ContainsKey(heightLevel))
            {
                return null;
            }

            return _levelPlacesObjs[heightLevel];
        }

        public IEnumerator<KeyValuePair<int, Target>> GetTargets()
        {
            // The enumeration includes levels whose occupant has been set to null.
            return _levelPlacesObjs.GetEnumerator();
        }

        public void Clear(bool forcibly = false)
        {
            // A forced clear resets index, position and lock as well as occupants. Position is a
            // field, so Set changes it in place.
            if (forcibly)
            {
                Index.W = Index.L = 0;
                Position.Set(0f, 0f, 0f);
                IsLock = false;
                _levelPlacesObjs.Clear();
                return;
            }

            if (IsLock)
            {
                return;
            }

            _levelPlacesObjs.Clear();
        }
    }

}
