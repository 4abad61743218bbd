/*
 * Area version of the dispel. Invoke rolls the same chance and applies the skill through
 * MergeAttack.SetSkillDamage to each nearby enemy except the defender, heroes and buildings.
 * StartEffectTarget ends every positive effect, not just the first. Init converts radius to range
 * units.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{

    [AddComponentMenu("PlayerObject/Nature/AbolishMagicAOE")]
    class AbolishMagicAOE : AbolishMagic
    {
        public float radius = 100;

        private Target[] _targets = new Target[10];

        public override void Init()
        {
            base.Init();
            radius /= ObjectStats.RangeKof;
        }

        public override bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData,float force, out float modify)
        {
            modify = 0;

            if (UnityEngine.Random.value > Percent)
                return false;

            // The search is centred on the hex of the skill's own AttackData.Target, using the
            // 10-slot buffer.
            var count = AttackData.TargetSystem.GetEnamyesInArea(AttackData.Target.Hex.Index, radius, _targets);
            for (var i = 0; i < count; i++)
            {
                if (_targets[i] == defendData.Target || _targets[i].DefendData.Stats.IsHero || _targets[i].DefendData.Stats.IsBuilding)
                    continue;

                MergeAttack.SetSkillDamage(AttackData, _targets[i].DefendData, this);
            }


            Activate();
            // Any successful roll activates the skill, but the defender counts as affected only
            // when it is neither a hero nor a building.
            return !defendData.Stats.IsHero && !defendData.Stats.isBuilding;
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            var positiveEffects = target.EffectController.PositivEffects();
            for (var i = 0; i < positiveEffects.Count; i++)
            {
                target.EffectController.UpdateEffect(positiveEffects[i], (effect) => { effect.Time = 0f; });
            }

        }
    }
}
