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
            var port = FreePort();
            server = Start("GameServer", port, "--urls", $"http://127.0.0.1:{port}");
            Environment.SetEnvironmentVariable("http_proxy", $"http://127.0.0.1:{port}");
        }

        public void Dispose() => Stop(server);

        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        // Starts the stand-in stubs/<name> and waits until it listens on the port.
        internal static Process Start(string name, int port, params string[] args)
        {
            // The tests run from tests/Game.Tests/bin/<configuration>/net10.0/; the stand-ins are built beside them.
            var output = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var dll = Path.Combine(output.FullName, $"../../../../../stubs/{name}/bin", output.Parent.Name, output.Name, name + ".dll");
            var info = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            info.ArgumentList.Add(Path.GetFullPath(dll));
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
