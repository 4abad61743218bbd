/*
 * Passive dodge: on each incoming hit it rolls a chance, and it activates only if the roll
 * succeeds, the target is not a building and the hit carries no Spells parameter.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem; using System;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/Evade")]
    class Evade : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float evadePercent;

        public Evade()
        {
        }

        /// <summary>
        /// Exposes the 0–100 inspector slider as a 0–1 chance; the setter converts back, so 0.25
        /// stores 25.
        /// </summary>
        public float EvadePercent
        {
            get { return evadePercent/100; }
            set { evadePercent = value*100; }
        }

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,
            float force, out float modify)
        {
            // modify is the whole force on every path, so only the return value tells whether the
            // dodge happened.
            modify = force;

            if (UnityEngine.Random.value > EvadePercent || attackData.Target.IsBuilding || Array.Exists(attackParametrs, (p) => p == AttackParametr.Spells))
                return false;

            Activate();
            return true;
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Evade; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
