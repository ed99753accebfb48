/*
 * Keeps the helper executable running. A background loop checks every five seconds and, when no
 * process exists or the last one has exited, starts a new one in the helper folder and raises
 * Restarted. Dispose stops the loop and kills the current process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;

namespace PWClientFake
{
    class PWDiscordRestarter : IDisposable
    {
        /// <summary>
        /// Relative name; resolved against the base directory when starting the helper, but against
        /// the working directory in Main's debug.txt check.
        /// </summary>
        public static string Folder { get; } = @"PWDiscord";

        private Process? _process = null;
        private bool _running = true;

        public event Action? Restarted;

        public PWDiscordRestarter(int procIdPWClient2, bool debugMode)
        {
            Loop(procIdPWClient2, debugMode);
        } 

        private async void Loop(int procIdPWClient2, bool debugMode)
        {
            await Task.Yield();

            while (_running)
            {
                try
                {
                    if (_process == null || _process.HasExited)
                    {
                        _process?.Dispose();
                        _process = null; //garbage collect

                        // The helper receives this process's id, the game client's id and a 0/1
                        // debug flag, e.g. "1200 3456 1".
                        _process = Process.Start(new ProcessStartInfo
                        {
                            FileName = @"PWDiscord.exe",
                            Arguments = $"{Process.GetCurrentProcess().Id} {procIdPWClient2} {(debugMode ? "1" : "0")}",
                            WorkingDirectory = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, Folder)
                        });

                        // Raised after every start, including the first, so the pipe server
                        // re-checks its connection promptly.
                        Restarted?.Invoke();
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e);
                }

                await Task.Delay(TimeSpan.FromSeconds(5));
            }
        }

        public void Dispose()
        {
            // The loop notices this only after its current five-second delay ends.
            _running = false;

            if (_process != null && !_process.HasExited)
            {
                _process.Kill();
                _process = null;
            }
        }
    }
}
