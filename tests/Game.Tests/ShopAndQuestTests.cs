using MainMenu.AdditionsToQuest;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    [Collection(nameof(GameServerFixture))]
    public class ShopAndQuestTests
    {
        const string FourWins = "{\"Statistic_CountOfWins\":4,\"Statistic_GameCount\":3}";

        [Fact]
        public void TheShopSellsAChestAndGoldForCrystalsAndRefusesWhatTheBalanceCannotPayOrTheStoreDidNotConfirm()
        {
            Menu.Start(FourWins);
            Menu.Click("Tabs/Shop");
            Menu.Click("Chests/0");
            Menu.Click("ShopPopup/Chest/Buy");
            Assert.Equal("\"Wooden chest\"", Menu.Seen("ChestOpening/Name"));
            Menu.Click("ChestOpening/Ok");
            Menu.Click("Gold/0");
            Menu.Click("ShopPopup/Gold/Buy");
            Assert.Equal(60, CoreMenu.userData.playerInfo.crystals);
            Assert.InRange(CoreMenu.userData.playerInfo.golds, 570, 590);

            Menu.Click("Gold/2");
            Assert.Equal("[buy_off] (button)", Menu.Seen("ShopPopup/Gold/Buy"));
            Menu.Click("ShopPopup/Gold/Buy");
            Assert.Equal(60, CoreMenu.userData.playerInfo.crystals);

            // Billing leaves a crystal pack unpaid and pending; the gold popup's Buy then sends it, and the server
            // credits nothing.
            Menu.Click("Gold/0");
            Menu.Click("Crystals/0");
            Menu.Click("ShopPopup/Gold/Buy");
            Assert.Equal(60, CoreMenu.userData.playerInfo.crystals);
        }

        [Fact]
        public void SpendingReadiesAQuestWhoseAwardIsClaimedOnce()
        {
            Menu.Start(FourWins);
            var badge = Menu.Seen("Tabs/Event/Badge/Count");
            Menu.Click("Tabs/Shop");
            Menu.Click("Chests/0");
            Menu.Click("ShopPopup/Chest/Buy");
            Menu.Click("ChestOpening/Ok");
            Assert.NotEqual(badge, Menu.Seen("Tabs/Event/Badge/Count"));

            Menu.Click("Tabs/Event");
            Menu.Click("Tab_2");
            Assert.Equal("[mark_reward]", Menu.Seen("Tab_2/Mark"));
            var golds = CoreMenu.userData.playerInfo.golds;
            Engine.Click(Example.Program.Find("Quest_0/Claim"));
            Menu.Click("Quest_0/Claim");
            Menu.Until(() => Menu.Find("Quest_0/Received") != null);
            Menu.Wait(1);

            Assert.Equal(golds + 100, CoreMenu.userData.playerInfo.golds);
            Assert.Equal(QuestStatus.Received, CoreMenu.questData.GetGroupQuest("UseCrystal").quests[0].Status);
            Assert.Equal("[received]", Menu.Seen("Quest_0/Received"));
        }
    }
}
