/*
 * Passive dispel. On a successful roll against a defender that is neither a building nor a hero,
 * Invoke activates the skill. StartEffectTarget then ends the first positive effect on the target
 * by setting its Time to 0. Invoke is virtual, so the area version can replace the targeting.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills.Nature
{
    [AddComponentMenu("PlayerObject/Nature/AbolishMagic")]
    class AbolishMagic : Skill, IPassiveSkill
    {
        [Range(0, 100)] public float percent = 15;

        public AbolishMagic()
        {
        }

        /// <summary>
        /// Converts the 0–100 slider to a 0–1 chance; the default 15 gives 0.15, and the setter
        /// multiplies back.
        /// </summary>
        public float Percent
        {
            get { return percent/100f; }
            set { percent = value*100; }
        }

        #region IPassiveSkill Members

        public bool IsRezist
        {
            get { return false; }
        }

        public virtual bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData,float force, out float modify)
        {
            modify = 0;
            if (UnityEngine.Random.value > Percent || defendData.Stats.IsBuilding || defendData.Stats.IsHero)
                return false;

            Activate();
            return true;
        }

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            var positiveEffects = target.EffectController.PositivEffects();
            // Only index 0 is cleared, so each application removes one positive effect; an empty
            // list does nothing.
            if (positiveEffects.Count > 0)
                target.EffectController.UpdateEffect(positiveEffects[0], (effect) => { effect.Time = 0f; });

        }


        #endregion

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.AbolishMagic; }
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
