/*
 * Plays the battle page's search against the game server. Under five wins a search meets a trainer
 * bot and loads the offline battle; from five wins it queues on the server and polls until it is
 * paired. Traffic reads the byte count that RequestController keeps in a private field, so that a
 * test can prove no poll was sent. A stopped search can leave a turn waiting on the server, so
 * those tests end with PairTheTurnLeftWaiting, which sends as a second device through the
 * UNITY_DEVICE_ID variable and takes that turn. The last test checks that public unit levels
 * survive conversion to a colour and level and back.
 */
using System;
using System.Reflection;
using Assets._Scripts.All;
using Assets._Scripts.Game.Ui;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    [Collection(nameof(GameServerFixture))]
    public class BattlePageTests
    {
        [Fact]
        public void UnderFiveWinsASearchMeetsATrainerBotAndLoadsTheBotBattle()
        {
            Menu.Start("{\"Statistic_CountOfWins\":2,\"Statistic_GameCount\":3}");
            Menu.Click("Search", 0.3f);

            // Two wins lead to a trainer bot, whose name is shown on the loading screen.
            Assert.Equal("\"Trainer 3\"", Menu.Seen("LoadingBattel/Versus/Fighter2/Name"));
            Menu.Until(() => SceneManager.GetActiveScene().name == "Battle" && GameUiController.Instance != null);
            // PlayerPrefs keeps the trainer's race as an int, and the battle is played against
            // that race.
            Assert.Equal(PlayerPrefs.GetInt("trainer_bot"), (int)CrossSettings.BattleSettings.Opponent.Race);
            Assert.NotEqual(UserData.RaceType.Human, CrossSettings.BattleSettings.Opponent.Race);
        }

        [Fact]
        public void FromFiveWinsAStopWhileQueuedEndsThePollingAndLeavingThePageWhileQueuedOpensTheOther()
        {
            Menu.Start("{\"Statistic_CountOfWins\":5,\"Statistic_GameCount\":3}");
            // The first press starts the search, and the second press stops it again.
            Menu.Click("Search");
            Menu.Click("Search");

            Assert.Equal("\"START\"", Menu.Seen("Battle/Search/Label"));
            // If the byte count is unchanged after three seconds, the stopped search sent no more
            // polls.
            var before = Traffic();
            Menu.Wait(3f);
            Assert.Equal(before, Traffic());

            Menu.Click("Search");
            Menu.Click("Tabs/Map");
            Assert.Equal("[tab_selected]", Menu.Seen("Tabs/Map/Selected"));
            // While the map tab is open, the battle page's Search button is not shown.
            Assert.Equal("", Menu.Seen("Battle/Search"));
            PairTheTurnLeftWaiting();
        }

        [Fact]
        public void ASearchStoppedBeforeTheServerAnswersStartsNoBattleAndNoPolling()
        {
            Menu.Start("{\"Statistic_CountOfWins\":2,\"Statistic_GameCount\":3}");
            // This press is stopped at once, before the server has answered, and the two seconds
            // after it must load no battle.
            Menu.Click("Search", 0f);
            Menu.Click("Search", 2f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
            Assert.Equal("\"START\"", Menu.Seen("Battle/Search/Label"));

            // The same early stop, this time for a search that queues on the server.
            Menu.Start("{\"Statistic_CountOfWins\":5,\"Statistic_GameCount\":3}");
            Menu.Click("Search", 0f);
            Menu.Click("Search");
            var before = Traffic();
            Menu.Wait(1f);
            Assert.Equal(before, Traffic());
            PairTheTurnLeftWaiting();
        }

        // The bytes RequestController has sent and received: no poll adds to them.
        static object Traffic() => typeof(RequestController).GetNestedType("Help", BindingFlags.NonPublic)
            .GetField("allByte", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(RequestController.Helper);

        [Fact]
        public void AfterPreparationABreakRequeuesWithTheStopButtonWorking()
        {
            Menu.Start("{\"Statistic_CountOfWins\":5,\"Statistic_GameCount\":3}");
            Menu.Click("Search", 0f);
            Menu.Until(() => Menu.Seen("Battle/Status/Text").StartsWith("\"Searching"));
            // Before the first poll the server prepares the battle, then breaks it: queueing again as this device
            // drops the polled turn.
            UnityEngine.Object.FindObjectOfType<BattlePage>().WaitQueueResponse("{\"status\":\"prepare\"}");
            RequestController.Send(RequestController.Request.QueueAdd, null, new Parametr { Key = "raceId", Value = "1" });
            // The button first shows Found and cannot be pressed, then comes back as a live Search
            // button labelled STOP.
            Menu.Until(() => Menu.Seen("Battle/Search") == "[search_Found] (button, off)");
            Menu.Until(() => Menu.Seen("Battle/Search/Label") == "\"STOP\"");
            Assert.Equal("[search_Search] (button)", Menu.Seen("Battle/Search"));

            Menu.Click("Search");
            Assert.Equal("\"START\"", Menu.Seen("Battle/Search/Label"));
            PairTheTurnLeftWaiting();
        }

        // Another device queues and polls once, so the server pairs it with the turn that a stopped search left
        // waiting there, which no later search then meets.
        static void PairTheTurnLeftWaiting()
        {
            // A single reply is shared by the three calls, and it is cleared before each call so
            // that Until waits for that call's answer.
            string reply = null;
            void AsTaker(RequestController.Request request, params Parametr[] parameters)
            {
                reply = null;
                AsDevice("taker-", () => RequestController.Send(request, r => reply = r, parameters));
                Menu.Until(() => reply != null);
            }
            AsTaker(RequestController.Request.PlayerInit);
            AsTaker(RequestController.Request.QueueAdd, new Parametr { Key = "raceId", Value = "1" });
            // The turnKey comes from the QueueAdd reply. A "ready" reply to the poll means the
            // taker was paired with the turn left waiting.
            AsTaker(RequestController.Request.WaitQueue, new Parametr { Key = "turnKey", Value = Boomlagoon.JSON.JSONObject.Parse(reply).GetString("turnKey") });
            Assert.Contains("\"ready\"", reply);
        }

        // Sends as another device, whose id is the player's with the prefix.
        static void AsDevice(string prefix, Action send)
        {
            var player = Environment.GetEnvironmentVariable("UNITY_DEVICE_ID");
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", prefix + player);
            // The player's own id is put back once send returns, before the reply is awaited.
            send();
            Environment.SetEnvironmentVariable("UNITY_DEVICE_ID", player);
        }

        [Fact]
        public void FromFiveWinsASearchQueuesUntilTheServerPairsItWithAnotherPlayer()
        {
            Menu.Start("{\"Statistic_CountOfWins\":6,\"Statistic_GameCount\":3}");
            Menu.Click("Search");
            Assert.StartsWith("\"Searching", Menu.Seen("Battle/Status/Text"));

            // Another device joins the queue with Nature; the player's next poll finds the match.
            AsDevice("other-", () => RequestController.Send(RequestController.Request.PlayerInit, reply => AsDevice("other-", () =>
                RequestController.Send(RequestController.Request.QueueAdd, null, new Parametr { Key = "raceId", Value = "2" }))));

            Menu.Until(() => SceneManager.GetActiveScene().name == "Online Battle");
            Assert.Equal(UserData.RaceType.Nature, CrossSettings.BattleSettings.Opponent.Race);
            // Pairing with another player also brings a room name of 32 characters.
            Assert.Equal(32, CrossSettings.RoomName.Length);
        }

        [Fact]
        public void BackFromAWonBattleTheRewardCountsTheWinAndTheBattleQuestsAndASurrenderOnlyItsGold()
        {
            // With one win, a finished battle is counted as the second.
            Menu.Start("{\"Statistic_CountOfWins\":1,\"Statistic_GameCount\":3}");
            Menu.Click("Search");
            Menu.Until(() => GameUiController.Instance != null);
            Menu.Wait(0.5f);
            // Ends the battle through the settings panel, and the reward screen then shows a chest
            // and a +25 rating.
            GameUiController.Instance.SettingsPanel.LightFinish();
            Menu.Until(() => Menu.Find("EndTheFight/Ok") != null);

            Assert.Equal("\"Wooden chest\"", Menu.Seen("EndTheFight/Chest/Name"));
            Assert.Equal("", Menu.Seen("Preloader/Progress"));
            Assert.Equal("\"<color=#97ED28FF>+25</color>\"", Menu.Seen("EndTheFight/Rating"));
            Assert.Equal(2, PlayerPrefs.GetInt("Statistic_CountOfWins"));
            Assert.Equal(2, CoreMenu.userData.chestInfo.Count);
            // The room key is gone once the reward has come back.
            Assert.False(PlayerPrefs.HasKey("HashRoomKey"));
            var quest = CoreMenu.questData.GetGroupQuest("WinBattleCounts");
            Menu.Until(() => quest.quests[0].Status == MainMenu.AdditionsToQuest.QuestStatus.InProgress);

            // The second battle is surrendered: it earns 10 gold, no chest and no extra win, and
            // the quest stays at the progress of one.
            Menu.Click("EndTheFight/Ok");
            Menu.Click("Search");
            Menu.Until(() => GameUiController.Instance != null);
            Menu.Wait(0.5f);
            Menu.Click("Settings Button");
            Menu.Click("Surrender Button");
            Menu.Until(() => Menu.Find("EndTheFight/Ok") != null);

            Assert.Equal("\"+10\"", Menu.Seen("EndTheFight/Golds/Value"));
            Assert.Equal("", Menu.Seen("EndTheFight/Chest"));
            Assert.Equal(2, PlayerPrefs.GetInt("Statistic_CountOfWins"));
            Assert.Equal(1, quest.CurrentProgress);
        }

        [Fact]
        public void PublicLevelsConvertToTheColourAndLevelThatConvertBack()
        {
            // Every public level from 1 to 33 comes back unchanged after conversion to a colour
            // and a level within that colour.
            for (var level = 1; level <= 33; level++)
                Assert.Equal(level, LvlUnitGame.ConvertLevel(LvlUnitGame.ConvertLvlToColor(level), LvlUnitGame.ConvertLvlToLvl(level)));
            Assert.Equal((UserData.ColorType.White, 3), (LvlUnitGame.ConvertLvlToColor(3), LvlUnitGame.ConvertLvlToLvl(3)));
            // Level 4 is Green 1, so White covers levels 1 to 3, and level 33 is Red 8.
            Assert.Equal((UserData.ColorType.Green, 1), (LvlUnitGame.ConvertLvlToColor(4), LvlUnitGame.ConvertLvlToLvl(4)));
            Assert.Equal((UserData.ColorType.Red, 8), (LvlUnitGame.ConvertLvlToColor(33), LvlUnitGame.ConvertLvlToLvl(33)));
        }
    }
}
