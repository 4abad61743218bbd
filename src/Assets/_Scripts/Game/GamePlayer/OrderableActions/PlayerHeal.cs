/*
 * Heals a target by HealForce. ScaleStats derives HealForce from the inspector healForce and a
 * scaling coefficient through NetServices.CalculateCoeffDamage. The heal never lifts Hp above the
 * target's Stats.Hp.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    public class PlayerHeal : Skill
    {
        public float healForce = 200;
        public float HealForce { get; set; }

        public override ObjectEffect Effect { get { return ObjectEffect.PlayerHeal; } }
        public override void Activate()
        {
        }

        public override void ScaleStats(float coef)
        {
            // PlayerSkills sends ScaleStats on Init, so HealForce is set before the first heal.
            HealForce = NetServices.CalculateCoeffDamage(healForce, coef);
        }

        public override void StartEffectTarget(FightSystem.ObjectData user, FightSystem.ObjectData target)
        {
            // Clamped to the range 0 to Stats.Hp. A target at 900 of 1000 with a HealForce of 200
            // ends at 1000, not 1100.
            target.Target.Hp = Mathf.Clamp(target.Target.Hp + HealForce, 0, target.Stats.Hp);
        }
    }
}
