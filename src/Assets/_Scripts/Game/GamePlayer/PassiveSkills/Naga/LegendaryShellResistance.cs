/*
 * Passive that cuts spell damage by a fixed fraction: only hits whose attackType is Spells trigger
 * it, and Init turns the 0–100 slider into a fraction.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Naga
{
    [AddComponentMenu("PlayerObject/Naga/LegendaryShellResistance")]
    class LegendaryShellResistance : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float damageReducePercent = 70;
        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData, float force, out float modify)
        {

            // Computed before the type check, so non-spell hits also get a modify value but return
            // false. With the default 70 (0.7 after Init), force 100 gives 70.
            modify = force*damageReducePercent;

            if (attackType != AttackType.Spells)
                return false;

            Activate();
            return true;
        }

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.LegendaryShellResistance; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            damageReducePercent/=100;
        }

        public override void ScaleStats(float coef)
        {
            
        }

        #endregion
    }
}
