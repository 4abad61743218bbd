/*
 * Passive that cuts spell damage by a fixed fraction on each incoming hit, and for ranged hits
 * both cuts the damage and sends part of it back. Invoke reports the reduction through modify and
 * returns whether the skill applied. The fractions are set directly as 0–1 values, so there is no
 * Init scaling.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/Defend")]
    class Defend : Skill, IPassiveSkill
    {
        [Range(0, 1)] public float spellForceReduce = 0.5f;
        [Range(0, 1)] public float rangeForceReduce = 0.4f;
        [Range(0, 1)] public float reflect = 0.3f;

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,
            float force, out float modify)
        {
            modify = 0;

            // Spell hits take this branch and return before Activate, so a spell reduction does
            // not play the passive's activation.
            if (attackType == AttackType.Spells)
            {
                modify = force*spellForceReduce;
                return true;
            }
            
            // Hits that are neither spells nor ranged leave modify at 0 and return false.
            if (!Array.Exists(attackParametrs, (parametr) => parametr == AttackParametr.Ranged))
                return false;

            Activate();

            var reflectParametrs = new[]
            {
                AttackParametr.Spells
            };

            // With force 100, 30 goes through GetDamage as a Spells-parameter hit on
            // attackData.Target, and modify becomes 40.
            attackData.Target.Hp -= MergeAttack.GetDamage(force*reflect, attackData.AttackType, reflectParametrs, attackData.Target.DefendData,attackData);
            modify = force*rangeForceReduce;
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Defend; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
