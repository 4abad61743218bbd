// Each race's unit database, Resources/Units/<race>.json in the JsonUtility format of UnitsDatabase, made into the
// UnitsDatabase ScriptableObjects that the scenes hand to the game (CoreMenu's unitsHuman/Nature/Naga,
// GameController's UnitsDatabases). Each unit's view is a placeholder sprite named after its key.
using System;
using System.Collections.Generic;
using Assets._Scripts.Data;
using UnityEngine;
using UnityStandIn;

namespace Example
{
    internal static class UnitDatabases
    {
        internal static UnitsDatabase Human, Nature, Naga;

        internal static UnitsDatabase[] All => new[] { Human, Nature, Naga };

        // Needs the Resources files registered (ResourceFiles.Register).
        internal static void Load()
        {
            Human = Load("Human");
            Nature = Load("Nature");
            Naga = Load("Naga");
        }

        [Serializable]
        class Data
        {
            public List<UnitData> UnitsData;
        }

        static UnitsDatabase Load(string race)
        {
            var data = JsonUtility.FromJson<Data>(Resources.Load<TextAsset>("Units/" + race).text);
            UnitsDatabase database;
            // An asset: its Awake (which indexes the units by key) runs once its fields are set.
            using (Engine.AssetScope())
            {
                database = ScriptableObject.CreateInstance<UnitsDatabase>();
                database.name = race;
                database.UnitsData = data.UnitsData;
                foreach (var unit in database.UnitsData) unit.view = Placeholders.Sprite(unit.key);
            }
            return database;
        }
    }
}
