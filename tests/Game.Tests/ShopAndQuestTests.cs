using System.Linq;
using MainMenu.AdditionsToQuest;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shares the game-server process with the other tests in the collection.
    /// </summary>
    [Collection(nameof(GameServerFixture))]
    public class ShopAndQuestTests
    {
        /// <summary>
        /// The PlayerPrefs.json content each test starts from.
        /// </summary>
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
            // After the chest and the first gold pack, 60 crystals remain; the gold amount is
            // checked only within a range.
            Assert.Equal(60, CoreMenu.userData.playerInfo.crystals);
            Assert.InRange(CoreMenu.userData.playerInfo.golds, 570, 590);

            Menu.Click("Gold/2");
            // The dearer pack's Buy is shown in its off state, and tapping it leaves the crystals
            // at 60.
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
            // Read before the purchase so that the badge can be seen to change once spending
            // updates quest progress.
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
            // A tap that does not wait for the reply, followed by a second tap through Menu.Click:
            // two claims, yet the gold rises by exactly 100.
            Engine.Click(Example.Program.Find("Quest_0/Claim"));
            Menu.Click("Quest_0/Claim");
            Menu.Until(() => Menu.Find("Quest_0/Received") != null);
            Menu.Wait(1);

            Assert.Equal(golds + 100, CoreMenu.userData.playerInfo.golds);
            Assert.Equal(QuestStatus.Received, CoreMenu.questData.GetGroupQuest("UseCrystal").quests[0].Status);
            Assert.Equal("[received]", Menu.Seen("Quest_0/Received"));
        }

        [Fact]
        public void TwoProgressRepliesThatBothReadyAQuestCountItOnce()
        {
            Menu.Start(FourWins);
            // Read first, so that the count after the two replies can be compared with it.
            var carriedOut = QuestDescription.CarriedOut;
            // Two spends of 20, each reported on its own; both replies mark the quest ready, yet
            // CarriedOut must rise by only 1.
            QuestData.AddSpendCrystal(20);
            QuestData.AddSpendCrystal(20);
            Menu.Wait(0.5f);
            Menu.Until(() => Engine.RequestsInFlight == 0);

            Assert.Equal(QuestStatus.Ready, CoreMenu.questData.GetGroupQuest("UseCrystal").quests[0].Status);
            Assert.Equal(carriedOut + 1, QuestDescription.CarriedOut);
        }

        [Fact]
        public void QuestsAfterOneOfAnUnknownGroupLoadAndAGroupOfElevenShowsThemAll()
        {
            Menu.Start(FourWins);
            string Quest(int id, string group) => $"{{\"questId\":{id},\"name\":\"Quest_{group}_1\",\"progressCount\":0,\"taskCount\":{id}," +
                $"\"status\":\"new\",\"type\":\"daily\",\"position\":{id},\"group\":\"{group}\",\"awardsInfo\":[]}}";
            // Quest 0 is in group WinBlindfolded, then ids 1 to 11 are in UseGold, with taskCount
            // and position equal to the id.
            var daily = new[] { Quest(0, "WinBlindfolded") }.Concat(Enumerable.Range(1, 11).Select(id => Quest(id, "UseGold")));
            CoreMenu.questData = new QuestData("{\"daily\":[" + string.Join(",", daily) + "]}");
            Assert.Equal(11, CoreMenu.questData.GetGroupQuest("UseGold").quests.Count);

            Menu.Click("Tabs/Event");
            // Rows are numbered from 0, so Quest_10 is the eleventh UseGold quest on the page.
            Assert.NotNull(Menu.Find("Quest_10/Text"));
        }
    }
}
