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
            var port = FreePort();
            // The server's catalogue, but a wooden chest opens in 3 s, so that a test sees one turn ready.
            var data = JsonNode.Parse(File.ReadAllText(Path.Combine(Built("GameServer"), "data.json")));
            data["chests"][0]["seconds"] = 3;
            catalogue = Path.GetTempFileName();
            File.WriteAllText(catalogue, data.ToJsonString());
            server = Start("GameServer", port, "--urls", $"http://127.0.0.1:{port}", "--data", catalogue);
            Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{port}");
        }

        public void Dispose()
        {
            Stop(server);
            File.Delete(catalogue);
        }

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // The folder stubs/<name> is built into: the tests run from tests/Game.Tests/bin/<configuration>/net10.0/,
        // and the stand-ins are built with the same configuration.
        static string Built(string name)
        {
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            return Path.GetFullPath(Path.Combine(output.FullName, $"../../../../../stubs/{name}/bin", output.Parent.Name, output.Name));
        }

        // Starts the stand-in stubs/<name> and waits until it listens on the port.
        internal static Process Start(string name, int port, params string[] args)
        {
            var dll = Path.Combine(Built(name), name + ".dll");
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(dll);
            foreach (var arg in args) info.ArgumentList.Add(arg);
            var process = Process.Start(info);
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            for (var tries = 0; ; tries++)
            {
                try { using (new TcpClient("127.0.0.1", port)) break; }
                catch (SocketException) when (tries < 300 && !process.HasExited) { Thread.Sleep(100); }
            }
            return process;
        }

        internal static void Stop(Process process)
        {
            process.Kill(true);
            process.WaitForExit();
            process.Dispose();
        }
    }

    [CollectionDefinition(nameof(GameServerFixture))]
    public sealed class GameServerCollection : ICollectionFixture<GameServerFixture> { }
}
