using System.Diagnostics;
using System.IO;
using PWClientFake;
using Xunit;

namespace PWClient.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// PWClient.exe alone in a game folder, started there under Mono as a user starts it, with
        /// scripts in place of the game and the helper that write down how they were started.
        /// </summary>
        [Theory]
        [InlineData("-enable SEK -discorddebug", false, "Mod: SEK")]
        [InlineData("-window -enable", true, "Mod: (none)")]
        public void RunsAloneAndLaunchesTheGameWithItsArguments(string arguments, bool debugFile, string modLine)
        {
            string folder = Helpers.NewFolder();
            string helper = Path.Combine(folder, PWDiscordRestarter.Folder);
            File.Copy(typeof(Logic).Assembly.Location, Path.Combine(folder, "PWClient.exe"));
            if (debugFile)
                File.WriteAllText(Path.Combine(helper, "debug.txt"), "");
            Helpers.WriteScript(Path.Combine(helper, "PWDiscord.exe"), $"echo \"$@\" > '{folder}/helper.txt'");
            // The game waits for the helper, then writes down its id and arguments as it quits.
            Helpers.WriteScript(Path.Combine(folder, "PWClient2.exe"),
                "for i in $(seq 100); do [ -f helper.txt ] && break; sleep 0.1; done\necho \"$$ $@\" > game.txt");

            var startInfo = new ProcessStartInfo("mono", "PWClient.exe " + arguments)
            {
                WorkingDirectory = folder,
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            startInfo.EnvironmentVariables["PATH"] = helper + ":" + startInfo.EnvironmentVariables["PATH"];
            // Mono's pipe is a socket in the temp folder; the child's own keeps this process's free.
            startInfo.EnvironmentVariables["TMPDIR"] = folder;
            using (var process = Process.Start(startInfo))
            {
                Assert.True(process.WaitForExit(30000));
                Assert.Equal(modLine, process.StandardOutput.ReadLine());

                string[] game = File.ReadAllText(Path.Combine(folder, "game.txt")).Trim().Split(new[] { ' ' }, 2);
                Assert.Equal(arguments, game[1]);
                Assert.Equal($"{process.Id} {game[0]} 1", File.ReadAllText(Path.Combine(folder, "helper.txt")).Trim());
            }
        }
    }
}
