using System;
using System.Diagnostics;
using System.Threading;
using Assets._Scripts.All;
using Assets._Scripts.Data;
using Assets._Scripts.Game;
using Assets._Scripts.Game.GamePlayer;
using Assets._Scripts.Game.GamePlayer.Sync;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// Shares one relay process across the collection, and xUnit runs a collection's tests one
    /// after another.
    /// </summary>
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
            // A unique name, so the EchoPlayer joins exactly the room this run makes on the shared
            // relay.
            CrossSettings.RoomName = "room " + Guid.NewGuid();
            // The game plays as the main player, the side whose Init is expected to make the room.
            CrossSettings.BattleSettings = new GameSettings { Player = new PlayerDescriptor { IsMain = true } };
            // Reset to 0 so that the wait below, which needs it above 0, shows a sync message
            // handled in this test.
            PlayerDataHandler.Timespan = 0;
            NetServices services = null;
            Economic economic = null;
            Engine.Build(() =>
            {
                var net = new GameObject("NetServices");
                // The view's id is set before NetServices and Economic are added to the same
                // object.
                net.AddComponent<PhotonView>().viewID = 1;
                services = net.AddComponent<NetServices>();
                economic = net.AddComponent<Economic>();
                // Both teams start at 300, so the later change to team 1 should read back as [300,
                // 200].
                economic.CommandCoins = new[] { 300f, 300f };
                economic.CommandBattlePoints = new[] { 0f, 0f };
                economic.Settingses = new Economic.EconomicSettings[0];
            });
            var connects = 0;
            services.OnPlayerConnect += () => connects++;
            var synced = 0;
            // Counts crystal-count updates; the test waits for two of them after the coin change.
            economic.OnCristalCountUpdate += (command, count) => synced++;
            try
            {
                services.Init();
                Until(() => PhotonNetwork.room != null);
                // Only the game is in the room and no other player has connected yet.
                Assert.Equal(1, PhotonNetwork.room.PlayerCount);
                Assert.Equal(0, connects);

                using (new EchoPlayer(relay.Port, CrossSettings.RoomName))
                {
                    Until(() => connects == 1);
                    // SetEcononic goes to the others by RPC; the echo brings it back, run by name with its arrays.
                    economic.ChangeCommandCoins(1, 200);
                    Until(() => synced == 2 && PlayerDataHandler.Timespan > 0);
                }
                // Team 0 keeps 300 and team 1 holds 200 after the echoed copy of the change has
                // also run.
                Assert.Equal(new[] { 300f, 200f }, economic.CommandCoins);
                Assert.Equal(2, PhotonNetwork.room.PlayerCount);
                Assert.Empty(Engine.Errors);
            }
            finally { PhotonNetwork.Disconnect(); }
        }

        // Runs frames until the network's answers have come, or fails after ten seconds.
        static void Until(Func<bool> done)
        {
            // The limit is real time, not game time, because the answers come over a loopback
            // socket; each pass plays one 1/30 s frame, then sleeps 10 ms.
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "no answer from the relay");
                Engine.Frame(1f / 30f);
                Thread.Sleep(10);
            }
        }
    }

    // What a unit's sync sends and what its copy on the other side does with what it gets, on one battle's units.
    [Collection(nameof(Battle))]
    public class ObjectSyncTests
    {
        /// <summary>
        /// Each test begins on a field whose units Battle.ClearField has killed and run off.
        /// </summary>
        public ObjectSyncTests() => Battle.ClearField();

        [Fact]
        public void AUnitsStateEntriesGoOutWithTheRestOfItsState()
        {
            var sync = Battle.Spawn("Myrmidon", 0, 82, 92).GetComponent<PlayerDataHandler>();
            // Registers every id from CommandId through UseEffects; the bound below counts these
            // as 13 entries.
            for (var state = ObjectStateId.CommandId; state <= ObjectStateId.UseEffects; state++) sync.RegistrateState(state, true);

            // header, team and health, then two bytes an entry
            Assert.InRange(sync.SendData(), 5 + 2 + 5 + 13 * 2, sync.Buffer.Length);
        }

        [Fact]
        public void ACopyMovingAlongOneAxisTurnsToItsWay()
        {
            var sync = Battle.Spawn("Myrmidon", 0, 82, 92).GetComponent<PlayerDataHandler>();
            var rotation = Quaternion.identity;
            sync.RegistrateEvent(ObjectStateId.Rotation, new Action<Quaternion>(r => rotation = r));
            // A hand-built message: one id byte, then two floats, with offset advancing past each
            // write.
            var data = new byte[16];
            var offset = 0;
            PlayerDataHandler.Serialize((byte)ObjectStateId.Velocity, data, ref offset);
            // Velocity (2, 0) moves along the x axis only, so the yaw it faces is atan2(2, 0) = 90
            // degrees.
            PlayerDataHandler.Serialize(2f, data, ref offset);
            PlayerDataHandler.Serialize(0f, data, ref offset);
            // Reads the message from offset 0, which fires the Rotation event registered above.
            sync.GetData(data, 0);

            Assert.Equal(90, rotation.eulerAngles.y, 1);
        }

        [Fact]
        public void ACopyTurnsToItsTargetAtOneRateHoweverOftenItsAttackRepeats()
        {
            var unit = Battle.Spawn("Myrmidon", 0, 82, 92);
            // as the copy on the other side, which only replays what it gets
            unit.GetComponent<BasicPlayerController>().enabled = false;
            var target = Battle.Spawn("Myrmidon", 1, 82, 96).GetComponent<PlayerDataHandler>().PhotonView.viewID;
            var data = new byte[16];
            var offset = 0;
            // A TargetId entry carries the enemy's int view id, so the copy learns its target only
            // from the data.
            PlayerDataHandler.Serialize((byte)ObjectStateId.TargetId, data, ref offset);
            PlayerDataHandler.Serialize(target, data, ref offset);
            unit.GetComponent<PlayerDataHandler>().GetData(data, 0);
            var attack = unit.GetComponent<ObjectAttackSync>();
            // Resets the facing to yaw 90 on each call, so both measurements start alike, and
            // returns the angle turned in one 1/30 s frame.
            float Turned()
            {
                unit.transform.rotation = Quaternion.Euler(0, 90, 0);
                var from = unit.transform.rotation;
                Engine.Frame(1f / 30f);
                return Quaternion.Angle(from, unit.transform.rotation);
            }

            attack.SetAttackVisibility(true);
            var once = Turned();
            // The unit turned, but by less than 45 degrees, so it rotates at a rate and does not
            // snap onto the target.
            Assert.InRange(once, 1, 45);
            attack.SetAttackVisibility(true);
            // A repeated attack turns the unit by the same angle, to one decimal place.
            Assert.Equal(once, Turned(), 1);
            attack.SetAttackVisibility(false);
        }
    }
}
