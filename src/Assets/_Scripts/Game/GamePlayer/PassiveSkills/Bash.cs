/*
 * A passive skill checked on each hit through Invoke. With chance percent, it stuns a target that
 * is not a building or a hero and has a BashAction, for Duration. It then reports BashDamage as
 * extra damage through modify. ScaleStats sets BashDamage from Damage and a coefficient.
 */
using System;
using Assets._Scripts.AudioControl;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Assets._Scripts.Game.GamePlayer.PassiveSkills
{
    [AddComponentMenu("PlayerObject/Skills/Bash")]
    class Bash : Skill, IPassiveSkill, ISkill, IAudible, IDynamicStats
    {
        [Range(0, 100)]
        public float percent;
        public float Damage;

        public float BashDamage { get; set; }

        private float Percent
        {
            get { return percent / 100f; }
        }
        public override ObjectEffect Effect { get { return ObjectEffect.Bash; } }
        public override void Activate()
        {
            PassiveAcrivate();
        }

        public override void ScaleStats(float coef)
        {
            BashDamage = NetServices.CalculateCoeffDamage(Damage, coef);
        }
        public bool IsRezist { get { return false; } }
        public bool Invoke(AttackType attackType, AttackParametr[] attackParametrs, AttackData attackData, DefendData defendData, float force, out float modify)
        {
            modify = 0;
            // Random.value lies between 0 and 1. With percent 25, Percent is 0.25, so any roll
            // above 0.25 misses and roughly one hit in four bashes. Buildings and heroes never
            // bash.
            if (Random.value > Percent || defendData.Stats.IsBuilding || defendData.Stats.IsHero) return false;
            var target = defendData.Target;
            var stunable = target.GetComponent<BashAction>();
            // A target without a BashAction gets neither the stun nor the extra damage.
            if (stunable == null) return false;
            stunable.Bash(Duration);
            Activate();
            // modify is set only on success; every other return leaves it at 0.
            modify = BashDamage;
            return true;
        }
    }
}
