/*
 * Passive that responds only to spell attacks, returning the full force as the modifier. It also
 * zeroes the end time of any negative effect added to its owner.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/SpellImmune")]
    class SpellImmune : Skill, IPassiveSkill
    {
        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.SpellImmune; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public bool IsRezist { get { return true; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            // modify is set before the spell test, so it equals force even when Invoke returns
            // false.
            modify = force;
            if (attackType != AttackType.Spells && !System.Array.Exists(attackParametrs, p => p == AttackParametr.Spells)) return false;
            Activate();
            return true;
        }

		public override void Init() 
		{
			base.Init ();
			AttackData.EffectController.AddTargetEffect += CancelEffect;
		}

		public override void ScaleStats (float coef)
		{

		}

		void CancelEffect(ObjectEffect effect)
		{
			if (EffectController.IsNegativeSkill (effect)) 
			{
				// Time holds an absolute end time, as ResistantSkin's handler shows, so 0 puts the
				// end in the past.
				EffectController.UpdateEffect (effect, actions => actions.Time = 0);
			}
		}
    }
}
