/*
 * Holds a unit's stats in two layers. Public fields are the base values, set in the inspector or
 * copied from a UnitStats. Private fields are the runtime values, exposed through properties whose
 * setters raise a change event. ResetComponent, which Init calls, pushes the base values through
 * those setters, so listeners such as attack and move actions receive the starting values. Range
 * setters divide by RangeKof, the Speed setter adds SpeedAdd, and attack speed is scaled by 1.6 on
 * reset. The flag and type properties return the serialized fields directly and have no events.
 * SetToUnitStats writes the base fields back, not the runtime ones.
 */
using System;
using UnityEngine;
using Assets._Scripts.Data;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.All.Abstract.Interfaces;

namespace Assets._Scripts.Game.GamePlayer {
    /// <summary>
    /// Компонент который содержит изменяемые параметры юнита
    /// </summary>
    [AddComponentMenu("PlayerObject/ObjectStats")]
    public class ObjectStats : MonoBehaviour, IPlayerComponent, IInitializable {

        /// <summary>
        /// Divisor from range units to world units. A range of 120 becomes 120 / 37 ≈ 3.24.
        /// MeleeRange is computed once, when the static fields are initialized, from the starting
        /// value 37.
        /// </summary>
        public static float RangeKof = 37;
        public static float SpeedAdd = 0;
        public static float MeleeRange = 120 / RangeKof;

        /// <summary>
        /// Base values. Ranges here are in range units, before division by RangeKof.
        /// </summary>
        public float minRange;  
        public float maxRange = 1;
        public float speed = 1;
        public float attakSpeed = 1;
        public float hp;
        public DefType defType;
        [Range(0, 10)]
        public float defence;
        public AttackType attackType;
        
        public float minDamage;
        public float maxDamage;

        public bool isAirAttacker;
        public bool isGroundAttacker;
        public bool isFly;
        public bool isBuilding;
        public bool isHero;

        public event Action<float> OnHpChaged;
        public event Action<float> OnMinRangeChanged;
        public event Action<float> OnMaxRangeChanged;
        public event Action<float> OnSpeedChanged;
        public event Action<float> OnAttakSpeedChanged;
        public event Action<float> OnDefenceChanged;
        public event Action<float> OnMinDamageChanged;
        public event Action<float> OnMaxDamageChanged;

        /// <summary>
        /// Filled on the first read of MinRangeSqr or MaxRangeSqr and then returned unchanged. The
        /// range setters do not touch them, so listeners that need current values square the event
        /// argument themselves.
        /// </summary>
        private float? _minRangeSqr;
        private float? _maxRangeSqr;

        private float _minRange;
        private float _maxRange;
        private float _speed;
        private float _attakSpeed;
        private float _hp;
        private float _defence;
        private float _minDamage;
        private float _maxDamage;

        /// <summary>
        /// Example: with MaxRange 3.24, MaxRangeSqr is about 10.5, and that result is kept from
        /// then on.
        /// </summary>
        public float MinRangeSqr { get { return _minRangeSqr ?? (_minRangeSqr = MinRange * MinRange).Value; } }
        public float MaxRangeSqr { get { return _maxRangeSqr ?? (_maxRangeSqr = MaxRange * MaxRange).Value; } }

        public float MinRange {
            get {
                return _minRange;
            }
            set {
                // The setter takes range units but the getter returns world units: setting 74
                // reads back as 2. Any read-modify-write must multiply by RangeKof first.
                _minRange = value / RangeKof;
                OnEvent(OnMinRangeChanged, _minRange);
            }
        }

        public float MaxRange {
            get {
                return _maxRange;
            }
            set {
                _maxRange = value / RangeKof;
                OnEvent(OnMaxRangeChanged, _maxRange);
            }
        }

        public float Speed {
            get {
                return _speed;
            }
            set {
                // SpeedAdd is added on every set. With the default 0, the value is stored as
                // given.
                _speed = value + SpeedAdd;
                OnEvent(OnSpeedChanged, _speed);
            }
        }

        public float AttakSpeed {
            get {
                return _attakSpeed;
            }
            set {
                _attakSpeed = value;
                OnEvent(OnAttakSpeedChanged, _attakSpeed);
            }
        }

        public float Hp {
            get {
                return _hp;
            }
            set {
                _hp = value;
                OnEvent(OnHpChaged, _hp);
            }
        }

        public DefType DefType {
            get {
                return defType;
            }
        }

        public float Defence {
            get {
                return _defence;
            }
            set {
                _defence = value;
                OnEvent(OnDefenceChanged, _defence);
            }
        }

        public AttackType AttackType {
            get {
                return attackType;
            }
        }

        public float MinDamage {
            get {
                return _minDamage;
            }
            set {
                _minDamage = value;
                OnEvent(OnMinDamageChanged, _minDamage);
            }
        }

        public float MaxDamage {
            get {
                return _maxDamage;
            }
            set {
                _maxDamage = value;
                OnEvent(OnMaxDamageChanged, value);
            }
        }

        public bool IsAirAttacker {
            get {
                return isAirAttacker;
            }
        }

        public bool IsGroundAttacker {
            get {
                return isGroundAttacker;
            }
        }

        public bool IsFly {
            get {
                return isFly;
            }
        }

        public bool IsBuilding {
            get {
                return isBuilding;
            }
        }

        public bool IsHero {
            get {
                return isHero;
            }
        }


        /// <summary>
        /// The null check lets the setters run when nothing is subscribed.
        /// </summary>
        private void OnEvent(Action<float> action, float value) {
            if(action != null) {
                action(value);
            }
        }

        public void Stop() { }

        /// <summary>
        /// Every value goes through its setter so that listeners get change events. Attack speed is
        /// stored at 1.6 times the base: a base of 60 becomes 96, which AttackAction turns into a
        /// cycle of 60 / 96 = 0.625 s.
        /// </summary>
        public void ResetComponent() {
            MinRange = minRange;
            MaxRange = maxRange;
            Speed = speed;
            AttakSpeed = attakSpeed * 1.6f;
            Hp = hp;
            Defence = defence;
            MinDamage = minDamage;
            MaxDamage = maxDamage;
        }

        public void SysReinit(bool isController) { }

        public void Init() {
            ResetComponent();
        }

        /// <summary>
        /// Only the base fields change. Runtime values follow only after the next ResetComponent.
        /// </summary>
        public void SetFromUnitStats(UnitStats stats) {
            minRange = stats.minRange;
            maxRange = stats.maxRange;
            speed = stats.speed;
            attakSpeed = stats.attakSpeed;
            hp = stats.hp;
            defType = stats.defType;
            defence = stats.defence;
            attackType = stats.attackType;
            minDamage = stats.minDamage;
            maxDamage = stats.maxDamage;
            isAirAttacker = stats.isAirAttacker;
            isGroundAttacker = stats.isGroundAttacker;
            isFly = stats.isFly;
            isBuilding = stats.isBuilding;
            isHero = stats.isHero;
        }

        /// <summary>
        /// Copies the base fields, so upgrades applied to runtime values are not included.
        /// </summary>
        public void SetToUnitStats(UnitStats stats) {
            stats.minRange = minRange;
            stats.maxRange = maxRange;
            stats.speed = speed;
            stats.attakSpeed = attakSpeed;
            stats.hp = hp;
            stats.defType = defType;
            stats.defence = defence;
            stats.attackType = attackType;
            stats.minDamage = minDamage;
            stats.maxDamage = maxDamage;
            stats.isAirAttacker = isAirAttacker;
            stats.isGroundAttacker = isGroundAttacker;
            stats.isFly = isFly;
            stats.isBuilding = isBuilding;
            stats.isHero = isHero;
        }
    }
}
