/*
 * Asset that describes a bot timeline as an array of timed steps. Each step has a trigger time and
 * a spawn list that yields either every listed ObjectStats or the single one chosen by Some().
 * Steps are ordered by time through CompareTo, which Array.Sort uses through IComparable.
 */
using System;
using Assets._Scripts.All;
using Assets._Scripts.Game.GamePlayer;
using UnityEngine;

namespace Assets._Scripts.Game.OfflineMod
{
    [CreateAssetMenu(fileName = "Bot TimeSpawnData", menuName = "Bot/TimeSpawnData", order = 1)]
    public class TimeSpawnData : ScriptableObject
    {
        public TimeAction[] spawnData;

        [Serializable]
        public class TimeAction : IComparable<TimeAction>
        {
            public float time;
            public float timeOffset;
            public SpawningList SpawningList;

            /// <summary>
            /// Array.Sort on the steps goes through CompareTo; this method orders by time in the
            /// same way.
            /// </summary>
            public int Compare(TimeAction x, TimeAction y)
            {
                if (x.time < y.time) return -1;
                if (x.time > y.time) return 1;
                return 0;
            }

            public int CompareTo(TimeAction other)
            {
                if (ReferenceEquals(this, other)) return 0;
                // A null step sorts before any real step; equal times compare as 0.
                if (ReferenceEquals(null, other)) return 1;
                return time.CompareTo(other.time);
            }
        }

        [Serializable]
        public class SpawningList
        {
            public bool isAllToSpawn;
            public ObjectStats[] objectsToSpawn;

            public ObjectStats[] ObjectsToSpawn
            {
                get
                {
                    if (isAllToSpawn)
                        return objectsToSpawn;

                    // A single entry is chosen anew on every read of this property.
                    return new[] {objectsToSpawn.Some()};
                }
            }
        }
    }
}
