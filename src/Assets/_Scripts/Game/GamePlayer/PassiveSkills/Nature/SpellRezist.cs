/*
 * Passive resist that, for spell attacks only, returns a configured fraction of the incoming force
 * as the modifier.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/SpellRezist")]
    class SpellRezist : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 0;

        private float Percent { get { return percent / 100; } }

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.SpellRezist; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

		public override void ScaleStats (float coef)
		{

		}

        public bool IsRezist { get { return true; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;
            // An attack counts as a spell if its type is Spells or any of its parameters is
            // Spells. Otherwise modify stays 0.
            if (attackType != AttackType.Spells && !System.Array.Exists(attackParametrs, p => p == AttackParametr.Spells)) return false;
            // For example, force 100 with percent 30 gives 30.
            modify = force * Percent;
            Activate();
            return true;
        }
    }
}
