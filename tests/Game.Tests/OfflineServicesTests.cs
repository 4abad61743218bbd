/*
 * Checks that OfflineServices does not start the offline game inside Init but on the frames that
 * follow. Over a second of frames it must start the game exactly once, be NetServices.Instance,
 * and leave a one-player room.
 */
using Assets._Scripts.Game;
using Assets._Scripts.Game.OfflineMod;
using UnityEngine;
using UnityStandIn;
using Xunit;

namespace Game.Tests
{
    public class OfflineServicesTests
    {
        [Fact]
        public void InitStartsTheOfflineGameOnceOnTheFrameLoop()
        {
            Engine.Reset();
            OfflineServices services = null;
            Engine.Build(() =>
            {
                var net = new GameObject("NetServices");
                net.AddComponent<PhotonView>();
                net.AddComponent<Settings>();
                services = net.AddComponent<OfflineServices>();
            });
            var starts = 0;
            services.OnStartGame += () => starts++;

            services.Init();
            // Nothing has started yet; the start waits for the frame loop that Engine.Run plays.
            Assert.Equal(0, starts);
            Engine.Run(1f);

            // Settings' Awake and Init both switch offline mode on; the room is made and the game started once.
            Assert.Equal(1, starts);
            Assert.Same(services, NetServices.Instance);
            Assert.Equal(1, PhotonNetwork.room.PlayerCount);
            Assert.Empty(Engine.Errors);
        }
    }
}
