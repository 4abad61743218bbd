/*
 * Holds both players' descriptors for a match and derives unit upgrade values from a unit's
 * talisman color and level. The constructor fills a list with 1 to 100 in random order, and
 * LocalGameRandom returns a random entry from it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Assets._Scripts.Data
{
    public class GameSettings
    {
		public static readonly float[] StartCoef = { 1, 2, 3, 4, 5, 6 };
		/// <summary>
		/// Bonus per color index, added in GetUnitUpgradeCoeff.
		/// </summary>
		public static readonly float[] ColorProc = { 0f, 15f, 35f, 60f, 90f, 125f };
		/// <summary>
		/// Five points per level plus the color bonus; for example, color index 2 at level 3 gives
		/// 15 + 35 = 50. A level-1 unit of a color with no bonus gets 0 instead of 5.
		/// </summary>
		public static float GetUnitUpgradeCoeff(UserData.ColorType _colorType, int _level_unit)
		{
			if (_level_unit == 1 && ColorProc[(int)_colorType] == 0f)
				_level_unit = 0;
			return (5 * _level_unit + ColorProc[(int)_colorType]);
		}
		public PlayerDescriptor Player { get; set; }
		public PlayerDescriptor Opponent { get; set; }
        public struct UnitUpgrade
        {
            public float Coef;
            public int unit_level;
            public UserData.ColorType colorTalisman;
            public UnitStats UnitStats;
        }

        List<int> listRandomCandidate = new List<int>();

        public GameSettings()
        {
            List<int> listOfRandomOfImmovable = new List<int>();
            for (int i = 1; i <= 100; i++)
                listOfRandomOfImmovable.Add(i);
            while (listOfRandomOfImmovable.Count > 0)
            {
                // Drawing from the remaining numbers and removing each drawn one makes a shuffle
                // in which each value appears once.
                int idCandidate = Random.Range(0, listOfRandomOfImmovable.Count);
                listRandomCandidate.Add(listOfRandomOfImmovable[idCandidate]);
                listOfRandomOfImmovable.Remove(listOfRandomOfImmovable[idCandidate]);
            }
        }

        /// <summary>
        /// commandId 0 selects Player, and any other value selects Opponent. A missing unit key, or
        /// any other exception in the try, is logged and yields a default UnitUpgrade.
        /// </summary>
        public UnitUpgrade GetUnitUpgrade(byte commandId, string unitKey)
        {
            var race = commandId == 0 ? Player : Opponent;
            try
            {
                Unit unit = race.Units[unitKey];

                var startCoeff = StartCoef[(byte)(unit.talismanType)];
                return new UnitUpgrade()
                {
                    Coef = GetUnitUpgradeCoeff(unit.talismanType, unit.level),
                    colorTalisman = unit.talismanType,
                    unit_level = unit.level,
                    UnitStats = unit.UnitData.unitStats
                };
            }
            catch (System.Exception ex)
            {
                Debug.LogWarning("no key in map" + unitKey);
                Debug.LogWarning("command" + commandId);
                Debug.LogWarning("race find" + race.Race);
                return new UnitUpgrade();
            }

        }
        
         public int LocalGameRandom()
        {
            // Index 0 to 99, so any of the 100 shuffled values can be returned.
            return listRandomCandidate[Random.Range(0, 100)];
        }

    }
}
