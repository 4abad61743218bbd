/*
 * Opens, pays for and buys chests in the main menu against the test server. Every test starts the
 * menu with FourWins, stored stats of four wins and three games, which is enough to show the shop
 * tab. It then clicks by path, reads what is shown with Seen, and waits with Wait or Until, as a
 * wooden chest's 3 s timer runs.
 */
using MainMenu.AdditionsToQuest;
using Xunit;

namespace Game.Tests
{
    // The tests' server opens a wooden chest in 3 s (GameServerFixture).
    [Collection(nameof(GameServerFixture))]
    public class ChestTests
    {
        const string FourWins = "{\"Statistic_CountOfWins\":4,\"Statistic_GameCount\":3}";

        [Fact]
        public void AnUnlockedChestCountsDownTurnsReadyInSessionAndOpensWithItsRewardsForTheQuest()
        {
            Menu.Start(FourWins);
            Menu.Click("ChestSlots/0");
            Menu.Click("Unlock");
            Menu.Click("ChestBox/Close");
            // An unlocked chest's slot shows it waiting, with a timer of 0 to 3 seconds.
            Assert.Equal("[slot_wait]", Menu.Seen("ChestSlots/0"));
            Assert.Matches("\"[0-3]sec.\"", Menu.Seen("ChestSlots/0/OpeningTime/Time"));

            Menu.Until(() => Menu.Seen("ChestSlots/0") == "[slot_ready]");
            Menu.Click("ChestSlots/0");

            Assert.Equal("\"Wooden chest\"", Menu.Seen("ChestOpening/Name"));
            Assert.Empty(CoreMenu.userData.chestInfo);
            // From the starting 300 gold, the chest's reward brings the player to between 320 and
            // 340.
            Assert.InRange(CoreMenu.userData.playerInfo.golds, 320, 340);
            // The opening counts for the wooden-chest quest.
            Menu.Until(() => CoreMenu.questData.GetGroupQuest("OpenWoodChest").quests[0].Status == QuestStatus.Ready);
        }

        [Fact]
        public void AChestWithoutCrystalsShowsNoCrystalPlateAfterOneWithCrystals()
        {
            Menu.Start(FourWins);
            UIManager.myAddress.OpenAwardsChest("Wood", "{\"golds\":30,\"crystal\":5}");
            Assert.Equal("\"+5\"", Menu.Seen("ChestOpening/Crystals/Value"));
            Menu.Click("ChestOpening/Ok");
            UIManager.myAddress.OpenAwardsChest("Wood", "{\"golds\":30}");

            // The second chest has no crystals, so the plate's value is cleared instead of left at
            // +5.
            Assert.Equal("", Menu.Seen("ChestOpening/Crystals/Value"));
        }

        [Fact]
        public void OpeningNowCostsThePriceThatFallsWithTheTimeLeft()
        {
            Menu.Start(FourWins);
            Menu.Click("ChestSlots/0");
            Menu.Click("Unlock");
            Menu.Wait(1.5f);
            Menu.Click("OpenNow");

            Assert.Empty(CoreMenu.userData.chestInfo);
            // From the starting 100 crystals, opening now with about 1.5 s left costs between 3
            // and 7.
            Assert.InRange(CoreMenu.userData.playerInfo.crystals, 93, 97);
            // The emptied slot's timer stops with it.
            Menu.Wait(0.5f);
            Assert.Empty(UnityStandIn.Engine.Errors);
        }

        [Fact]
        public void AnOpenNowRefusedForShortCrystalsLeavesTheChestToOpenWhenReady()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Shop");
            // These two shop purchases leave too few crystals to open the unlocked chest now.
            foreach (var chest in new[] { "Chests/2", "Chests/0" })
            {
                Menu.Click(chest);
                Menu.Click("ShopPopup/Chest/Buy");
                Menu.Click("ChestOpening/Ok");
            }
            Menu.Click("Tabs/Battle");
            Menu.Click("ChestSlots/0");
            Menu.Click("Unlock");
            Menu.Click("OpenNow");
            // The refused OpenNow leaves the chest in its slot.
            Assert.Single(CoreMenu.userData.chestInfo);

            Menu.Until(() => Menu.Seen("ChestSlots/0") == "[slot_ready]");
            Menu.Click("ChestSlots/0");
            Assert.Empty(CoreMenu.userData.chestInfo);
        }
    }
}
