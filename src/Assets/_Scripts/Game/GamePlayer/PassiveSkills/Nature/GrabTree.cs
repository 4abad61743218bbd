/*
 * Passive bonus against flyers: each hit reports AditiveDamage, scaled in ScaleStats, as modify,
 * and against a flying defender the attack switches to Siege.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    
    [AddComponentMenu("PlayerObject/Nature/GrabTree")]
    class GrabTree : Skill, IPassiveSkill
    {
        public float aditiveDamage = 20;

        private AttackType? _attackType;
        
        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return false; }
        }


        public float AditiveDamage { get; set; }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,
            float force, out float modify)
        {
            modify = AditiveDamage;

            // The first attack type seen is cached and written back on every call, so a Siege
            // switch made for an earlier flying target is undone before the next check.
            _attackType = _attackType ?? attackData.AttackType;
            attackData.AttackType = _attackType.Value;

            // A non-flying defender returns false with the original type restored.
            if (!defendData.Target.IsFly)
                return false;

            Activate();
            attackData.AttackType = AttackType.Siege;
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.GrabTree; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            AditiveDamage = NetServices.CalculateCoeffDamage(aditiveDamage, coef);
        }
    }
}
