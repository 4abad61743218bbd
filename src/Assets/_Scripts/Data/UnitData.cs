/*
 * Definition of a unit type: its stats, sprite, text keys, gold and battle-point costs, and a
 * linked key.
 */
using System;
using UnityEngine;


namespace Assets._Scripts.Data
{

    [Serializable]
    public class UnitData
    {
        public string key;        
        public UnitStats unitStats;
        public Sprite view;
        public string descriptionKey;
        public string nameKey;

        [Header("Battle cost")]
        public int gold;
        [Header("Battle cost")]
        public int battlePoint;
        public string linkedKey;

        /// <summary>
        /// Integer division happens before conversion, so 27 gold gives 1, not about 1.93.
        /// </summary>
        public float SpawnDalay => gold / 14;
     }
   
}
