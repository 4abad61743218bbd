/*
 * Passive with no gameplay effect of its own: every Invoke activates it, reports 0 as modify and
 * returns true, and Effect is None. Its only per-hit result is the PassiveAcrivate call.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem; namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    using UnityEngine;

    [AddComponentMenu("PlayerObject/Skills/HN_ArteleryEmitEffect")]
    public class HN_ArteleryEmitEffect : Skill, IPassiveSkill
    {
        public bool IsRezist
        {
            get
            {
                return true;
            }
        }

        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs,AttackData attackData, DefendData defendData,
            float force, out float modify)
        {
            modify = 0;
            Activate();

            return true;
        }

        public override ObjectEffect Effect
        {
            get { return ObjectEffect.None; }
        }

        public override void Activate()
        {
            this.PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            
        }
    }
}
