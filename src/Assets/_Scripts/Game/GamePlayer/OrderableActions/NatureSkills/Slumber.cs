/*
 * Implements a passive survival skill. When Invoke is called for a hit, the cooldown is over and
 * the defender's Hp is at or below 30% of its base hp, it records the time and activates the
 * passive effect. That effect's StartEffectUser heals the user by HillPerSec, up to its maximum
 * Hp. Invoke always reports a zero modifier.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Photon;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions.NatureSkills
{
    [AddComponentMenu("PlayerObject/Nature/Slumber")]
    class Slumber : Skill, IPassiveSkill
    {
        /// <summary>
        /// Лечение в секунду.
        /// </summary>
        public float hillPerSec = 30.0f;

        /// <summary>
        /// Время последнего использования.
        /// </summary>
        private float _lastUseTime = -100.0f;

        /// <summary>
        /// Trigger threshold computed once in Init; with a base hp of 500 it is 150, so a hit while
        /// Hp is 160 does nothing and one at 140 activates the skill.
        /// </summary>
        private float _criticalHp;

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.Slumber; }
        }

        public float HillPerSec
        {
            get;
            set;
        }

        #region Implementation of PassiveArtifactSkill

        public override void StartEffectUser(ObjectData user, ObjectData target)
        {
            // Dead users are not healed, so the effect cannot revive a unit.
            if (user.Target.Hp <= 0)
                return;

            user.Target.Hp = Mathf.Clamp(user.Target.Hp + HillPerSec, 0, user.Stats.Hp);
        }

        /// <summary>
        /// Осуществляет активацию способности.
        /// </summary>
        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            _criticalHp = AttackData.Stats.hp * 0.3f;
        }

        #endregion

        public override void ScaleStats(float coef)
        {
            HillPerSec = NetServices.CalculateCoeffDamage(hillPerSec, coef);
        }

        #region Reactive skills implementation

        public bool IsRezist
        {
            get { return true; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;
            var rollbackPassed = _lastUseTime + RollbackTime < Time.time;

            if (!rollbackPassed || _criticalHp < defendData.Target.Hp)
                return false;

            _lastUseTime = Time.time;

            Activate();

            return true;
        }

        #endregion
    }
}
