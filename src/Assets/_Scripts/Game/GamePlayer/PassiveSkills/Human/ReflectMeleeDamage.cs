/*
 * Passive thorns for melee: each hit whose parameters include Melee triggers the skill and deals a
 * share of the force back to the Target held by attackData, as Spells-parameter damage through
 * MergeAttack.GetDamage. It never reduces the incoming hit; modify stays 0.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Human
{
    [AddComponentMenu("PlayerObject/Skills/ReflectMeleeDamage")]
    class ReflectMeleeDamage : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float percent = 15f;

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,
            float force, out float modify)
        {
            modify = 0;

            // Hits without a Melee parameter leave the skill idle and return false.
            if (!Array.Exists(attackParametrs, (parametr) => parametr == AttackParametr.Melee))
                return false;

            Activate();

            var reflectParametrs = new[]
            {
                AttackParametr.Spells
            };

            // After Init, percent 15 becomes 0.15, so force 100 passes 15 to GetDamage.
            attackData.Target.Hp -= MergeAttack.GetDamage(force*percent, attackData.AttackType, reflectParametrs, attackData.Target.DefendData, attackData);
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.ReflectMeleeDamage; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            // Divides the inspector value in place, so each further Init call would divide it by
            // 100 again.
            percent /= 100;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
