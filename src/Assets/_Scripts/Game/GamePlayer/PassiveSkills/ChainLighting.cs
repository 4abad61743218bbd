/*
 * A passive skill that, with chance percent per hit, finds enemies within Radius of the attacker's
 * frozen target. A coroutine then strikes them one after another, 0.1 seconds apart. The first
 * strike deals ChainLightingDamage, which ScaleStats derives from Damage, and each landed strike
 * shrinks the next by reduceDamagePercent. The triggering hit is not changed, because modify stays
 * 0. GetFreeObject and ReturnObject take effects from the shared EffectPool and return them.
 */
using System.Collections;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using Assets._Scripts.Game.GamePlayer.Effects;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/ChainLighting")]
    class ChainLighting : Skill, IPassiveSkill, ISkill, IAudible, IDynamicStats
    {
        [Range(0, 100)]
        public float percent;
        public float Radius;
        public int CountTarget;
        public float Damage;
        [Range(0, 100)]
        public float reduceDamagePercent;

        /// <summary>
        /// Sized to CountTarget in Init. Only entries below the returned count are read.
        /// </summary>
        Target[] _targets;

        private float Percent
        {
            get { return percent / 100f; }
        }
        private float ReduceDamagePercent { get { return reduceDamagePercent / 100f; } }

        public bool IsRezist { get { return false; } }
        public float ChainLightingDamage { get; set; }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;
            if (Random.value > Percent) return false;


            // Centred on the attacker's FrozenTarget hex, not on defendData's, so FrozenTarget
            // must be set when a proc happens.
            var targetCount = attackData.TargetSystem.GetEnamyesInArea(attackData.TargetSystem.FrozenTarget.Hex.Index, Radius, _targets);
            StartCoroutine(UseSkill(targetCount));
            Activate();
            return true;
        }

        IEnumerator UseSkill(int count)
        {
            // Example: 100 damage with a 20 percent reduction strikes for 100, then 80, then 64.
            float aditiveDamage = ChainLightingDamage;
            for (int i = 0; i < count; i++)
            {
                var target = _targets[i].DefendData.Target;
                if (_targets[i].IsBuilding)
                {
                    // A living building is always struck, whatever the air or ground capabilities.
                    if (target.Hp <= 0) continue;
                }
                else
                {
                    // A unit is struck only if it is alive and either flies while the skill's
                    // attacker can hit air, or stays grounded while it can hit ground.
                    if (target.Hp <= 0 || !(AttackData.Stats.IsAirAttacker && _targets[i].DefendData.Stats.IsFly) && !(AttackData.Stats.IsGroundAttacker && !_targets[i].DefendData.Stats.IsFly))
                        continue;
                }

                // Sets the skill's own AttackData.Attack (made in Skill.Init), not the normal attack's.
                AttackData.Attack = aditiveDamage;
                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);

                // The decay applies only after an actual strike. Skipped targets neither reduce
                // the damage nor add a delay.
                aditiveDamage -= aditiveDamage * ReduceDamagePercent;

                yield return new WaitForSeconds(0.1f);
            }
        }
        
        public override void Init()
        {
            base.Init();
            _targets = new Target[CountTarget];
            // Divided in place, so this must run only once.
            Radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
            ChainLightingDamage = NetServices.CalculateCoeffDamage(Damage, coef);
        }

        public Effect GetFreeObject(Transform target, Vector3 offset)
        {
            var effect = EffectPool.Instance.GetFreeObject(Effect);
            effect.Registrate(target, offset);
            effect.Play();
            return effect;
        }

        public void ReturnObject(Effect @object)
        {
            @object.Stop();
            EffectPool.Instance.ReturnObject(Effect, @object);
        }

        public override ObjectEffect Effect { get { return ObjectEffect.ChainLighting; } }
        public override void Activate()
        {
            PassiveAcrivate();
        }
    }
}
