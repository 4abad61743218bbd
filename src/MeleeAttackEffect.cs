/*
 * Passive skill that accepts every hit. Invoke always returns true with a modify of zero, so in
 * the fight code it only triggers its MeleeAttack effect and adds or removes no damage. Activate
 * and ScaleStats do nothing.
 */
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;

public class MeleeAttackEffect : Assets._Scripts.Game.GamePlayer.FightSystem.Skill, Assets._Scripts.Game.GamePlayer.IPassiveSkill
{
    public ParticleSystem effect;

    public bool IsRezist
    {
        get { return false; }
    }

    public bool Invoke(Assets._Scripts.AttackType attackType, Assets._Scripts.AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force,
        out float modify)
    {
        modify = 0;
        Activate();
        
        return true;
    }

    public override Assets._Scripts.ObjectEffect Effect
    {
        get { return Assets._Scripts.ObjectEffect.MeleeAttack; }
    }

    public override void Activate()
    {
        
    }

    public override void ScaleStats(float coef)
    {
        
    }
}
