/*
 * Computes and applies damage between an attacker and a defender. SetDamage handles normal hits:
 * attacker passives can add bonus damage, and the base hit and each bonus go through GetDamage,
 * where defender passives, defence and a type table reduce them; it then raises both events and
 * has the defender's target system record the attacker. SetSkillDamage applies a skill's damage
 * the same way, without attacker passives or events.
 */
using System.Linq;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using UnityEngine;

namespace Assets._Scripts.Game.GamePlayer.FightSystem
{
    static class MergeAttack
    {
        /// <summary>
        /// Rows are indexed by the attack type and columns by the defender's DefType, both cast to
        /// int, and each entry gives a damage multiplier.
        /// </summary>
        static readonly float[,] AttackTable = {
            {1.05f, 0.7f, 1.75f, 1f,    0.5f,  0.25f,   0.6f},
            {1.05f, 1.75f, 1f,  0.7f,   0.45f, 0.25f,   0.6f},
            {1.05f, 1f,   0.7f, 1.75f,  0.4f,   0.25f,   0.6f},
            {1f,    1f,   1f,   1f ,    1f,     1f,      1f},
            {1f,    0.7f, 0.7f, 0.7f ,  1.6f,  1.6f,    0.4f},
            {1.1f,  1.1f, 1.1f, 1.1f,   0.6f,   0.4f,    0.6f},
            {1f,    1f,   1f,   1f,     0.25f,  0.25f,    0.6f}
        };

        public static void SetDamage(AttackData attackData, DefendData defendData)
        {
            // God attacks skip passives, defence, the table and the events, subtracting the raw
            // Attack value.
            if (attackData.Parametrs.Contains(AttackParametr.God))
            {
                defendData.Target.Hp -= attackData.Attack;
                return;
            }
            float modifi = 0;
            float specialDamage = 0;
            for (int i = 0; i < attackData.Skills.Length; i++)
            {
                IPassiveSkill skill = attackData.Skills[i];
                if(skill.Invoke(attackData.AttackType, attackData.Parametrs, attackData, defendData, attackData.Attack,out modifi) )
                {
                    EffectController.RiseEffect(attackData, defendData, skill);
                    // The triggering skill's modifi becomes the force of a separate GetDamage call
                    // with that skill's type, so defender passives run again for each bonus.
                    specialDamage += GetDamage(modifi, skill.AttackType, skill.Parametrs, defendData, attackData);
                }
            }
            float damage = GetDamage(attackData.Attack, attackData.AttackType, attackData.Parametrs, defendData, attackData)+ specialDamage;
            defendData.Target.Hp -= damage;
            attackData.OnStrike(damage, attackData);
            defendData.OnBeat(damage, defendData);
            if (defendData.TargetSystem)
            {
                defendData.TargetSystem.AddAttacker(attackData.TargetSystem.Current, TargetSystem.TargetOrder.DEFAULT_ORDER);
            }
        }

 
        public static void SetSkillDamage(AttackData attackData, DefendData defendData,ISkill skill)
        {
            if (attackData.Parametrs.Contains(AttackParametr.God))
            {
                defendData.Target.Hp = 0f;
                return;
            }
            EffectController.RiseEffect(attackData, defendData, skill);
            defendData.Target.Hp -= GetDamage(attackData.Attack, skill.AttackType, skill.Parametrs, defendData, attackData);
        }

        public static float GetDamage(float force, AttackType attackType, AttackParametr[] attackParametrs, DefendData defendData, AttackData attackData)
        {
            float modify = 0;
            for (int i = 0; i < defendData.Skills.Length; i++)
            {
                IPassiveSkill skill = defendData.Skills[i];
                if (skill.Invoke(attackType, attackParametrs, attackData, defendData, force, out modify))
                {
                    EffectController.RiseEffect(defendData, attackData, skill);
                    force -= modify;
                }
            }
            if (attackType == AttackType.Spells)
            {
                // Spells skip defence and the type table; only defender passives and the clamp
                // apply.
                return Mathf.Clamp(force, 0, 100000f);
            }
            // Defence works as a percentage: force 100 with defence 20 becomes 80, which is then
            // multiplied by the table entry and clamped to 0..100000.
            force -= force * defendData.Target.GetDefence() / 100;
            return Mathf.Clamp(force * AttackTable[(int)attackType, (int)defendData.Target.DefType],0, 100000f);
        }
    }
}
