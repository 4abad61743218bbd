using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.Effects;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions.Naga;
using Assets._Scripts.Game.HexPathfinding;
using Assets._Scripts.Game.OfflineMod;
using Assets._Scripts.Game.Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    // Scene 1 as the example builds it, without its bot, so that a test alone places the units that fight.
    // One battle serves the skill and spell tests; each clears the field of units before it places its own.
    [CollectionDefinition(nameof(Battle))]
    public class BattleCollection : ICollectionFixture<Battle> { }

    public class Battle
    {
        public Battle()
        {
            Engine.Reset();
            CrossSettings.BattleSettings = null;
            Example.ResourceFiles.Register();
            Example.UnitDatabases.Load();
            Example.BattleAssets.Register();
            var battle = typeof(Example.BattleScenes).GetMethod("Battle", BindingFlags.NonPublic | BindingFlags.Static);
            Engine.RegisterScene(1, "Battle", () =>
            {
                battle.Invoke(null, new object[] { true });
                Object.FindObjectOfType<GameBot>().gameObject.SetActive(false);
            });
            SceneManager.LoadScene(1);
            Engine.Run(2f);
        }

        public static void ClearField()
        {
            foreach (var unit in Object.FindObjectsOfType<Target>().Where(t => !t.IsBuilding && t.Hp > 0)) unit.Hp = 0;
            Engine.Run(3f);
            Engine.Errors.Clear();
        }

        public static GameObject Spawn(string key, byte team, float x, float z) => Spawn(key, team, GridBuilder.Instance.Grid.GetNode(new Vector3(x, 0, z)));

        public static GameObject Spawn(string key, byte team, PathNode node) => NetServices.Instance.GetFreeObject(key, team, node.Index, Quaternion.identity);

        // Runs frames until the effect is raised on the unit, for at most the given seconds.
        public static bool RunUntilRaised(GameObject unit, ObjectEffect effect, float seconds)
        {
            var raised = false;
            unit.GetComponent<EffectController>().AddTargetEffect += e => raised |= e == effect;
            RunUntil(() => raised, seconds);
            return raised;
        }

        // Runs frames of 1/30 s of game time until done holds, for at most the given seconds.
        public static void RunUntil(System.Func<bool> done, float seconds)
        {
            for (var t = 0f; t < seconds && !done(); t += 1f / 30f) Engine.Frame(1f / 30f);
        }
    }

    [Collection(nameof(Battle))]
    public class SkillsTests
    {
        public SkillsTests() => Battle.ClearField();

        [Fact]
        public void ADryadsSlowPoisonSlowsItsTargetTicksDamageEachSecondAndEndsRestoringItsSpeeds()
        {
            var harpooner = Battle.Spawn("Harpooner", 0, 82, 92);
            var stats = harpooner.GetComponent<ObjectStats>();
            var target = harpooner.GetComponent<Target>();
            var dryad = Battle.Spawn("Dryad", 1, 78, 97);

            Assert.True(Battle.RunUntilRaised(harpooner, ObjectEffect.SlowPoison, 15f));
            dryad.GetComponent<Target>().Hp = 0;
            // 30 % of the base attack speed off (it is kept at 1.6 times its base); the dryad's web may hold it.
            Assert.Equal(stats.attakSpeed * 1.3f, stats.AttakSpeed, 3);
            // It ticks on the next frame, then once a second.
            Engine.Frame(1f / 30f);
            var hp = target.Hp;
            Engine.Run(1.05f);
            Assert.Equal(hp - 5f, target.Hp, 3);

            Engine.Run(4f);
            Assert.Equal(stats.speed, stats.Speed);
            Assert.Equal(stats.attakSpeed * 1.6f, stats.AttakSpeed, 3);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void ATreantWithNoFreeHexToSproutOnFightsOn()
        {
            var node = GridBuilder.Instance.Grid.GetNode(new Vector3(85, 0, 95));
            Battle.Spawn("Treant", 1, node);
            // Myrmidons stand on every neighbouring hex, as units that have stepped onto them hold them.
            var myrmidons = node.Neighbors.Select(n =>
            {
                var target = Battle.Spawn("Myrmidon", 0, n).GetComponent<Target>();
                n.Set(target);
                return target;
            }).ToList();

            Engine.Run(2f);
            var hp = myrmidons.Sum(m => m.Hp);
            Engine.Run(6f);

            Assert.True(myrmidons.Sum(m => m.Hp) < hp);
        }

        [Fact]
        public void BanishOnAnArtilleryUnitStopsItAndWearsOff()
        {
            var catapult = Battle.Spawn("Catapult", 0, 84, 92);
            var stats = catapult.GetComponent<ObjectStats>();
            Battle.Spawn("Druid", 1, 80, 96);

            Assert.True(Battle.RunUntilRaised(catapult, ObjectEffect.Banish, 15f));
            Assert.Equal(0, stats.Speed);
            Assert.Empty(Engine.Errors);
            Engine.Run(4.1f);
            Assert.Equal(stats.speed, stats.Speed);
        }

        [Fact]
        public void AKnightsVampiricAuraRaisesItsOwnEffectOnMeleeAllies()
        {
            // A knight fights once it nears its target, the enemy castle.
            var footman = Battle.Spawn("Footman", 0, 57, 108.5f);
            Battle.Spawn("Knight", 0, 58, 108);
            var raised = new List<ObjectEffect>();
            footman.GetComponent<EffectController>().AddTargetEffect += raised.Add;

            Assert.True(Battle.RunUntilRaised(footman, ObjectEffect.VampiricAura, 15f));
            Assert.DoesNotContain(ObjectEffect.NaturesAura, raised);
        }

        [Fact]
        public void AnEffectWithNoDurationOnAUnitThatDiesEndsOnceAsTheUnitGoesBackToThePool()
        {
            var myrmidon = Battle.Spawn("Myrmidon", 0, 82, 92);
            var ends = 0;
            myrmidon.GetComponent<EffectController>().RiseEffectTarget(ObjectEffect.Bash, 0, null, () => ends++, null);
            myrmidon.GetComponent<Target>().Hp = 0;
            Battle.RunUntil(() => myrmidon.transform.position.y > 50, 10f);

            Assert.True(myrmidon.transform.position.y > 50);
            Assert.Equal(1, ends);
        }

        [Fact]
        public void HardenedSkinCutsEachHitByItsValueScaledToTheTreantsLevel()
        {
            // Level 3 scales a unit's skills by 15 %: the skin's 25 becomes 28.75.
            CrossSettings.BattleSettings.Opponent.Units["Treant"].level = 3;
            var treant = Battle.Spawn("Treant", 1, 60, 80).GetComponent<Target>();
            var spell = new AttackData { Attack = 40, AttackType = AttackType.Spells, Parametrs = new AttackParametr[0], Skills = new IPassiveSkill[0] };

            Assert.Equal(40 - 28.75f, MergeAttack.GetDamage(40, AttackType.Spells, new AttackParametr[0], treant.DefendData, spell), 3);
            CrossSettings.BattleSettings.Opponent.Units["Treant"].level = 1;
        }

        [Fact]
        public void AKnightsSwingAndASpawnedCycloneKeepTheirAnimatorsRunning()
        {
            // A cyclone has no attack: a spawn resets its stun, which restores the speed it saved, none.
            Assert.Equal(1f, Battle.Spawn("Cyclone", 0, 90, 80).GetComponent<Animator>().speed);

            // A knight's swing (1.34 s) is longer than its clip (1 s); its second half plays three times as fast.
            var knight = Battle.Spawn("Knight", 0, 82, 92);
            Battle.Spawn("Rock Golem", 1, 80, 94);
            var animator = knight.GetComponent<Animator>();
            Battle.RunUntil(() => animator.speed != 1f, 10f);
            Assert.Equal(3f, animator.speed);

            // A myrmidon sped up past its clip twice, then slowed back, swings at its own pace again.
            var stats = Battle.Spawn("Myrmidon", 0, 84, 92).GetComponent<ObjectStats>();
            var attack = stats.GetComponent<Assets._Scripts.Game.GamePlayer.OrderableActions.AttackAction>();
            var speed = stats.AttakSpeed;
            stats.AttakSpeed = stats.AttakSpeed = speed * 4;
            stats.AttakSpeed = speed;
            Assert.Equal((1f, 0.4f), (attack.AnimatorSpeed, attack.TimeToDamage));
        }

        // The shooter freezes a new target (a tower, far off) while its shell flies; the shell hits the unit it flies to.
        [Theory]
        [InlineData("Sea Serpent")]
        [InlineData("Archer")]
        [InlineData("Catapult")]
        public void AShellHitsTheUnitItWasFiredAt(string shooter)
        {
            var unit = Battle.Spawn(shooter, 0, 84, 92);
            var target = Battle.Spawn("Rock Golem", 1, 80, 96).GetComponent<Target>();
            var tower = Object.FindObjectsOfType<Target>().First(t => t.CommandId == 1 && t.name.Contains("Tower"));
            var towerHp = tower.Hp;
            var hp = target.Hp;
            Battle.RunUntil(() => Object.FindObjectsOfType<Shell>().Any(s => s.name.EndsWith("(Clone)") && s.transform.position.y < 100f), 10f);
            unit.GetComponent<TargetSystem>().FrozenTarget = tower;
            Engine.Run(0.5f);

            Assert.True(target.Hp < hp);
            Assert.Equal(towerHp, tower.Hp);
        }

        [Fact]
        public void ATsunamiHitsAnEnemyBesideItsPathOnceTheWaveHasPassedIt()
        {
            var tidecaller = Battle.Spawn("Tidecaller", 0, 110, 70);
            // Across the field as from castle to castle: north-west.
            var start = new Vector3(84, 0, 92);
            var dir = new Vector3(-0.78f, 0, 0.62f);
            var enemy = Battle.Spawn("Rock Golem", 1, 84 + 6 * dir.x + 4 * dir.z, 92 + 6 * dir.z - 4 * dir.x).GetComponent<Target>();
            var hp = enemy.Hp;
            var wave = (TsunamiEffects)EffectPool.Instance.GetFreeObject(ObjectEffect.Tsunami);
            wave.StartPoint = start;
            wave.TargetPoint = start + 30 * dir;
            wave.Enemys = new List<Target> { enemy };
            wave.Skill = tidecaller.GetComponent<Tsunami>();
            wave.Registrate(tidecaller.transform, Vector3.zero);

            Battle.RunUntil(() => Vector3.Dot(wave.transform.position - enemy.transform.position, dir) >= 1.5f, 5f);
            wave.Stop();
            EffectPool.Instance.ReturnObject(ObjectEffect.Tsunami, wave);
            Assert.True(enemy.Hp < hp);
        }

        [Fact]
        public void APurgePassesOverTheNearestTowerToTheEnemyUnitBehindIt()
        {
            // Ready, its cooldown counted from the battle's start.
            if (Time.time < 10.5f) Engine.Run(10.5f - Time.time);
            var siren = Battle.Spawn("Siren", 0, 60, 109);
            // The siren's control, also ready, would take the unit first.
            var control = siren.GetComponent<ControlEnamy>();
            var rollback = control.rollbackTime;
            control.rollbackTime = 1000;
            // The tower at 53 110 is nearer to the siren than the sea serpent, which shoots from where it stands.
            var serpent = Battle.Spawn("Sea Serpent", 1, 60, 118);

            Assert.True(Battle.RunUntilRaised(serpent, ObjectEffect.Purget, 1f));
            control.rollbackTime = rollback;
            // Its restore area heals its side while it dies (4.5 s), longer than the field's clearing waits.
            siren.GetComponent<Target>().Hp = 0;
            Engine.Run(5f);
        }
    }
}

namespace Game.Tests
{
    [Collection(nameof(Battle))]
    public class SpellsTests
    {
        public SpellsTests() => Battle.ClearField();

        static GameObject Button(string name) => Object.FindObjectOfType<GameUiController>().transform.Find("Spells/" + name).gameObject;

        static void Click(GameObject button)
        {
            Engine.Pointer(button, PointerEvent.Down);
            Engine.Pointer(button, PointerEvent.Up);
            Engine.Pointer(button, PointerEvent.Click);
            Engine.Frame(1f / 30f);
        }

        [Fact]
        public void ASpellComesOffCooldownIsAimedByATapAndCoolsDownAgain()
        {
            var bomb = Button("Small bomb Button");
            var light = bomb.transform.Find("Light").GetComponent<UnityEngine.UI.Image>();
            var time = bomb.transform.Find("Time").GetComponent<UnityEngine.UI.Text>();
            // The cooldown counts from the battle's start; the button shows the seconds left, rounded, until it is ready.
            for (var t = 0f; t < 20f && time.text != ""; t += 0.1f) Engine.Frame(0.1f);
            Engine.Run(0.5f, 0.1f);
            var enemies = new[] { Battle.Spawn("Dryad", 1, 108, 78), Battle.Spawn("Dryad", 1, 109, 79) }.Select(d => d.GetComponent<Target>()).ToArray();
            var friend = Battle.Spawn("Myrmidon", 0, 109, 78).GetComponent<Target>();
            // A tap beyond the ground ray's 55 units only cancels the spell, which stays ready.
            Click(bomb);
            Example.Program.Tap(60, 130);
            Assert.False(light.enabled);
            Assert.Equal("", time.text);
            Click(bomb);
            Assert.True(light.enabled);
            var hp = enemies.Select(e => e.Hp).ToArray();
            Example.Program.Tap(108.5f, 78.5f);

            // The small bomb takes 150 from the enemies where it falls and spares the player's own.
            Assert.Equal(hp.Select(h => h - 150), enemies.Select(e => e.Hp));
            Assert.Equal(friend.MaxHp, friend.Hp);
            Assert.False(light.enabled);
            Assert.Equal("20", time.text);
            Click(bomb);
            Assert.False(light.enabled);

            Engine.Run(20f, 0.1f);
            Click(bomb);
            Assert.True(light.enabled);
            Click(bomb);
            Assert.False(light.enabled);
        }

        [Fact]
        public void TheHealAfterABombHealsByItsStrengthAndTheBuffsEndAfterTheirTime()
        {
            var myrmidon = Battle.Spawn("Myrmidon", 0, 90, 90);
            var target = myrmidon.GetComponent<Target>();
            var stats = myrmidon.GetComponent<ObjectStats>();
            var at = myrmidon.transform.position;
            target.Hp = 100;

            NetServices.Instance.SmallBomb(new Vector3(60, 0, 120));
            NetServices.Instance.Hill(at);
            Assert.Equal(300, target.Hp);

            NetServices.Instance.Attack(at);
            NetServices.Instance.Armor(at);
            Assert.Equal(stats.maxDamage * 1.3f, stats.MaxDamage, 3);
            Assert.Equal(stats.defence + 5, stats.Defence);
            Engine.Run(10.1f);
            Assert.Equal(stats.maxDamage, stats.MaxDamage, 3);
            Assert.Equal(stats.defence, stats.Defence);
        }
    }
}
