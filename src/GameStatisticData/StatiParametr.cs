/*
 * Holds a list of integers saved in PlayerPrefs under "SP_" plus the stat type's name, loaded once
 * at construction from semicolon-separated numbers.
 */
using System.Collections.Generic;
using UnityEngine;

namespace GameStatisticData
{
    public class StatiParametr
    {
        private string name;
        private List<int> value;

        public StatiParametr(GSDType statType)
        {
            value = new List<int>();
            name = string.Format("SP_{0}", statType);

            Load();
        }

        public void Change(params int[] valueStat)
        {
            if (valueStat.Length == 1)
            {
                // A single value overwrites the last entry, and any other count does nothing; an
                // empty list makes this throw.
                value[value.Count-1] = valueStat[0];
                return;
            }
        }

        private void Load()
        {
            if (PlayerPrefs.HasKey(name))
            {
                string strValue = PlayerPrefs.GetString(name);

                string[] data = strValue.Split(';');
                foreach (string stat in data)
                {
                    value.Add(System.Convert.ToInt32(stat));
                }
            }
        }
    }
}
