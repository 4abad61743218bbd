/*
 * Applies an attack aura while a skill effect is on a target. StartEffectTarget raises the
 * target's MinDamage and MaxDamage by percent times its lowercase minDamage and maxDamage, and
 * EndEffectTarget subtracts the same amounts. Init turns the inspector percent into a fraction
 * first.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    public class PlayerAttack : Skill
    {
        [Range(0, 100)]
        public float percent = 30;

        /// <summary>
        /// With percent 30 turned into 0.3 by Init and minDamage 10, MinDamage rises by 3.
        /// EndEffectTarget takes back exactly this product, so percent and minDamage must not
        /// change between the two calls.
        /// </summary>
        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.MinDamage += target.Stats.minDamage * percent;
            target.Stats.MaxDamage += target.Stats.maxDamage * percent;
        }
        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.MinDamage -= target.Stats.minDamage * percent;
            target.Stats.MaxDamage -= target.Stats.maxDamage * percent;
        }
        public override ObjectEffect Effect { get { return ObjectEffect.AttackAura; } }
        public override void Activate()
        {
        }

        public override void Init()
        {
            base.Init();
            // Divides in place, so each further Init call shrinks the value again, for example 0.3
            // to 0.003.
            percent /= 100f;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
