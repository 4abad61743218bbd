using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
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
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
            Engine.Reset();
            CoreMenu.userData = null;
            CoreMenu.shopData = null;
            CoreMenu.questData = null;
            Example.Scenes.Register();
            SceneManager.LoadScene("MainMenu");

            // The replies come over HTTP, so the frames run in real time until the chain's last one is in.
            var clock = Stopwatch.StartNew();
            while (CoreMenu.questData == null && clock.Elapsed < TimeSpan.FromSeconds(20))
            {
                Engine.Frame(1f / 30f);
                Thread.Sleep(5);
            }

            // A new device gets the start values of the server's catalogue (stubs/GameServer/data.json).
            var player = CoreMenu.userData.playerInfo;
            Assert.Equal((300, 100, 30), (player.golds, player.crystals, player.talismans));
            Assert.Equal(UserData.RaceType.Human, CoreMenu.CurrentRace);
            Assert.Equal(6, CoreMenu.userData.GetUnits(UserData.RaceType.Naga).Count);
            Assert.Equal("Wood new", string.Join(",", CoreMenu.userData.chestInfo.Select(c => c.chestName + " " + c.status)));
            Assert.Equal(new[] { "Wood", "Silver", "Gold" }, CoreMenu.shopData.chests.Select(c => c.Name));
            Assert.Equal(new[] { 250, 700, 1500 }, CoreMenu.shopData.golds.Select(g => g.Reward));
            Assert.Equal(6, CoreMenu.questData.GetAllGroupQuest().Count);
            Assert.Equal(2, CoreMenu.questData.GetGroupQuest("UseGold").quests.Count);
            // Then the first launch opens the map and counts itself.
            Assert.Equal(1, PlayerPrefs.GetInt("Statistic_GameCount"));
            Assert.Empty(Engine.Errors);
        }
    }
}
