/*
 * Passive flat damage reduction with a chance. ScaleStats turns the base damageReduce into
 * DamageReduceForce through NetServices.CalculateCoeffDamage. Invoke then rolls the chance and
 * reports that amount, capped at the hit's force, as modify.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Naga
{
    [AddComponentMenu("PlayerObject/Naga/DamageReduce")]
    class DamageReduce : Skill, IPassiveSkill
    {
        public float percent = 50;
        public float damageReduce = 35;

        public float DamageReduceForce { get; set; }
        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData, float force, out float modify)
        {
            // Clamped to [0, force] and set before the roll: with force 20 and DamageReduceForce
            // 35, modify is 20 whether or not the skill triggers.
            modify = Mathf.Clamp(DamageReduceForce, 0, force);

            if (UnityEngine.Random.value > percent)
                return false;

            Activate();
            return true;
        }

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.DamageReduce; }
        }

        public override void Init()
        {
            base.Init();
            // Turns 50 into 0.5 for the roll against Random.value; calling Init again would divide
            // it again.
            percent /= 100;
        }

        public override void ScaleStats(float coef)
        {
            DamageReduceForce = NetServices.CalculateCoeffDamage(damageReduce, coef);
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        #endregion
    }
}
