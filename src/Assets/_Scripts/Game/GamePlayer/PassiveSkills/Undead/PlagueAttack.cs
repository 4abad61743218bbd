/*
 * Passive that applies a slowing damage-over-time effect to units that are neither buildings nor
 * heroes. Invoke only gates and activates. The start hook slows the target and deals the first
 * tick, the time hook deals each later tick, and the end hook gives the speed back.
 */
namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Undead
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Undead/PlagueAttack")]
    class PlagueAttack : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 0;

        public float DamagePerSec = 0;

        public float DPS { get; set; }

        private float Percent { get { return percent / 100; } }

        public bool IsRezist { get { return false; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;

            if (defendData.Stats.IsBuilding || defendData.Stats.IsHero) return false;

            Activate();

            return true;
        }

		public override void StartEffectTarget (ObjectData user, ObjectData target)
		{
			// Subtracts a fraction of base speed from the current Speed, clamped to 0..base. Base
			// 5 with percent 20 takes 1, so 5 becomes 4.
			target.Stats.Speed = Mathf.Clamp(target.Stats.Speed - (target.Stats.speed * Percent), 0, target.Stats.speed);
			target.Target.Hp -= MergeAttack.GetDamage(DPS, AttackType, Parametrs, target.Target.DefendData, AttackData);
		}
		
		public override void TimeEffectTarget (ObjectData user, ObjectData target)
		{
			target.Target.Hp -= MergeAttack.GetDamage(DPS, AttackType, Parametrs, target.Target.DefendData, AttackData);
		}
		
		public override void EndEffectTarget (ObjectData user, ObjectData target)
		{
			// Gives back the same fraction, never above base: in the example above, 4 becomes 5.
			target.Stats.Speed = Mathf.Clamp(target.Stats.Speed + target.Stats.speed * Percent, 0, target.Stats.speed);
		}

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.PlagueAttack; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

		public override void ScaleStats (float coef)
		{
			DPS = NetServices.CalculateCoeffDamage (DamagePerSec, coef);
		}
    }
}
