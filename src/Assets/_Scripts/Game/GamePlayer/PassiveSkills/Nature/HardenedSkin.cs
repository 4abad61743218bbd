/*
 * Passive flat damage reduction with no chance or type condition. ScaleStats derives DamageReduce
 * from the base damageReduce through NetServices.CalculateCoeffDamage, and Invoke reports it as
 * modify and activates on every hit.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    [AddComponentMenu("PlayerObject/Nature/HardenedSkin")]
    class HardenedSkin : Skill, IPassiveSkill
    {
        public float damageReduce = 25;

        public float DamageReduce { get; set; }

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,float force, out float modify)
        {
            // Applies the value scaled by the unit's upgrade on every hit, regardless of chance or attack type.
            modify = DamageReduce;
            Activate();
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.HardenedSkin; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            // Until this runs, the property is 0, so hits report no reduction.
            DamageReduce = NetServices.CalculateCoeffDamage(damageReduce, coef);
        }
    }
}
