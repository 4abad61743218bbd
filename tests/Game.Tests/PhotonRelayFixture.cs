using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // Runs the Photon cloud's stand-in, stubs/PhotonRelay (built with the tests), on a free loopback port and
    // points the process's PHOTON_RELAY_ADDRESS at it, as example/run.sh does.
    public sealed class PhotonRelayFixture : IDisposable
    {
        readonly Process relay;
        internal readonly int Port = GameServerFixture.FreePort();

        public PhotonRelayFixture()
        {
            Environment.SetEnvironmentVariable("PHOTON_RELAY_ADDRESS", "127.0.0.1:" + Port);
            relay = GameServerFixture.Start("PhotonRelay", Port);
        }

        public void Dispose() => GameServerFixture.Stop(relay);
    }

    [CollectionDefinition(nameof(PhotonRelayFixture))]
    public sealed class PhotonRelayCollection : ICollectionFixture<PhotonRelayFixture> { }

    // The other player of an online battle as the relay sees it: it joins the room and sends what it gets
    // back to the room (the relay's frames: 2 JoinRoom(name); 5 Event(sender, time, payload) in, 3 Send(others,
    // no cache, key, payload) out), so the game's own messages come back to the game.
    sealed class EchoPlayer : IDisposable
    {
        readonly TcpClient client;

        internal EchoPlayer(int port, string room)
        {
            client = new TcpClient("127.0.0.1", port);
            var stream = client.GetStream();
            Write(stream, w => { w.Write((byte)2); w.Write(room); });
            new Thread(() =>
            {
                try
                {
                    var reader = new BinaryReader(stream);
                    while (true)
                    {
                        var frame = reader.ReadBytes(reader.ReadInt32());
                        if (frame[0] == 5) Write(stream, w => { w.Write((byte)3); w.Write((byte)0); w.Write((byte)0); w.Write(0); w.Write(frame, 13, frame.Length - 13); });
                    }
                }
                catch (Exception e) when (e is IOException || e is ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        static void Write(Stream stream, Action<BinaryWriter> body)
        {
            var frame = new MemoryStream();
            var w = new BinaryWriter(frame);
            w.Write(0);
            body(w);
            w.Seek(0, SeekOrigin.Begin);
            w.Write((int)frame.Length - 4);
            stream.Write(frame.ToArray());
        }

        public void Dispose() => client.Close();
    }
}
