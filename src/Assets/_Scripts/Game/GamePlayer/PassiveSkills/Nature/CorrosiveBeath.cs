/*
 * Passive that, on every hit, spreads a defence-lowering effect to enemies around the defender.
 * Invoke gathers the enemies, filters them and applies the skill to each through
 * MergeAttack.SetSkillDamage. StartEffectTarget then lowers each affected target's current
 * Defence. There is no chance roll: the skill always activates and returns true.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    [AddComponentMenu("PlayerObject/Nature/CorrosiveBeath")]
    class CorrosiveBeath : Skill, IPassiveSkill
    {
        public float Radius;

        public float reduceDefendPerHit = 2;

        private readonly Target[] _targets = new Target[10];
        
        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return false; }
        }
        
        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;

            var count = attackData.TargetSystem.GetEnamyesInArea(defendData.Target.Hex.Index, Radius, _targets);

            for (var i = 0; i < count; i++)
            {
                var target = _targets[i];

                // Buildings, heroes, the defender itself and the skill's own AttackData.Target
                // never receive the effect.
                if(target.DefendData.Stats.IsBuilding || target.DefendData.Stats.IsHero || target == defendData.Target)
                    continue;
                if (target == AttackData.Target)
                    continue;
                // Dead units are skipped, and so are units the attacker cannot hit: flyers need an
                // air attacker, and ground units need a ground attacker.
                if (target.Hp <= 0 || (!attackData.Stats.IsAirAttacker || !target.DefendData.Stats.IsFly) &&
                    (!attackData.Stats.IsGroundAttacker || target.DefendData.Stats.IsFly))
                    continue;

                MergeAttack.SetSkillDamage(AttackData, target.DefendData, this);
            }

            Activate();
            return true;
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            // Each hit lowers Defence by reduceDefendPerHit, kept between the base defence minus 6
            // and the base defence. From a base of 10, it goes 8, 6, 4, then stays at 4.
            target.Stats.Defence = Mathf.Clamp(target.Stats.Defence - reduceDefendPerHit, target.Stats.defence - 6, target.Stats.defence);
            
        }
        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.CorrosiveBeath; }
        }

        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void Init()
        {
            base.Init();
            // Divided in place, so Init must run exactly once before the area search uses Radius.
            Radius /= ObjectStats.RangeKof;
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
