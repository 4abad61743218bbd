/*
 * Passive dodge with a plain chance: when the roll succeeds, Invoke reports the full force as
 * modify and returns true. Unlike Evade, it makes no exception for buildings or spell hits.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem; namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;

    [AddComponentMenu("PlayerObject/Nature/Incorporeal")]
    class Incorporeal : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float evadePercent = 25;

        public Incorporeal()
        {
        }

        /// <summary>
        /// Maps the 0–100 slider to a 0–1 chance: the default 25 gives 0.25, so a roll of 0.25 or
        /// lower triggers the dodge.
        /// </summary>
        public float EvadePercent
        {
            get { return evadePercent/100; }
            set { evadePercent = value*100; }
        }

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = force;

            if (UnityEngine.Random.value > EvadePercent)
                return false;

            Activate();
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Incorporeal; }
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
