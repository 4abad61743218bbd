/*
 * Passive chain attack: on each hit, Invoke gathers enemies around the frozen target's hex into a
 * reused buffer and starts a coroutine that strikes them one by one, 0.2 seconds apart. The
 * skill's own AttackData carries the damage. Invoke zeroes its Attack, and each bounce sets it to
 * the current damage before MergeAttack.SetSkillDamage and then lowers it. Init converts Radius to
 * range units and the percent to a fraction.
 */
using System.Collections;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Naga
{
    [AddComponentMenu("PlayerObject/Naga/BouncingAttack")]
    class BouncingAttack : Skill, IPassiveSkill
    {
        public float AttackReducePercent = 30f;
        public float Radius;
        /// <summary>
        /// Passed as the buffer to GetEnamyesInArea; the coroutine reads at most its first three
        /// slots.
        /// </summary>
        private readonly Target[] _targets = new Target[4];

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return false; }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,float force, out float modify)
        {
            modify = 0;

            AttackData.Attack = 0;
            var count = attackData.TargetSystem.GetEnamyesInArea(attackData.TargetSystem.FrozenTarget.Hex.Index, Radius, _targets);
            StartCoroutine(UseSkill(count, force,defendData.Target));
            
            Activate();

            return true;
        }

        private IEnumerator UseSkill(int count, float aditiveDamage, Target target)
        {
            // At most three bounces: only indices 0–2 are checked, and a skipped entry still uses
            // up one of those slots.
            for (var i = 0; i < count && i < 3; i++)
            {
                var dest = _targets[i];

                if (target == dest)
                    continue;

                if (!_targets[i].IsBuilding)
                {
                    // A non-building is skipped when it is dead or out of the attacker's reach: a
                    // flyer needs an air attacker, and a ground unit needs a ground attacker. A
                    // building is skipped only when it is dead.
                    if (dest.Hp <= 0 ||
                        (!AttackData.Stats.IsAirAttacker || !_targets[i].DefendData.Stats.IsFly) &&
                        (!AttackData.Stats.IsGroundAttacker || _targets[i].DefendData.Stats.IsFly))
                        continue;
                }
                else if (dest.Hp <= 0)
                    continue;

                AttackData.Attack = aditiveDamage;
                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
                // After Init, AttackReducePercent is 0.3, so a starting 100 gives 100, 70, 49
                // across the bounces.
                aditiveDamage -= aditiveDamage*AttackReducePercent;
                yield return new WaitForSeconds(0.2f);
            }
        }

        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.BouncingAttack; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            Radius /= ObjectStats.RangeKof;
            AttackReducePercent /= 100;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
