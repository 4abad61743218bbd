/*
 * Passive that returns part of any melee hit to the Target held by attackData, as Spells-parameter
 * damage through MergeAttack.GetDamage. It leaves the incoming hit unchanged, since modify is
 * always 0.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Naga
{
    [AddComponentMenu("PlayerObject/Naga/Thornshell")]
    class Thornshell : Skill, IPassiveSkill
    {
        /// <summary>
        /// Defaults to 0, so the reflected damage is zero until a value is set in the inspector.
        /// </summary>
        [Range(0, 100)] public float returnPercent;

        [Range(0, 100)] public float rezistPercent = 80;
        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }
        
        public override void Init()
        {
            base.Init();
            // Both sliders become fractions here: returnPercent 20 becomes 0.2, so force 50 passes
            // 10 to GetDamage.
            returnPercent/=100;
            rezistPercent/=100;
        }

        public override void ScaleStats(float coef)
        {
            
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;

            if (Array.Exists(attackParametrs, (p) => p == AttackParametr.Melee))
            {
                var reflectParametrs = new[] {AttackParametr.Spells};
                attackData.Target.Hp -= MergeAttack.GetDamage(force*returnPercent, attackData.AttackType, reflectParametrs, attackData.Target.DefendData,attackData);
                Activate();
                return true;
            }

            return false;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Thornshell; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
