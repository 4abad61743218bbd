// The tutorial battle (build index 5, "Tutorial"): battle scene 1 with StudyBot in GameBot's place, played on its
// own, so GameController fills the default settings (the player Naga, the opponent Nature, every unit on both sides).
// StudyBot's TimeSpawnData assets, one for each race of the player: the opponent's buildings it raises on its schedule.
using System.Linq;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.OfflineMod;
using UnityEngine;
using UnityStandIn;
using static Example.Scenery;

namespace Example
{
    internal static class TutorialBot
    {
        static TimeSpawnData _human, _nature, _naga;

        internal static void Register()
        {
            using (Engine.AssetScope())
            {
                _human = Schedule("Human Tutorial", UserData.RaceType.Naga);
                _nature = Schedule("Nature Tutorial", UserData.RaceType.Human);
                _naga = Schedule("Naga Tutorial", UserData.RaceType.Nature);
            }
        }

        internal static void Add(GameObject go) =>
            Scenery.Add<StudyBot>(go, ("HumanData", _human), ("NatureData", _nature), ("NagaData", _naga));

        // A warrior building first, then a ranged one, both together, one of the two heavier ones, then the mages.
        static TimeSpawnData Schedule(string name, UserData.RaceType opponent)
        {
            var buildings = BattleAssets.Buildings[opponent];
            TimeSpawnData.TimeAction Step(float time, bool all, params int[] kinds) => new TimeSpawnData.TimeAction
            {
                time = time,
                SpawningList = new TimeSpawnData.SpawningList
                {
                    isAllToSpawn = all, objectsToSpawn = kinds.Select(k => Resources.Load<ObjectStats>(buildings[k])).ToArray(),
                },
            };
            var data = ScriptableObject.CreateInstance<TimeSpawnData>();
            data.name = name;
            data.spawnData = new[] { Step(10, true, 0), Step(30, true, 2), Step(60, true, 0, 2), Step(90, false, 1, 3), Step(120, true, 4) };
            return data;
        }
    }
}
