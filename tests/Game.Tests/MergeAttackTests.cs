/*
 * Checks a single MergeAttack.SetDamage call on a fresh engine. A siege, ranged attack of 100 with
 * no passive skills hits a castle with 1000 hit points and defence 10, and the test reads the hit
 * points that remain.
 */
using Assets._Scripts;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class MergeAttackTests
    {
        [Fact]
        public void SiegeDamageToAFortifiedTargetIsCutByDefenceThenRaisedByTheTable()
        {
            Engine.Reset();
            var target = new GameObject("Castle").AddComponent<DynamicTarget>();
            target.Hp = 1000;
            target.Defence = 10;
            target.DefType = DefType.Fortired;
            // With empty skill arrays on both sides, only the defence and the attack-type table
            // shape the damage.
            var attack = new AttackData { Attack = 100, AttackType = AttackType.Siege, Parametrs = new[] { AttackParametr.Ranged }, Skills = new IPassiveSkill[0] };
            var defend = new DefendData { Target = target, Skills = new IPassiveSkill[0] };

            // 100 * 0.62 = 62, and 62 * 1.6 = 99.2, which leaves 900.8 hit points, compared to
            // three decimal places.
            MergeAttack.SetDamage(attack, defend);

            // Defence 10 takes 38 %, and siege against fortified deals 1.6 times: 100 * 0.62 * 1.6.
            Assert.Equal(1000 - 99.2f, target.Hp, 3);
        }
    }
}
