/*
 * Runs Logic for the mod SEK in a fresh game folder and reads its frames over the pipe: the
 * launching state first, then, after an unknown state and an Ingame state are written to the file,
 * only the Ingame one, with the same start.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Nito.AsyncEx;
using PWClientFake;
using Xunit;

namespace PWClient.Tests
{
    public class LogicTests
    {
        [Fact]
        public async Task SendsLaunchingThenEachStateThatTheFileParsesTo()
        {
            string directory = Environment.CurrentDirectory;
            // The working directory is process-wide, so it is restored in finally, and Logic's
            // reader looks for PWDiscord/state.txt under it.
            Environment.CurrentDirectory = Helpers.NewFolder();
            var output = Console.Out;
            var log = new StringWriter();
            Console.SetOut(log);
            try
            {
                // As Main does, so the loops run on their own context, not the test's.
                var thread = new AsyncContextThread();
                using (await thread.Factory.StartNew(() => new Logic("SEK", 0, false)))
                using (var client = Helpers.ConnectPipe())
                {
                    var launching = JObject.Parse(Helpers.ReadState(client));
                    Assert.Equal("Launching (SEK)", (string)launching["Details"]);

                    File.WriteAllText(Path.Combine("PWDiscord", "state.txt"), "Paused\n");
                    // This is longer than the reader's one-second poll, so the rejected Paused is
                    // seen apart from Ingame, and no frame is expected for it.
                    await Task.Delay(2500);
                    File.WriteAllText(Path.Combine("PWDiscord", "state.txt"), "Ingame\nCastle Hill\n");

                    var ingame = JObject.Parse(Helpers.ReadState(client));
                    Assert.Equal("In a game (SEK)", (string)ingame["Details"]);
                    Assert.Equal("Castle Hill", (string)ingame["State"]);
                    Assert.Equal((DateTime)launching["Start"], (DateTime)ingame["Start"]);
                    Assert.Contains("State changed: Ingame", log.ToString());
                }
            }
            finally
            {
                Environment.CurrentDirectory = directory;
                Console.SetOut(output);
            }
        }
    }
}
