/*
 * Repeatedly spawns copies of a named object next to its owner. ResetComponent reads the spawn
 * delay from the battle settings of the owner's side and, on the main player, spawns at once. Each
 * Spawn picks a free neighbouring node, creates spawnCount objects and schedules the next Spawn on
 * the Timer. Spawning therefore repeats every spawnDuration until Timer.Stop discards that
 * ignorable event. Init must run before ResetComponent, since it caches the command id and spawn
 * rotation.
 */
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.HexPathfinding;
using System.Linq;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.TimeActions
{
    [AddComponentMenu("PlayerObject/ObjectTimerSpawn")]
    [RequireComponent(typeof(Timer))]
    public class ObjectSpawnAction : MonoBehaviour, IPlayerComponent, IInitializable
    {
        public int spawnCount = 1;
        public string objectName;
        [HideInInspector] public float spawnDuration;
        public float[] ySpawnRotation = new [] {-45f, 135f};
        public BuildingProgress BuildingProgress;

        private Timer _timer;
        private byte _commandId;
        private Quaternion _unitRotation;
        private float _registrationTime = -100;
        private Target _target;
        private PathNode _pathNode;
        /// <summary>
        /// Reading has a side effect: once the countdown is spent it restarts from now. With
        /// spawnDuration 10 registered at 5, a read at 12 gives 3, and a read at 16 gives -1 and
        /// moves the start to 16.
        /// </summary>
        public float TimeLeft
        {
            get
            {
                var timeLeft = spawnDuration - (Time.time - _registrationTime);
                if (timeLeft <= 0) _registrationTime = Time.time;
                return timeLeft;
            }
        }
        private ObjectStats _stats;

        public void Stop()
        {
            BuildingProgress.Stop();
        }

        public void ResetComponent()
        {
            _registrationTime = Time.time;

            BuildingProgress.RegistrateObject(this);


            try
            {
                // Command 0 reads the player's settings, and any other id reads the opponent's.
                var descriptor = (_commandId == 0 ?
                            All.CrossSettings.BattleSettings.Player :
                            All.CrossSettings.BattleSettings.Opponent);

                var units = descriptor.Units;

                // Looks up objectName, follows its linkedKey to another unit entry and takes that
                // entry's SpawnDalay.
                spawnDuration = units[units[objectName].UnitData.linkedKey].UnitData.SpawnDalay;
            }
            catch
            {
                // Prints the name whose lookup failed, then rethrows.
                print(objectName);
                throw;
            }
            if (NetServices.Instance.IsMainPlayer)Spawn();
        }

        public void SysReinit(bool isController)
        {
        }

        private void CheckNode()
        {
            var layer = _stats.IsFly ? 1 : 0;
            // Layer 1 is used for flying objects and 0 otherwise; the cached node is kept while it
            // is still empty on that layer.
            if (_pathNode != null && _pathNode.IsEmpty(_target, layer)) return;
            var newPathNode = _target.Hex.Neighbors.FirstOrDefault(node => node.IsEmpty(_target, layer));
            if (newPathNode != null) _pathNode = newPathNode;
            // With no empty neighbour the old node is kept; Some is reached only when there was no
            // node at all.
            if (_pathNode == null) _pathNode = _target.Hex.Neighbors.Some();
        }

        public void Init()
        {
            _target = GetComponent<Target>();
            _stats = GetComponent<ObjectStats>();
            var g = new GameObject();
            g.transform.eulerAngles = new Vector3(60, -130);
            _timer = GetComponent<Timer>();
            _commandId = _target.CommandId;
            // Indexed by command id, so the default two entries cover ids 0 and 1.
            _unitRotation = Quaternion.Euler(0, ySpawnRotation[_commandId], 0);
            _target.CommandChange += id =>
            {
                _commandId = id;
                _unitRotation = Quaternion.Euler(0, ySpawnRotation[_commandId], 0);
            };
        }

        private void ActionRegistration()
        {
            _timer.AddTimeEvent(spawnDuration, Spawn, true);
        }

        private void Spawn()
        {
            CheckNode();
            // Each call gets i / 2f, so three objects get 0, 0.5 and 1; the lambda reads _pathNode
            // when it runs.
            for (int i = 0; i < spawnCount; i++)
                Feature.Invoke(i / 2f, ()=>NetServices.Instance.GetFreeObject(objectName, _commandId, _pathNode.Index, _unitRotation, false));
            ActionRegistration();
        }
    }
}
