/*
 * Applies successive UnitUpgrade levels to a unit's ObjectStats by adding each level's deltas to
 * the runtime values. _upgradeLevel starts at -1, so Next returns Levels[0] before any upgrade and
 * null once no later level exists. Init fetches ObjectStats, which Upgrade needs. If an
 * UpgradeButton is set, Init also wires it up so that a click asks NetServices for a team-wide
 * upgrade.
 */
using UnityEngine;
using Assets._Scripts.Data;
using Assets._Scripts.All.Abstract.Interfaces;
using Assets._Scripts.Game.GamePlayer.FightSystem;

namespace Assets._Scripts.Game.GamePlayer {
    public class ObjectUpgrader : MonoBehaviour, IInitializable{
        public UpgradeButton UpgradeButton;

        public UnitUpgrade[] Levels;

        public UnitUpgrade Next {
            get {
                if(_upgradeLevel + 1 >= Levels.Length) {
                    return null;
                }
                return Levels[_upgradeLevel + 1];
            }
        }

        private ObjectStats _objectStats;

        private int _upgradeLevel = -1;

        /// <summary>
        /// The level is incremented even past the end. Once Levels is used up, later calls change
        /// nothing.
        /// </summary>
        public void Upgrade() {
            _upgradeLevel++;
            if(_upgradeLevel >= Levels.Length) {
                return;
            }
            var upgrade = Levels[_upgradeLevel].UnitStats;

            // The range getters return world units, so the value is multiplied back to range units
            // before the delta is added, because the setter divides again. Example: 3.24 × 37 =
            // 120, plus 37 gives 157, which is stored as about 4.24.
            _objectStats.MinRange = _objectStats.MinRange * ObjectStats.RangeKof + upgrade.minRange;
            _objectStats.MaxRange = _objectStats.MaxRange * ObjectStats.RangeKof + upgrade.maxRange;
            _objectStats.Speed += upgrade.speed;
            // This adds to the stored attack speed, which ResetComponent has already scaled by
            // 1.6.
            _objectStats.AttakSpeed += upgrade.attakSpeed;
            _objectStats.Hp += upgrade.hp;
            _objectStats.Defence += upgrade.defence;
            _objectStats.MinDamage += upgrade.minDamage;
            _objectStats.MaxDamage += upgrade.maxDamage;
        }

        public void Init() {
            _objectStats = GetComponent<ObjectStats>();
            if (UpgradeButton)
            {
                UpgradeButton.Target = GetComponent<Target>();
                // The button is initialized when the game starts, not during Init.
                NetServices.Instance.OnStartGame += () => UpgradeButton.Init();
                UpgradeButton.OnClick += () => {
                    // Clicks do nothing once every level has been applied locally.
                    if(_upgradeLevel >= Levels.Length) {
                        return;
                    }
                    // The whole unit type of the player's team is upgraded, by its index in
                    // NetServices.Prefabs.
                    NetServices.Instance.UpgradeUnit(System.Array.FindIndex(NetServices.Instance.Prefabs, p => p.name == NetServices.NameToKey(name)));
                };
            }
            
        }
    }
}
