/*
 * Lays out a building grid for each command and tracks which cells are taken. Each grid is
 * centered on its configured point, spaced GridSize apart and turned 45 degrees, with a strip near
 * the center column left out as a path. GetGrid lists the free cells with their world positions;
 * Place, SetPoint and ClearPoint mark cells in _indices, and GetIndex maps a world position back
 * to a cell. Index converts to and from a 9-byte array through Photon's Protocol.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

namespace Assets._Scripts.Game.ControllComponents
{
    class BuildingPlacer : MonoBehaviour
    {
        [Serializable]
        class Setting
        {
            [Header("Center")]
            public float x;
            [Header("Center")]
            public float z;
            public float xHalfSize;
            public float zHalfSize;
            public byte commandId;
        }

        [SerializeField]
        private Setting[] _commandSettings;
        public LayerMask GroundMask;
        public float GridSize; 
        /// <summary>
        /// Columns whose x is less than this many cells from the center are left out of part of
        /// each grid; see GetGrid.
        /// </summary>
        public int PathLine;

        /// <summary>
        /// Taken cells, one list each for command ids 0 and 1; any other id is out of range here.
        /// </summary>
        List<Index>[] _indices = new[] { new List<Index>(), new List<Index>() };

        Transform[] _commands;

        bool _isPlace;

        public void StopPlace()
        {
            _isPlace = false;
        }

        /// <summary>
        /// Looks the cell up among the free cells and marks it taken. If the cell is not in that
        /// list, Find returns a default PositionSettings, so the result is at x 0 and z 0 while the
        /// cell is still added.
        /// </summary>
        public Vector3 Place(Index index)
        {
            var grid = GetGrid(index.commandId);
            var positionSettings = grid.Find(ps => ps.index.Equals(index));
            
            SetPoint(index);

            return new Vector3(positionSettings.x, 3.4f, positionSettings.z);
        }

        public void Place(Transform build, byte commandId, Index index)
        {
            var grid = _commandSettings.First(s => s.commandId == commandId);
            // grid.commandId equals commandId here, since First matched on it.
            _indices[grid.commandId].Add(index);
            // Cell coordinates times GridSize, at the fixed y of 3.4, before rotation and the
            // center offset.
            Vector3 position = new Vector3(index.x * GridSize, 3.4f, index.z * GridSize);
            position = RotatePoint(position, Vector3.zero, 45);
            build.transform.position = position+new Vector3(grid.x,0,grid.z);
        }

        public void ClearPoint(Index point) => _indices[point.commandId].Remove(point);
        public void SetPoint(Index point) => _indices[point.commandId].Add(point);

        /// <summary>
        /// Swaps in an empty taken-list for a moment, so GetGrid also returns taken cells, then
        /// restores the list. A match needs both world x and z within 0.1. With no match, the
        /// result is the default Index (0, 0) with the given commandId.
        /// </summary>
        public Index GetIndex(byte commandId, Vector3 position)
        {
            var store = _indices[commandId];
            _indices[commandId] = new List<Index>();
            var grid = GetGrid(commandId);
            var result = grid.Find(p => Math.Abs(p.x - position.x) < 0.1f && Math.Abs(p.z - position.z) < 0.1f);
            result.index.commandId = commandId;
            _indices[commandId] = store;
            return result.index;
        }


        /// <summary>
        /// Starts at cell (0, 0) and draws random cells until one is unoccupied. Integer
        /// Random.Range excludes the upper bound, so x runs from -half to half-1.
        /// </summary>
        public Vector3 GetStartPoint(byte commandId)
        {
            var grid = _commandSettings.First(s => s.commandId == commandId);
            Index point;
            point = new Index();
            int xHalfCount = (int)(grid.xHalfSize / GridSize);
            int zHalfCount = (int)(grid.zHalfSize / GridSize);
            // Contains uses Index.Equals, which compares only x and z.
            while (_indices[commandId].Contains(point))
            {
                point.x = UnityEngine.Random.Range(-xHalfCount, xHalfCount);
                point.z = UnityEngine.Random.Range(-zHalfCount, zHalfCount);
            }

            // Cell to world: scale by GridSize, rotate 45 degrees about the origin, then shift by
            // the grid center.
            var startPoint = new Vector3(point.x * GridSize, 3.4f, point.z * GridSize);
            startPoint = RotatePoint(startPoint, Vector3.zero, 45);
            var offset = new Vector3(grid.x, 0, grid.z);
            return startPoint + offset;
        }


        /// <summary>
        /// A grid cell in cell units, relative to a command's grid center. Equals ignores
        /// commandId, so the same x and z on both sides compare equal.
        /// </summary>
        public struct Index
        {
            public byte commandId;
            public int x;
            public int z;
            public Index(int _x, int _z)
            {
                commandId = 0;
                x = _x;
                z = _z;
            }

            public Index(int _x, int _z, byte _commandId)
            {
                commandId = _commandId;
                x = _x;
                z = _z;
            }

            public override bool Equals(object obj)
            {
                if (obj is Index)
                {
                    var otherIndex = (Index)obj;
                    return otherIndex.x == x && otherIndex.z == z;
                }
                return false;
            }

            public byte[] Serialize()
            {
                // One byte for commandId, then two 4-byte ints.
                var result = new byte[1+ 4+ 4];
                result[0] = commandId;
                var pos = 1;
                ExitGames.Client.Photon.Protocol.Serialize(x, result, ref pos);
                ExitGames.Client.Photon.Protocol.Serialize(z, result, ref pos);
                return result;
            }

            /// <summary>
            /// Reads the fields in the order Serialize writes them, so it needs at least 9 bytes.
            /// </summary>
            public void Deserialize(byte[] bytes)
            {
                commandId = bytes[0];
                var pos = 1;
                ExitGames.Client.Photon.Protocol.Deserialize(out x, bytes, ref pos);
                ExitGames.Client.Photon.Protocol.Deserialize(out z, bytes, ref pos);
            }
        }

        /// <summary>
        /// World x and z of one grid cell, together with its Index.
        /// </summary>
        public struct PositionSettings
        {
            public float x;
            public float z;
            public Index index;
        }

        /// <summary>
        /// i and j run from 1 to 2*half-1, so cells span -(half-1) to half-1 around the center. For
        /// example, xHalfSize 10 with GridSize 2 gives half 5, so x runs from -4 to 4. Cells
        /// already in _indices are left out.
        /// </summary>
        public List<PositionSettings> GetGrid(byte commandId)
        {
            var grid = _commandSettings.First(s => s.commandId == commandId);
            int xHalfCount = (int)(grid.xHalfSize / GridSize);
            int zHalfCount = (int)(grid.zHalfSize / GridSize);
            List<PositionSettings> result = new List<PositionSettings>();
            var index = new Index();
            index.commandId = commandId;
            var offset = new Vector3(grid.x,0,grid.z);
            for (int i = 1; i < xHalfCount * 2; i++)
                for (int j = 1; j < zHalfCount * 2; j++)
                {
                    index.x = i - xHalfCount;
                    index.z = j - zHalfCount;
                    // Drops path cells with |x| < PathLine: for command 0 in rows with z of -1 or
                    // more, and for command 1 in rows with z of 1 or less. For example, PathLine 2
                    // clears x from -1 to 1 in those rows.
                    if (Mathf.Abs(xHalfCount - i) < PathLine && ((commandId == 0 && j >= zHalfCount-1) || (commandId == 1 && j <= zHalfCount+1)))
                        continue;
                    Vector3 pos = new Vector3(index.x * GridSize, 3.4f, index.z * GridSize);

                    if (result.Exists(ps => ps.index.Equals(index)) || _indices[commandId].Contains(index))
                        continue;
                    pos = RotatePoint(pos, Vector3.zero, 45);
                    result.Add(new PositionSettings() { x = pos.x + offset.x, z = pos.z + offset.z, index = index });
                }
            return result;
        }

        /// <summary>
        /// Rotates counterclockwise in the x-z plane and fixes y at 3.4; for example, (1, 0) at 45
        /// degrees becomes about (0.707, 0.707). Every call here passes Vector3.zero as the center.
        /// </summary>
        static Vector3 RotatePoint(Vector3 pointToRotate, Vector3 centerPoint, float angleInDegrees)
        {
            //  https://stackoverflow.com/questions/13695317/rotate-a-point-around-another-point
            float angleInRadians = angleInDegrees * (Mathf.PI / 180);
            float cosTheta = Mathf.Cos(angleInRadians);
            float sinTheta = Mathf.Sin(angleInRadians);
            return new Vector3
            {
                x =
                    (cosTheta * (pointToRotate.x - centerPoint.x) -
                    sinTheta * (pointToRotate.z - centerPoint.z) + centerPoint.z),
                y = 3.4f,
                z =
                    (sinTheta * (pointToRotate.x - centerPoint.x) +
                    cosTheta * (pointToRotate.z - centerPoint.z) + centerPoint.z)
            };
        }
        
    }
}
