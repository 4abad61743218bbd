/*
 * A passive skill that, on each hit, crits with chance critPercent and reports the extra damage
 * through modify as (attackScale − 1) × force. Example: an attackScale of 2 and a force of 40 give
 * a modify of 40.
 */
using System;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.Sync;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/CriticalStrike")]
    class CriticalStrike : Skill, IPassiveSkill, ISkill, IAudible, IDynamicStats
    {
        [Range(0, 100)]
        public float critPercent;
        public float attackScale;
        private PlayerDataHandler _dataHandler;

        /// <summary>
        /// The getter returns a fraction, but the setter stores the raw value. Assigning 25 reads
        /// back as 0.25, while assigning 0.25 reads back as 0.0025.
        /// </summary>
        public float CritPercent { get { return critPercent / 100f; } set { critPercent = value; } }

        public bool IsRezist { get { return false; } }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;
            // A roll above the fraction means no crit, and modify stays 0.
            if (Random.value > CritPercent) return false;
            Activate();
            modify = (attackScale - 1) * force;
            return true;
        }

        public override ObjectEffect Effect { get { return ObjectEffect.CriticalStrike; } }
        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {

        }
    }
}
