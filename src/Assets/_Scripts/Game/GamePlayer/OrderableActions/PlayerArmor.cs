/*
 * Implements a defence aura as a skill: starting the effect on a target adds defenceIncrease to
 * its Defence, and ending it subtracts the same amount, so each start paired with an end leaves
 * Defence unchanged.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;

//КОСТЫЛИЩЕ
namespace Assets._Scripts.Game.GamePlayer.OrderableActions
{
    public class PlayerArmor : Skill
    {
        public float defenceIncrease = 5.0f;

        private ObjectEffect _effect = ObjectEffect.PlayerArmorAura;

        //КОСТЫЛИЩЕ

        #region implemented abstract members of Skill

        public override void StartEffectTarget(ObjectData user, ObjectData target)
        {
            // Adds the field's current value, so changing defenceIncrease between start and end
            // leaves Defence off by the difference.
            target.Stats.Defence += defenceIncrease;
        }

        public override void EndEffectTarget(ObjectData user, ObjectData target)
        {
            target.Stats.Defence -= defenceIncrease;
        }

        public override ObjectEffect Effect
        {
            get { return _effect; }
        }

        #endregion

        public override void Activate()
        {
        }

        public override void ScaleStats(float coef)
        {
        }
    }
}
