using System.IO;
using System.Linq;
using Assets._Scripts;
using Assets._Scripts.All;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.FightSystem;
using Assets._Scripts.Game.GamePlayer.OrderableActions.HumanSkills;
using Assets._Scripts.Game.HexPathfinding;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    // The battle against the bot (scene 1, or the tutorial, 5) played on its own, as the example builds it.
    public class BattleCoreTests
    {
        // wins and win rate as PlayerPrefs hold them; by default none, as for a new player (an AbsoluteEasy bot)
        internal static void Play(int scene, float seconds, int? wins = null, int winRate = 0)
        {
            System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
            Engine.Reset();
            CrossSettings.BattleSettings = null;
            CrossSettings.RoomName = null;
            // what a scene unload clears in Unity
            TargetSystem.Targets.Clear();
            RessurectionActions.RessurectionList.Clear();
            if (wins != null)
            {
                PlayerPrefs.SetInt("Statistic_CountOfWins", wins.Value);
                PlayerPrefs.SetInt("WinRate", winRate);
            }
            Example.Scenes.Register();
            SceneManager.LoadScene(scene);
            Engine.Run(seconds);
        }

        internal static Target[] InPlay(byte team) => Object.FindObjectsOfType<Target>()
            .Where(t => t.CommandId == team && t.IsRegistaratedTarget && t.Hex != null && t.transform.position.y < 50f).ToArray();

        internal static string Names(byte team) => string.Join(",", InPlay(team).Select(t => NetServices.NameToKey(t.name)).OrderBy(n => n));

        internal static string Text(string path) => Example.Program.Find(path).GetComponent<Text>().text;

        [Fact]
        public void PlayedOnItsOwnTheBattleStartsOfflineWithBothBasesAndTheEconomy()
        {
            Play(1, 1f);

            Assert.Equal(UserData.RaceType.Naga, CrossSettings.BattleSettings.Player.Race);
            Assert.Equal(UserData.RaceType.Nature, CrossSettings.BattleSettings.Opponent.Race);
            Assert.True(PhotonNetwork.offlineMode);
            Assert.Equal(1, PhotonNetwork.room.PlayerCount);
            Assert.Equal("Amphibian_Tower,Amphibian_Tower,Castle_AMPHIBIAN", Names(0));
            Assert.Equal("Castle_NATURALS,Nature_Tower,Nature_Tower", Names(1));
            // the towers stand on the cells that BuildPlace names, the castles on their build grid's centre
            Assert.Equal(new[] { (69, 46), (72, 50) }, InPlay(0).Where(t => t.name.Contains("Tower")).Select(t => (t.Hex.Index.W, t.Hex.Index.L)).OrderBy(i => i));

            // After 5 s the economy adds 8 gold a second to each side.
            Assert.Equal("300", Text("UI/Coins"));
            Engine.Run(7f);
            Assert.InRange(float.Parse(Text("UI/Coins")), 300 + 8, 300 + 8 * 3);
            Assert.Empty(Engine.Errors);
        }
        [Fact]
        public void TheEconomyPaysGoldAndBattlePointsOverTimeAndForKills()
        {
            Play(1, 1f);
            var economic = Object.FindObjectOfType<Economic>();
            // 8 gold a second after 5 s; a battle point every 15 s.
            Engine.Run(20f);
            Assert.Equal(1, economic.CommandBattlePoints[0]);
            Assert.InRange(economic.CommandCoins[0], 300 + 8 * 13, 300 + 8 * 16);
            Assert.Equal(economic.CommandCoins[0].ToString(), Text("UI/Coins"));

            // A tower brings its killers 150, a unit a sixtieth of its building's price (a Dryad Glade's 140, so 2).
            var coins = economic.CommandCoins[0];
            var tower = InPlay(1).First(t => t.name.Contains("Tower"));
            tower.Hp = 600;
            Engine.Frame(0.1f);
            tower.Hp = 0;
            var dryad = NetServices.Instance.GetFreeObject("Dryad", 1, new Index(70, 44), Quaternion.identity).GetComponent<Target>();
            var pooled = false;
            NetServices.Instance.OnReturnObject += o => pooled |= o == dryad.gameObject;
            dryad.Hp = 0;
            Engine.Run(5f);
            Assert.DoesNotContain(tower, InPlay(1));
            Assert.True(pooled);
            // (the economy's own 8 a second aside)
            Assert.Equal((150 + 140 / 60) % 8, (economic.CommandCoins[0] - coins) % 8);
        }

        [Fact]
        public void ABuildingIsPlacedOnAFreeCellForItsPriceAndSpawnsItsUnitsButNotWhenGoldIsShort()
        {
            Play(1, 1f);
            Engine.Click(Example.Program.Find("UI/Build Button"));
            Engine.Run(1.5f);
            var cell = Object.FindObjectsOfType<Collider>().First(c => c.CompareTag("BuildGrid") && c.name == "-2 0").transform.position;
            Example.Program.Tap(cell.x, cell.z, cell.y - 3.5f);
            Engine.Run(0.3f);
            Engine.Click(Example.Program.Find("Build Panel/Card 1"));
            Assert.Equal("Myrmidon", Text("Build Panel/Info/Name"));
            Engine.Click(Example.Program.Find("Info/Buy Button"));
            Engine.Run(0.6f);

            Assert.Equal("200", Text("UI/Coins"));
            // The panel closes with the buy, and nothing of it is left to press.
            Assert.Throws<System.ArgumentException>(() => Example.Program.Find("Build Panel/Card 1"));
            var pool = InPlay(0).Single(t => t.name.Contains("Spawning Pool"));
            Assert.Equal((cell.x, cell.z), (pool.transform.position.x, pool.transform.position.z));
            // two Myrmidons half a second apart, two more each 100 / 14 = 7 s, which the building's progress counts down
            Assert.Equal(2, InPlay(0).Count(t => t.name.Contains("Myrmidon")));
            Engine.Run(3.4f);
            Assert.Equal("3s.", pool.GetComponentsInChildren<TextMesh>()[0].text);
            Engine.Run(4f);
            Assert.Equal(4, InPlay(0).Count(t => t.name.Contains("Myrmidon")));

            // With 50 gold the Spawning Pool's buy button stays off, and a press builds nothing.
            Object.FindObjectOfType<Economic>().ChangeCommandCoins(0, 50);
            Engine.Click(Example.Program.Find("UI/Build Button"));
            Engine.Run(1.5f);
            cell = Object.FindObjectsOfType<Collider>().First(c => c.CompareTag("BuildGrid") && c.transform.position.y < 50).transform.position;
            Example.Program.Tap(cell.x, cell.z, cell.y - 3.5f);
            Engine.Run(0.3f);
            Engine.Click(Example.Program.Find("Build Panel/Card 1"));
            var buy = Example.Program.Find("Info/Buy Button");
            Assert.False(buy.GetComponent<Button>().interactable);
            Engine.Click(buy);
            Engine.Frame(0.1f);
            Assert.Single(InPlay(0), t => t.name.Contains("Spawning Pool"));
            Assert.InRange(float.Parse(Text("UI/Coins")), 50, 99);
            Assert.Empty(Engine.Errors);
        }
        [Fact]
        public void UnitsWalkToTheirEnemyAndFightUntilTheDeadGoBackToThePoolAsABuildingFalls()
        {
            Play(1, 0.6f);
            // the bot kept from building for this fight; its units, like any new player's bot's, have a fifth of their health
            Object.FindObjectOfType<Economic>().ChangeCommandCoins(1, 0);
            var myrmidon = NetServices.Instance.GetFreeObject("Myrmidon", 0, new Index(60, 48), Quaternion.identity).GetComponent<Target>();
            var harpooner = NetServices.Instance.GetFreeObject("Harpooner", 1, new Index(60, 52), Quaternion.identity);
            Engine.Run(8f);
            // The Myrmidon walks up to the Harpooner, whose harpoons hit it meanwhile.
            Assert.True(myrmidon.Hex.Index.L > 48);
            Assert.InRange(myrmidon.Hp, 1, 439);
            for (var second = 0; second < 30 && harpooner.transform.position.y < 50; second++) Engine.Run(1f);
            Assert.True(myrmidon.Hp > 0);
            Assert.True(harpooner.transform.position.y > 50);
            Assert.Same(harpooner, NetServices.Instance.GetFreeObject("Harpooner", 1, new Index(40, 60), Quaternion.identity));

            // A building shows its damaged model below half its health, and leaves its ruin when it falls.
            var bastion = NetServices.Instance.GetFreeObject("Coral Bastion", 1, new Index(70, 30), Quaternion.identity).GetComponent<Target>();
            var blow = new AttackData { Attack = 500, AttackType = AttackType.Siege, Parametrs = new AttackParametr[0], Skills = new IPassiveSkill[0] };
            MergeAttack.SetDamage(blow, bastion.DefendData);
            Engine.Frame(0.1f);
            Assert.True(bastion.transform.Find("Damaged Model").gameObject.activeSelf);
            MergeAttack.SetDamage(blow, bastion.DefendData);
            Engine.Run(1.5f);
            Assert.True(bastion.transform.position.y > 50);
            Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Ruin" && t.parent == null && t.gameObject.activeSelf);
            // Built again from the pool, it stands whole, and shows its damaged model again below half its health.
            Assert.Same(bastion.gameObject, NetServices.Instance.GetFreeObject("Coral Bastion", 1, new Index(70, 30), Quaternion.identity));
            Assert.True(bastion.transform.Find("Model").gameObject.activeSelf);
            MergeAttack.SetDamage(blow, bastion.DefendData);
            Engine.Frame(0.1f);
            Assert.True(bastion.transform.Find("Damaged Model").gameObject.activeSelf);
            Assert.Empty(Engine.Errors);
        }
        [Fact]
        public void TheUpgradeButtonOverAUnitUpgradesEveryUnitOfItsTypeOnItsSide()
        {
            Play(1, 1f);
            var first = NetServices.Instance.GetFreeObject("Myrmidon", 0, new Index(70, 40), Quaternion.identity).GetComponent<ObjectUpgrader>();
            var second = NetServices.Instance.GetFreeObject("Myrmidon", 0, new Index(72, 36), Quaternion.identity).GetComponent<ObjectStats>();
            var enemy = NetServices.Instance.GetFreeObject("Myrmidon", 1, new Index(40, 60), Quaternion.identity).GetComponent<ObjectStats>();

            var button = first.UpgradeButton.transform.position;
            Example.Program.Tap(button.x, button.z, button.y);

            // the first of its levels: 40 more health, 3 more damage
            Assert.Equal((440 + 40, 19 + 3), (first.GetComponent<ObjectStats>().Hp, first.GetComponent<ObjectStats>().MinDamage));
            Assert.Equal((440 + 40, 19 + 3), (second.Hp, second.MinDamage));
            Assert.Equal(19, enemy.MinDamage);
            Assert.Empty(Engine.Errors);
        }
        [Fact]
        public void TheBotAnswersThePlayersBuildingAndBuildsFromItsCoins()
        {
            Play(1, 1.5f);
            var economic = Object.FindObjectOfType<Economic>();
            var bot = CrossSettings.BattleSettings.Opponent.Units;
            Target[] Built() => InPlay(1).Where(t => t.IsBuilding && bot[NetServices.NameToKey(t.name)].UnitData.linkedKey != "").ToArray();
            int Price(Target building) => bot[NetServices.NameToKey(building.name)].UnitData.gold;

            // The player's Myrmidons are answered at once by ranged units: a Dryad Glade or a Spider Lair.
            NetServices.Instance.GetFreeObject("Spawning Pool", 0, new Index(74, 42), Quaternion.identity);
            var answer = Assert.Single(Built());
            Assert.Contains(NetServices.NameToKey(answer.name), new[] { "Dryad Glade", "Spider Lair" });
            Assert.Equal(300 - Price(answer), economic.CommandCoins[1]);

            economic.ChangeCommandCoins(1, 400);
            var next = Built().Single(t => t != answer);
            Assert.Equal(400 - Price(next), economic.CommandCoins[1]);
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void AnUltraEasyBotBuildsWhatCostsNoBattlePoints()
        {
            // six wins and a win rate of -3 make the bot UltraEasy
            Play(1, 1.5f, 6, -3);
            Object.FindObjectOfType<Economic>().ChangeCommandCoins(1, 1000);
            Assert.Contains(InPlay(1), t => t.IsBuilding && CrossSettings.BattleSettings.Opponent.Units[NetServices.NameToKey(t.name)].UnitData.linkedKey != "");
        }

        [Fact]
        public void TheTutorialBotRaisesItsBuildingsOnItsSchedule()
        {
            // played on its own: the player Naga, so StudyBot follows its Naga schedule of Nature buildings
            Play(5, 9.5f);
            Assert.Equal("Castle_NATURALS,Nature_Tower,Nature_Tower", Names(1));
            Engine.Run(1f);
            Assert.Equal("Castle_NATURALS,Nature_Tower,Nature_Tower,Treant Grove", Names(1).Replace(",Treant,Treant", ""));
            Assert.Empty(Engine.Errors);
        }
    }
}
