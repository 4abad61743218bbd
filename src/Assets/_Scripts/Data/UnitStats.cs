/*
 * Combat values of a unit type: which targets it can hit, whether it flies or is a building or
 * hero, its range, speed, attack speed, health, defence (0 to 10 in the inspector) and damage
 * range.
 */
using System;
using UnityEngine;


namespace Assets._Scripts.Data
{
    [Serializable]
	public class UnitStats

    {
		public bool isAirAttacker;
		public bool isGroundAttacker;
		public bool isFly;
		public bool isBuilding;
		public bool isHero;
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


    }
}
