/*
 * Starts GameServer.dll from the test output folder under dotnet with a fixed port and seed, waits
 * for its first output line to report it listening, and kills it on Dispose.
 */
using System;
using System.Diagnostics;
using System.IO;

namespace Game.Tests
{
    // The stand-in game server on 127.0.0.1:7000, the entry of the login screen's server list.
    public sealed class ServerProcess : IDisposable
    {
        readonly Process process;

        public ServerProcess()
        {
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "GameServer.dll") + " --port 7000 --seed 18");
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            process = Process.Start(info);
            // Blocks until the server prints a line; null means its output ended before any line
            // came.
            string line = process.StandardOutput.ReadLine();
            if (line == null || !line.StartsWith("GameServer listening"))
                throw new Exception("The game server did not start: " + line);
        }

        public void Dispose()
        {
            process.Kill();
            process.WaitForExit();
        }
    }
}
