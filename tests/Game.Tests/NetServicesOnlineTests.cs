using System;
using System.Diagnostics;
using System.Threading;
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer.Sync;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    [Collection(nameof(PhotonRelayFixture))]
    public class NetServicesOnlineTests
    {
        readonly PhotonRelayFixture relay;

        public NetServicesOnlineTests(PhotonRelayFixture relay) { this.relay = relay; }

        [Fact]
        public void TheMainPlayerMakesTheRoomStartsWithTheOtherAndItsRpcsAndStateReachIt()
        {
            Engine.Reset();
            // as the menu leaves an earlier battle's network before the next
            PhotonNetwork.Disconnect();
            CrossSettings.RoomName = "room " + Guid.NewGuid();
            CrossSettings.BattleSettings = new GameSettings { Player = new PlayerDescriptor { IsMain = true } };
            PlayerDataHandler.Timespan = 0;
            NetServices services = null;
            Economic economic = null;
            Engine.Build(() =>
            {
                var net = new GameObject("NetServices");
                net.AddComponent<PhotonView>().viewID = 1;
                services = net.AddComponent<NetServices>();
                economic = net.AddComponent<Economic>();
                economic.CommandCoins = new[] { 300f, 300f };
                economic.CommandBattlePoints = new[] { 0f, 0f };
                economic.Settingses = new Economic.EconomicSettings[0];
            });
            var connects = 0;
            services.OnPlayerConnect += () => connects++;
            var synced = 0;
            economic.OnCristalCountUpdate += (command, count) => synced++;
            try
            {
                services.Init();
                Until(() => PhotonNetwork.room != null);
                Assert.Equal(1, PhotonNetwork.room.PlayerCount);
                Assert.Equal(0, connects);

                using (new EchoPlayer(relay.Port, CrossSettings.RoomName))
                {
                    Until(() => connects == 1);
                    // SetEcononic goes to the others by RPC; the echo brings it back, run by name with its arrays.
                    economic.ChangeCommandCoins(1, 200);
                    Until(() => synced == 2 && PlayerDataHandler.Timespan > 0);
                }
                Assert.Equal(new[] { 300f, 200f }, economic.CommandCoins);
                Assert.Equal(2, PhotonNetwork.room.PlayerCount);
                Assert.Empty(Engine.Errors);
            }
            finally { PhotonNetwork.Disconnect(); }
        }

        // Runs frames until the network's answers have come, or fails after ten seconds.
        static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "no answer from the relay");
                Engine.Frame(1f / 30f);
                Thread.Sleep(10);
            }
        }
    }
}
