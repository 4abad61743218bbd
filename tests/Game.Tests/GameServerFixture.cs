using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // Runs the game's HTTP server stand-in (built with the tests) on a free loopback port and points the
    // process's http_proxy at it, as example/run.sh does; stops it when the tests that use it are done.
    public sealed class GameServerFixture : IDisposable
    {
        readonly Process server;

        public GameServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The tests run from tests/Game.Tests/bin/<configuration>/net10.0/; the server is built beside them.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var dll = Path.Combine(output.FullName, "../../../../../stubs/GameServer/bin", output.Parent.Name, output.Name, "GameServer.dll");
            server = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.GetFullPath(dll), "--urls", $"http://127.0.0.1:{port}" },
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            server.BeginOutputReadLine();
            server.BeginErrorReadLine();
            for (var tries = 0; ; tries++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (tries < 300 && !server.HasExited) { Thread.Sleep(100); }
            }
            Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{port}");
        }

        public void Dispose()
        {
            server.Kill(true);
            server.WaitForExit();
            server.Dispose();
        }
    }

    [CollectionDefinition(nameof(GameServerFixture))]
    public sealed class GameServerCollection : ICollectionFixture<GameServerFixture> { }
}
