using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Game.Tests
{
    // Runs the game's HTTP server stand-in (built with the tests) on a free loopback port and points the
    // process's http_proxy at it, as example/run.sh does; stops it when the tests that use it are done.
    public sealed class GameServerFixture : IDisposable
    {
        readonly Process server;
        readonly string catalogue;

        public GameServerFixture()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            // The tests run from tests/Game.Tests/bin/<configuration>/net10.0/; the server is built beside them.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var dll = Path.Combine(output.FullName, "../../../../../stubs/GameServer/bin", output.Parent.Name, output.Name, "GameServer.dll");
            // The server's catalogue, but a wooden chest opens in 3 s, so that a test sees one turn ready.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Path.GetDirectoryName(dll), "data.json")));
            data["chests"][0]["seconds"] = 3;
            catalogue = Path.GetTempFileName();
            File.WriteAllText(catalogue, data.ToJsonString());
            server = Process.Start(new ProcessStartInfo("dotnet")
            {
                ArgumentList = { Path.GetFullPath(dll), "--urls", $"http://127.0.0.1:{port}", "--data", catalogue },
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
            File.Delete(catalogue);
        }
    }

    [CollectionDefinition(nameof(GameServerFixture))]
    public sealed class GameServerCollection : ICollectionFixture<GameServerFixture> { }
}
