using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;

namespace Game.Tests
{
    // The game started the way a player starts it (host/, its own data folder), driven through its prompt.
    public sealed class GameHost : IDisposable
    {
        /// <summary>
        /// The game prints this after every command; Wait uses it to tell where a command's output
        /// ends.
        /// </summary>
        const string Prompt = "starfall> ";
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();
        /// <summary>
        /// Offset into output up to which Wait has already returned text.
        /// </summary>
        int read;

        public string DataDir { get; private set; }

        public string Output { get { lock (output) return output.ToString(); } }

        // args: more command-line arguments for the host, e.g. "--patch URL".
        public GameHost(string dataDir = null, string args = "")
        {
            DataDir = dataDir ?? NewDataDir();
            // Runs Host.dll from the test output folder; extra arguments follow after a space.
            ProcessStartInfo info = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll") + " " + args);
            info.WorkingDirectory = AppContext.BaseDirectory;
            info.RedirectStandardInput = true;
            info.RedirectStandardOutput = true;
            info.UseShellExecute = false;
            // Each game gets its own data folder, so tests never share saves.
            info.Environment["GAME_DATA_DIR"] = DataDir;
            process = Process.Start(info);
            // A background thread, so a still-reading pump does not keep the test run alive.
            new Thread(Pump) { IsBackground = true }.Start();
            // The constructor returns only once the game waits for its first command.
            Wait();
        }

        public static string NewDataDir()
        {
            // "N" gives 32 hex digits without hyphens, making the folder unique per call.
            string dir = Path.Combine(Path.GetTempPath(), "starfall-test-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // Raw reads: a StreamReader may wait for a full buffer while the game waits for its next command.
        void Pump()
        {
            // The decoder keeps a multi-byte UTF-8 sequence that is split between two reads, so
            // Korean text is not garbled at a 4096-byte boundary.
            Decoder decoder = Encoding.UTF8.GetDecoder();
            byte[] bytes = new byte[4096];
            char[] chars = new char[4096];
            int n;
            while ((n = process.StandardOutput.BaseStream.Read(bytes, 0, bytes.Length)) > 0)
            {
                // UTF-8 yields at most one char per byte, so a chars buffer the size of bytes is
                // enough.
                int c = decoder.GetChars(bytes, 0, n, chars, 0);
                lock (output) output.Append(chars, 0, c);
            }
        }

        // What the game printed until it asked for the next command (or ended).
        string Wait()
        {
            // The limit is 60 s of wall-clock time, not game time.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end)
            {
                lock (output)
                {
                    string text = output.ToString(read, output.Length - read);
                    // Once the process has exited, whatever is left is returned without a prompt.
                    if (text.EndsWith(Prompt) || (process.HasExited && text == output.ToString(read, output.Length - read)))
                    {
                        read = output.Length;
                        // Any "Exception:" in the output fails the test, with that output
                        // attached.
                        if (text.Contains("Exception:")) throw new Exception("The game threw:\n" + text);
                        return text.EndsWith(Prompt) ? text.Substring(0, text.Length - Prompt.Length) : text;
                    }
                }
                if (process.HasExited) Thread.Sleep(100);
                Thread.Sleep(5);
            }
            throw new TimeoutException("No prompt from the game:\n" + Output);
        }

        public string Do(string command)
        {
            // Flush so the command reaches the game before waiting for its reply.
            process.StandardInput.WriteLine(command);
            process.StandardInput.Flush();
            return Wait();
        }

        public string Show() { return Do("show"); }

        // The hp a player's HUD shows ("Player1" or "Player2").
        public static int Hp(string screen, string player)
        {
            // A screen without that hpText line leaves the group empty, and int.Parse throws.
            return int.Parse(System.Text.RegularExpressions.Regex.Match(screen, "BattleMainHudUI/" + player + "/hpText \"(\\d+)\"").Groups[1].Value);
        }

        // The wild dog's attack on the screen: "1_l" of attack_1_l, the side its last letter.
        static string EnemyAttack(string screen)
        {
            string[] parts = screen.Split("Enemy/WildDog/Model [animation attack_");
            // The three characters after "attack_" are digit, underscore and side. null means no
            // attack is on screen.
            return parts.Length > 1 ? parts[1].Substring(0, 3) : null;
        }

        // Watches the wild dog frame by frame until it starts an attack, then after the wait taps the guard on its side (or the next side);
        // the screen 0.6 seconds later.
        public string Guard(string seconds, bool wrongSide)
        {
            string screen = Show(), last = EnemyAttack(screen);
            // Steps one frame (0.016 s) at a time until a new attack appears, for at most 900
            // frames, about 14.4 s. If none appears, EnemyAttack stays null and the indexing below
            // throws.
            for (int i = 0; i < 900 && (EnemyAttack(screen) == null || EnemyAttack(screen) == last); i++)
            {
                last = EnemyAttack(screen);
                Do("wait 0.016");
                screen = Show();
            }
            // l, m and r map to 0, 1 and 2, matching the touch points 100, 640 and 1180.
            int side = "lmr".IndexOf(EnemyAttack(screen)[2]);
            // The wrong side is the next one: r (2) becomes (2+1)%3 = 0, the left point 100.
            string x = new[] { "100", "640", "1180" }[wrongSide ? (side + 1) % 3 : side];
            Do("wait " + seconds);
            Do("touch " + x + " 300 down");
            Do("touch " + x + " 300 up");
            Do("wait 0.6");
            return Show();
        }

        // Waits (at most a minute of game time) until the screen shows the text.
        public string Until(string text)
        {
            string screen = Show();
            // 120 steps of 0.5 s give the minute of game time.
            for (int i = 0; i < 120 && !screen.Contains(text); i++)
            {
                Do("wait 0.5");
                screen = Show();
            }
            Xunit.Assert.Contains(text, screen);
            return screen;
        }

        // A long wait in steps of ten seconds, so that a slow machine is not taken for a hung game.
        public string Elapse(int seconds)
        {
            StringBuilder log = new StringBuilder();
            // Example: 25 seconds becomes waits of 10, 10 and 5.
            for (int s = 0; s < seconds; s += 10)
                log.Append(Do("wait " + Math.Min(10, seconds - s)));
            return log.ToString();
        }

        /// <summary>
        /// This blocks for up to 5 s while waiting for the exit.
        /// </summary>
        public bool HasExited { get { return process.WaitForExit(5000); } }

        public void Dispose()
        {
            if (!process.HasExited)
            {
                // Writing fails with IOException if the game already closed its input.
                try { process.StandardInput.WriteLine("quit"); process.StandardInput.Close(); } catch (IOException) { }
                // The game is killed only if it has not quit within 5 s.
                if (!process.WaitForExit(5000)) process.Kill();
            }
        }
    }
}
