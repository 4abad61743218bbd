/*
 * Passive splash skill. On a random roll it applies skill damage to the struck defender, then
 * damages every other enemy within radius of that defender's hex.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/Pulverize")]
    class Pulverize : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 15;

        public float damage = 200;

        public float radius = 175f;

        public bool IsRezist { get { return false; } }

        public float Damage { get; set; }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;

            // Init has already divided percent by 100, so 15 becomes a 0.15 chance.
            if (Random.value > percent) return false;
            
            Activate();

            MergeAttack.SetSkillDamage(AttackData, defendData, this);

            var count = AttackData.TargetSystem.GetEnamyesInArea(defendData.Target.Hex.Index, radius, _targets);

            for(int i = 0; i < count; i++)
            {
                // The primary defender already took its hit through SetSkillDamage, so it is
                // skipped here.
                if (_targets[i] == defendData.Target) continue;
				_targets[i].Hp -= MergeAttack.GetDamage(Damage, AttackType, Parametrs, _targets[i].DefendData, AttackData);
            }

            return true;
        }

        readonly Target[] _targets = new Target[15];

        /// <summary>
        /// Init converts percent and radius in place, so it must run once. A second call would
        /// divide them again.
        /// </summary>
        public override void Init() 
		{
			base.Init ();
			AttackData.Attack = Damage;
			percent /= 100f;
			radius /= ObjectStats.RangeKof;
		}

		public override void ScaleStats (float coef)
		{
			Damage = NetServices.CalculateCoeffDamage (damage, coef);
			AttackData.Attack = Damage;
		}

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.Pulverize; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
