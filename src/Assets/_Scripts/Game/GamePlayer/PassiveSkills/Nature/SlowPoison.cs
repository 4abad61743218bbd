namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    using UnityEngine;
    using FightSystem;

    [AddComponentMenu("PlayerObject/Nature/SlowPoison")]
    class SlowPoison : Skill, IPassiveSkill
    {
        [Range(0, 100)]
        public float percent = 0;

        public float DPS { get; set; }

        public float DamagePerSec = 0;

        private float Percent { get { return percent / 100; } }

        public bool IsRezist { get { return false; } }

        /// <summary>
        /// Always activates, but reports success only for targets that are neither buildings nor
        /// heroes.
        /// </summary>
        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0f;

            Activate();

            return !defendData.Stats.IsBuilding && !defendData.Stats.IsHero;
        }

		/// <summary>
		/// The slow takes a fraction of the base speed (speed) from the current Speed, clamped to
		/// 0..base (attack speed to 0..1.6 × base, as ObjectStats stores it), and then deals the
		/// first tick of damage.
		/// </summary>
		public override void StartEffectTarget (ObjectData user, ObjectData target)
		{
			target.Stats.Speed = Mathf.Clamp(target.Stats.Speed - (target.Stats.speed * Percent), 0, target.Stats.speed);
			target.Stats.AttakSpeed = Mathf.Clamp(target.Stats.AttakSpeed - (target.Stats.attakSpeed * Percent), 0, target.Stats.attakSpeed * 1.6f);
			target.Target.Hp -= MergeAttack.GetDamage(DPS, AttackType, Parametrs, target.Target.DefendData, AttackData);
		}

		public override void TimeEffectTarget (ObjectData user, ObjectData target)
		{
			target.Target.Hp -= MergeAttack.GetDamage(DPS, AttackType, Parametrs, target.Target.DefendData, AttackData);
		}

		/// <summary>
		/// Adds back the same fraction of base speed, clamped so the value never exceeds base (1.6 ×
		/// base for attack speed).
		/// </summary>
		public override void EndEffectTarget (ObjectData user, ObjectData target)
		{
			target.Stats.Speed = Mathf.Clamp(target.Stats.Speed + (target.Stats.speed * Percent), 0, target.Stats.speed);
			target.Stats.AttakSpeed = Mathf.Clamp(target.Stats.AttakSpeed + (target.Stats.attakSpeed * Percent), 0, target.Stats.attakSpeed * 1.6f);
		}

        public override ObjectEffect Effect
        { 
            get{ return ObjectEffect.SlowPoison; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

		public override void ScaleStats (float coef)
		{
			// DPS is derived from the inspector DamagePerSec, so it stays 0 until ScaleStats runs.
			DPS = NetServices.CalculateCoeffDamage (DamagePerSec, coef);
		}
    }
}
