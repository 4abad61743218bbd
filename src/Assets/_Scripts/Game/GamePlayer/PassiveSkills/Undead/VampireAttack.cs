/*
 * Passive lifesteal. Init hooks the attack strike event so the attacker heals a fraction of each
 * hit's damage; Invoke itself only activates and adds no modifier.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Undead
{
    using UnityEngine;
    using Assets._Scripts.Game.GamePlayer.FightSystem;
    using Assets._Scripts.Game.GamePlayer.OrderableActions;

    [AddComponentMenu("PlayerObject/Undead/VampireAttack")]
    class VampireAttack : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 70f;

        public bool IsRezist { get { return false; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;

            Activate();

            return true;
        }

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.VampireAttack; }
        }

        public override void Init() 
		{
			base.Init ();
			percent /= 100f;
            // Needs an AttackAction on the same GameObject, since GetComponent returns null
            // otherwise.
            GetComponent<AttackAction>().AttackData.Strike +=  (damage, attacker) => 
            {
                if(attacker.Target.Hp <= 0)return;
                // Heals damage times the fraction, capped at max Hp: 100 damage at 70 heals 70. A
                // dead attacker is not healed.
                attacker.Target.Hp = Mathf.Clamp(attacker.Target.Hp + (damage * percent), 0, attacker.Stats.Hp);
            };
		}

		public override void ScaleStats (float coef)
		{

		}

        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
