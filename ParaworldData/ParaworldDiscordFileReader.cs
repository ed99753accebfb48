/*
 * Watches the state file that the game writes. A loop on the caller's context checks the file's
 * last write time about once a second and, when it differs from the one seen last, raises
 * StateChanged with all the file's lines. The file as it stands at the start doesn't count.
 * Errors from reading or from a handler are written to the console, and the loop goes on.
 */
using System;
using System.IO;
using System.Threading.Tasks;

namespace ParaworldData
{
    public class ParaworldDiscordFileReader : IDisposable
    {
        /// <summary>
        /// Relative to the working directory, the game's folder.
        /// </summary>
        public static string FilePath { get; } = Path.Combine("PWDiscord", "state.txt");

        private bool _running = true;

        public event Action<string[]>? StateChanged;

        public ParaworldDiscordFileReader()
        {
            Loop();
        }

        private async void Loop()
        {
            await Task.Yield();

            DateTime lastWriteTime = File.GetLastWriteTimeUtc(FilePath);

            while (_running)
            {
                try
                {
                    DateTime writeTime = File.GetLastWriteTimeUtc(FilePath);
                    if (writeTime != lastWriteTime)
                    {
                        lastWriteTime = writeTime;
                        StateChanged?.Invoke(File.ReadAllLines(FilePath));
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                await Task.Delay(TimeSpan.FromSeconds(1));
            }
        }

        public void Dispose()
        {
            _running = false;
        }
    }
}
