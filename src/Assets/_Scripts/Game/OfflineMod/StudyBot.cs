/*
 * Scripted training opponent that plays back a TimeSpawnData timeline chosen by the player's race.
 * Init sorts the steps by time and starts playback. While playing, Update adds frame time, spawns
 * each step's buildings for command 1 once its time is reached, and pauses itself after the last
 * step.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;

namespace Assets._Scripts.Game.OfflineMod
{
    public class StudyBot : Bot
    {
        public TimeSpawnData HumanData;
        public TimeSpawnData NatureData;
        public TimeSpawnData NagaData;

        private TimeSpawnData _script;
        private float _time;
        private int _index;

        public override bool IsPlay { get; protected set; }

        public override void Play()
        {
            IsPlay = true;
        }

        public override void Pause()
        {
            IsPlay = false;
        }

        private void Update()
        {
            if (!IsPlay)
                return;

            // Once every step has run, the bot pauses itself, and later frames return at the first
            // check.
            if (_index >= _script.spawnData.Length)
            {
                Pause();
                return;
            }

            // Time is accumulated only while playing, so paused periods do not move the timeline.
            _time += Time.deltaTime;

            if (_time < _script.spawnData[_index].time)
                return;

            // At most one step fires per frame, even if several step times have already passed.
            foreach (var stats in _script.spawnData[_index].SpawningList.ObjectsToSpawn)
            {
                // Bot returns null for entries that are not buildings, so those produce nothing.
                BuildingSpawnInRandomePlace(stats, 1);
            }

            _index++;
        }

        /// <summary>
        /// Race is chosen before base.Init; races with no data leave _script null and the sort throws.
        /// </summary>
        public override void Init()
        {
            switch (CrossSettings.BattleSettings.Player.Race)
            {
                case UserData.RaceType.Human:
                    _script = HumanData;
                    break;
                case UserData.RaceType.Nature:
                    _script = NatureData;
                    break;
                case UserData.RaceType.Naga:
                    _script = NagaData;
                    break;
            }

            base.Init();
            _index = 0;

            Array.Sort(_script.spawnData);

            Play();
        }
    }
}
