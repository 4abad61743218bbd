/*
 * A skill that reports the AttackAura2 effect and leaves Activate and ScaleStats empty, so it adds
 * no behavior of its own.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;

namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    public class PlayerAttack2 : Skill
    {

        public override ObjectEffect Effect { get { return ObjectEffect.AttackAura2; } }
        public override void Activate()
        {
        }

        public override void ScaleStats(float coef)
        {
        }
    }
}
