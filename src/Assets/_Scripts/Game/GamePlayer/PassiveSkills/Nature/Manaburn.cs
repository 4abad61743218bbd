/*
 * Passive skill that, on a random roll, activates and reports its scaled Damage as the attack
 * modifier.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;

    using Assets._Scripts.Game.GamePlayer.FightSystem;

    [AddComponentMenu("PlayerObject/Nature/Manaburn")]
    class Manaburn : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 15f;

        public float Damage { get; set; }

        public float Percent
        {
            // The inspector value is 0..100. The property exposes a 0..1 fraction, and the setter
            // converts back.
            get { return percent / 100f; }
            set { percent = value * 100f; }
        }

        public float damage = 150f; 

        public bool IsRezist { get { return false; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;

            // Random.value lies in 0..1, so with percent 15 the skill fires when the roll is at
            // most 0.15, on about 15% of hits.
            if (Random.value > Percent) return false;

            Activate();
            modify = Damage;

            return true;
        }

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.Manaburn; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats (float coef)
        {
            Damage = NetServices.CalculateCoeffDamage (damage, coef);
        }
    }
}
