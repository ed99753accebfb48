/*
 * Starts PWDiscordRestarter with a script named PWDiscord.exe, first on PATH, that appends its
 * arguments to starts.txt. It checks the arguments, that the helper is started again after it
 * ends, and that Dispose holds whether the script is running or has just ended.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nito.AsyncEx;
using PWClientFake;
using Xunit;

namespace PWClient.Tests
{
    public class PWDiscordRestarterTests
    {
        [Fact]
        public void StartsTheHelperWithBothIdsAndAgainAfterItEnds()
        {
            string folder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, PWDiscordRestarter.Folder);
            string starts = Path.Combine(Helpers.NewFolder(), "starts.txt");
            Directory.CreateDirectory(folder);
            // Only the second start stays, so Dispose has a live helper to kill; the third ends at once.
            Helpers.WriteScript(Path.Combine(folder, "PWDiscord.exe"), $"echo \"$@\" >> '{starts}'\n[ $(wc -l < '{starts}') -ne 2 ] || exec sleep 60");
            string path = Environment.GetEnvironmentVariable("PATH");
            // The colon separator is the Unix one, and the script's folder goes first so this
            // PWDiscord.exe is found before any other.
            Environment.SetEnvironmentVariable("PATH", folder + ":" + path);
            int restarted = 0;
            try
            {
                AsyncContext.Run(async () =>
                {
                    var restarter = new PWDiscordRestarter(1234, true);
                    restarter.Restarted += () => restarted++;
                    // Waits up to 150 × 100 ms, 15 s, for the second start, which the script keeps
                    // alive.
                    for (int i = 0; i < 150 && !(File.Exists(starts) && File.ReadAllLines(starts).Length >= 2); i++)
                        await Task.Delay(100);
                    restarter.Dispose();

                    // Dispose also holds when the helper has just ended.
                    var ended = new PWDiscordRestarter(1234, true);
                    for (int i = 0; i < 50 && File.ReadAllLines(starts).Length < 3; i++)
                        await Task.Delay(100);
                    // Gives the second restarter time to see the third start end before Dispose.
                    await Task.Delay(500);
                    ended.Dispose();
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("PATH", path);
            }

            // This is this process's id, the game id 1234 given to the constructor, and the debug
            // flag true written as 1.
            string expected = $"{Process.GetCurrentProcess().Id} 1234 1";
            Assert.Equal(new[] { expected, expected }, File.ReadAllLines(starts).Take(2));
            Assert.Equal(2, restarted);
        }
    }
}
