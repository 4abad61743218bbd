using System;
using System.IO;
using System.Linq;
using Assets._Scripts.All;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Object = UnityEngine.Object;
using Xunit;
using static Game.Tests.BattleCoreTests;

namespace Game.Tests
{
    [Collection(nameof(GameServerFixture))]
    public class BattleEndTests
    {
        static string Reply(RequestController.Request request, params Parametr[] parameters)
        {
            string reply = null;
            RequestController.Send(request, r => reply = r, parameters);
            Menu.Until(() => reply != null);
            return reply;
        }

        [Fact]
        public void DestroyingTheEnemyCastleWinsSendsTheResultKeepsTheRoomAndGoesBackToTheMenu()
        {
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", Directory.CreateTempSubdirectory().FullName);
            Engine.Reset();
            CrossSettings.BattleSettings = null;
            // the menu comes back as an empty scene here
            Engine.RegisterScene(0, "MainMenu", () => new GameObject("Menu"));
            Menu.RenewRequestHelper();
            Example.Scenes.Register();
            // As the menu does: the device is known to the server, which opens a room for a bot battle.
            Reply(RequestController.Request.PlayerInit);
            CrossSettings.RoomName = Boomlagoon.JSON.JSONObject.Parse(Reply(RequestController.Request.ConnectBot)).GetString("roomKey");
            SceneManager.LoadScene(1);
            Engine.Run(1f);
            Assert.Equal(CrossSettings.RoomName, PlayerPrefs.GetString("HashRoomKey"));

            var castle = InPlay(1).Single(t => t.name.Contains("Castle"));
            castle.Hp = 1000;
            Engine.Frame(0.1f);
            castle.Hp = 0;
            Engine.Run(4.5f);
            Assert.True(Example.Program.Find("UI/Win Panel").activeSelf);
            Engine.Run(3.5f);
            Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);

            // The server has the win: the reward, asked for by the kept room key, brings a chest.
            var reward = Boomlagoon.JSON.JSONObject.Parse(Reply(RequestController.Request.GetChest, new Parametr { Key = "roomKey", Value = PlayerPrefs.GetString("HashRoomKey") }));
            Assert.True(reward.ContainsKey("chestInfo"), reward.ToString());
            Assert.Empty(Engine.Errors);
        }
    }
}
