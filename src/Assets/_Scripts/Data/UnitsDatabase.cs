/*
 * Asset listing every UnitData, indexed by key when the asset's Awake runs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;





namespace Assets._Scripts.Data
{
    public class UnitsDatabase : ScriptableObject {
        public List<UnitData> UnitsData;

        public Dictionary<string, UnitData> UnitsDataDictionary
        {
            get;
            private set;
        }

        public void Awake()
        {
            // ToDictionary throws on a duplicate or null key.
            UnitsDataDictionary = UnitsData.ToDictionary(data => data.key);
        }

    }
}
