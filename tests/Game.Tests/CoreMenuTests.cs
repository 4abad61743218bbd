/*
 * Starts the main menu against the test server and checks what the menu loads and shows. It covers
 * the start profile, the shop and quest catalogues, the tab chosen at launch, the version gate,
 * the text language, tab navigation and picking a race. Menu.Start takes stored stats as JSON, a
 * version and a system language. The stored game count decides which tab opens and goes up by one
 * on each launch. Four wins are needed before the shop tab exists.
 */
using System.Linq;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    [Collection(nameof(GameServerFixture))]
    public class CoreMenuTests
    {
        [Fact]
        public void StartPassesTheVersionCheckAndLoadsTheProfileShopAndQuestsFromTheServer()
        {
            Menu.Start();

            // A new device gets the start values of the server's catalogue (stubs/GameServer/data.json).
            var player = CoreMenu.userData.playerInfo;
            // Gold, crystals and talismans of a new player: 300, 100 and 30.
            Assert.Equal((300, 100, 30), (player.golds, player.crystals, player.talismans));
            Assert.Equal(UserData.RaceType.Human, CoreMenu.CurrentRace);
            Assert.Equal(6, CoreMenu.userData.GetUnits(UserData.RaceType.Naga).Count);
            // A new player holds one wooden chest, whose status is "new".
            Assert.Equal("Wood new", string.Join(",", CoreMenu.userData.chestInfo.Select(c => c.chestName + " " + c.status)));
            Assert.Equal(new[] { "Wood", "Silver", "Gold" }, CoreMenu.shopData.chests.Select(c => c.Name));
            Assert.Equal(new[] { 250, 700, 1500 }, CoreMenu.shopData.golds.Select(g => g.Reward));
            Assert.Equal(7, CoreMenu.questData.GetAllGroupQuest().Count);
            Assert.Equal(2, CoreMenu.questData.GetGroupQuest("UseGold").quests.Count);
            // Then the first launch opens the map, counts itself, and locks the tabs of a player under four wins.
            Assert.Equal("[tab_selected]", Menu.Seen("Tabs/Map/Selected"));
            // The game count goes from nothing to 1 on the first launch.
            Assert.Equal(1, PlayerPrefs.GetInt("Statistic_GameCount"));
            // Under four wins the shop tab is not shown at all.
            Assert.Null(Menu.Find("Tabs/Shop"));
            Assert.Empty(Engine.Errors);
        }

        [Fact]
        public void LaterLaunchesOpenTheBattlePageAndAnOldVersionOnlyOffersTheStore()
        {
            // A stored count of 3 becomes 4, and a launch after the first opens the battle page.
            Menu.Start("{\"Statistic_GameCount\":3}");
            Assert.Equal("[tab_selected]", Menu.Seen("Tabs/Battle/Selected"));
            Assert.Equal(4, PlayerPrefs.GetInt("Statistic_GameCount"));

            // With version 0.9 the start stops before the quests load and shows a dialog that
            // offers the update.
            Menu.Start(version: "0.9");
            Assert.Null(CoreMenu.questData);
            Assert.Contains("Update", AndroidDialogs.Current);
        }

        [Fact]
        public void TextsAreRussianOnAUkrainianSystem()
        {
            // A Ukrainian system language gets the Russian texts.
            Menu.Start(language: "Ukrainian");
            Menu.Click("Map/Nature");

            Assert.Contains("Лес", Menu.Seen("Description/Text"));
        }

        [Fact]
        public void TabsOpenTheirPagesAndTheHeaderOpensTheShopForAPlayerOfFourWins()
        {
            Menu.Start("{\"Statistic_CountOfWins\":4,\"Statistic_GameCount\":3}");

            Menu.Click("Tabs/Event");
            Assert.Contains("Spend gold", Menu.Seen("Event/Heading"));
            Menu.Click("Tabs/Barrack");
            Assert.Equal("[Footman]", Menu.Seen("Units/0/Card/Unit"));
            // The header's add-crystals button switches to the shop, whose first crystal offer
            // gives 100.
            Menu.Click("Crystals/Add");
            Assert.Equal("[tab_selected]", Menu.Seen("Tabs/Shop/Selected"));
            Assert.Equal("\"100\"", Menu.Seen("Crystals/0/Reward"));
        }

        [Fact]
        public void PickingARaceOnTheMapSetsItOnTheServerAndLeadsTheTutorialToTheBattlePage()
        {
            Menu.Start();
            Menu.Click("Map/Naga");
            Menu.Click("Select");

            Assert.Equal(UserData.RaceType.Naga, CoreMenu.CurrentRace);
            Assert.Equal("\"Naga\"", Menu.Seen("Battle/Race/Name"));
            Assert.Equal("[hint_start]", Menu.Seen("Battle/Tutorial"));
            string reply = null;
            // Reads the player back from the server to check that the pick was stored there; there
            // Naga is raceId 3.
            RequestController.Send(RequestController.Request.PlayerInit, s => reply = s);
            Menu.Until(() => reply != null);
            Assert.Contains("\"raceId\":3", reply);
        }
    }
}
