/*
 * Passive frenzy. When a chance roll succeeds, it caches the incoming force and activates.
 * StartEffectUser then raises the user's attack speed and damage, and EndEffectUser resets them.
 * The _inUse flag is set when the effect starts and cleared when it ends, which blocks a retrigger
 * while the boost is active.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    [AddComponentMenu("PlayerObject/Nature/FeralRage")]
    class FeralRage : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float percent = 15f;
        [Range(0, 100)] public float aditiveAttackSpeedPercent = 20;
        [Range(0, 100)] public float aditiveAttackForcePercent = 20;

        //кешированное значение
        private float _force;

        private bool _inUse;

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,float force, out float modify)
        {
            modify = 0;

            // percent is a 0–1 chance after Init; a roll above it, or an active boost, returns
            // false.
            if (UnityEngine.Random.value > percent || _inUse)
                return false;

            if (!_inUse)
                _force = force;

            Activate();
            return true;
        }

        public override void StartEffectUser(ObjectData user, ObjectData target)
        {
            _inUse = true;
            // With the defaults (0.2 after Init), speed rises by a fifth of the base attakSpeed,
            // and both damage bounds rise by a fifth of the cached force: force 50 adds 10.
            user.Stats.AttakSpeed += user.Stats.attakSpeed*aditiveAttackSpeedPercent;
            user.Stats.MinDamage += aditiveAttackForcePercent*_force;
            user.Stats.MaxDamage += aditiveAttackForcePercent*_force;
        }

        public override void EndEffectUser(ObjectData user, ObjectData target)
        {
            _inUse = false;
            // The end does not subtract the bonus. Speed is set to 1.6 times the base attakSpeed,
            // and both damage bounds return to their base values.
            user.Stats.AttakSpeed = user.Stats.attakSpeed*1.6f;
            user.Stats.MinDamage = user.Stats.minDamage;
            user.Stats.MaxDamage = user.Stats.maxDamage;
        }
        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.FeralRage; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            percent /= 100;
            aditiveAttackSpeedPercent /= 100;
            aditiveAttackForcePercent /= 100;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
