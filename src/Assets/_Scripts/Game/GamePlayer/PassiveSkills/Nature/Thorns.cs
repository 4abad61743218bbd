/*
 * Passive that, on melee hits only, returns a fraction of the incoming force as the modifier.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/Thorns")]
    class Thorns : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 10f;

        public bool IsRezist { get { return true; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            // This is computed before the melee test, so modify is set even when Invoke returns
            // false. Force 200 with percent 10 gives 20.
            modify = (force * percent);

            if (!System.Array.Exists(attackParametrs, p => p == AttackParametr.Melee))return false;

            Activate();

            return true;
        }

		public override void Init ()
		{
			base.Init ();
			// Converts 0..100 to a fraction once; Invoke relies on this.
			percent /= 100f;
		}

		public override void ScaleStats (float coef)
		{

		}

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.Thorns; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
