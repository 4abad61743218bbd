/*
 * Base class for offline opponents. It spawns units and buildings for a given command id through
 * the shared NetServices pool. Units are requested directly at a given position or Index.
 * Buildings are placed on a grid cell from the BuildingPlacer that Init finds, and that cell is
 * passed to SetPoint before the object is requested. The cell is either the one Some() picks from
 * the command's grid or the one nearest a point. Each spawn method returns null when the data's
 * isBuilding flag does not match the kind it spawns. Init must run before any building spawn,
 * because _buildingPlacer is only set there.
 */
using System;
using System.Linq;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Data;
using Assets._Scripts.Game.ControllComponents;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.OfflineMod
{
    public abstract class Bot : MonoBehaviour, IInitializable
    {
        /// <summary>
        /// Assigned only in Init; every building spawn reads it for the command's grid and to mark
        /// the chosen cell.
        /// </summary>
        private BuildingPlacer _buildingPlacer;

        public abstract bool IsPlay { get; protected set; }

        public abstract void Play();
        public abstract void Pause();

        /// <summary>
        /// Only accepts buildings: the cell Some() returns from the command's grid is marked
        /// through SetPoint and then used for the pooled object's x and z.
        /// </summary>
        public GameObject BuildingSpawnInRandomePlace(ObjectStats stats, byte commandId)
        {
            if (!stats.isBuilding)
            {
                return null;
            }

            var preferred = _buildingPlacer.GetGrid (commandId).Some ();
            _buildingPlacer.SetPoint (preferred.index);

            // The height is fixed at 3.4 for every building, whatever the cell holds; the pool is
            // looked up by stats.name.
            return NetServices.Instance.GetFreeObject (stats.name, commandId, new Vector3 (preferred.x, 3.4f, preferred.z), Quaternion.identity, false);
        }


        /// <summary>
        /// Same as the ObjectStats overload, except that the building kind comes from
        /// data.unitStats and the pool key from data.key.
        /// </summary>
        public GameObject BuildingSpawnInRandomePlace(UnitData data, byte commandId)
        {
            if (!data.unitStats.isBuilding)
            {
                return null;
            }

            var preferred = _buildingPlacer.GetGrid (commandId).Some ();
            _buildingPlacer.SetPoint (preferred.index);

            return NetServices.Instance.GetFreeObject (data.key, commandId, new Vector3 (preferred.x, 3.4f, preferred.z),
                Quaternion.identity, false);
        }

        /// <summary>
        /// Picks the grid cell with the smallest squared horizontal distance to startPoint, marks
        /// it and spawns there.
        /// </summary>
        private GameObject BuildingSpawnNearPoint(ObjectStats stats, byte commandId, Vector3 startPoint)
        {
            if (!stats.isBuilding)
            {
                return null;
            }

            var grid = _buildingPlacer.GetGrid(commandId);

            // Example: for startPoint (2,0,3), a cell at (4,_,3) scores 4 and one at (2,_,6)
            // scores 9, so the first cell wins. OrderBy is stable, so cells at equal distance keep
            // grid order.
            BuildingPlacer.PositionSettings nearSettings = grid.OrderBy(s => Mathf.Pow(s.x - startPoint.x, 2) + Mathf.Pow(s.z - startPoint.z, 2)).FirstOrDefault();

            _buildingPlacer.SetPoint(nearSettings.index);

            return NetServices.Instance.GetFreeObject(stats.name, commandId, new Vector3 (nearSettings.x, 3.4f, nearSettings.z), Quaternion.identity, false);
        }

        private GameObject BuildingSpawnNearPoint(UnitData data, byte commandId, Vector3 startPoint)
        {
            if (!data.unitStats.isBuilding)
            {
                return null;
            }

            var grid = _buildingPlacer.GetGrid(commandId);

            BuildingPlacer.PositionSettings nearSettings = grid.OrderBy(s => Mathf.Pow(s.x - startPoint.x, 2) + Mathf.Pow(s.z - startPoint.z, 2)).FirstOrDefault();

            _buildingPlacer.SetPoint(nearSettings.index);

            return NetServices.Instance.GetFreeObject(data.key, commandId, new Vector3(nearSettings.x, 3.4f, nearSettings.z),
                Quaternion.identity, false);
        }

        /// <summary>
        /// Only accepts non-buildings, which are spawned exactly at startPoint with no grid cell
        /// involved.
        /// </summary>
        public GameObject UnitSpawn(ObjectStats stats, byte commandId, Vector3 startPoint)
        {
            if (stats.isBuilding)
            {
                return null;
            }

            return NetServices.Instance.GetFreeObject (stats.name, commandId, startPoint, Quaternion.identity, false);
        }

        public GameObject UnitSpawn(UnitData data, byte commandId, Vector3 startPoint)
        {
            if (data.unitStats.isBuilding)
            {
                return null;
            }

            return NetServices.Instance.GetFreeObject (data.key, commandId, startPoint, Quaternion.identity, false);
        }

        /// <summary>
        /// This overload passes the grid Index straight to GetFreeObject instead of a world
        /// position.
        /// </summary>
        public GameObject UnitSpawn(ObjectStats stats, byte commandId, Index startPoint)
        {
            if (stats.isBuilding)
            {
                return null;
            }

            return NetServices.Instance.GetFreeObject (stats.name, commandId, startPoint, Quaternion.identity, false);
        }

        public GameObject UnitSpawn(UnitData data, byte commandId, Index startPoint)
        {
            if (data.unitStats.isBuilding)
            {
                return null;
            }

            return NetServices.Instance.GetFreeObject (data.key, commandId, startPoint, Quaternion.identity , false);
        }

        /// <summary>
        /// Sends units to UnitSpawn and buildings to the nearest grid cell, so neither path returns
        /// null for a kind mismatch.
        /// </summary>
        public GameObject ObjectSpawn(ObjectStats stats, byte commandId, Vector3 startPoint)
        {
            return !stats.isBuilding ? UnitSpawn(stats, commandId, startPoint) : BuildingSpawnNearPoint(stats, commandId, startPoint);
        }

        /// <summary>
        /// For buildings, the Index is first turned into a world position by GridBuilder so that
        /// the nearest-cell search can use it.
        /// </summary>
        public GameObject ObjectSpawn(ObjectStats stats, byte commandId, Index startPoint)
        {
            return !stats.isBuilding
                ? UnitSpawn(stats, commandId, startPoint)
                : BuildingSpawnNearPoint(stats, commandId, GridBuilder.Instance.Grid.GetIndexPosition(startPoint));
        }

        public GameObject ObjectSpawn(UnitData data, byte commandId, Vector3 startPoint)
        {
            return !data.unitStats.isBuilding ? UnitSpawn(data, commandId, startPoint) : BuildingSpawnNearPoint(data, commandId, startPoint);
        }

        public GameObject ObjectSpawn(UnitData data, byte commandId, Index startPoint)
        {
            return !data.unitStats.isBuilding
                ? UnitSpawn(data, commandId, startPoint)
                : BuildingSpawnNearPoint(data, commandId, GridBuilder.Instance.Grid.GetIndexPosition(startPoint));
        }

        /// <summary>
        /// Subclasses that override this must call base.Init before spawning any building.
        /// </summary>
        public virtual void Init()
        {
            _buildingPlacer = FindObjectOfType<BuildingPlacer>();
        }
    }
}
