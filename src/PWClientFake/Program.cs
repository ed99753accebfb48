/*
 * Launches the real game client with the same arguments and starts the state logic on a dedicated
 * async-context thread. It then blocks until the game client exits. Debug mode, turned on by a
 * flag or a marker file, opens a console for the log output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Nito.AsyncEx;
using Shared;

namespace PWClientFake
{
    class Program
    {
        static void Main(string[] args)
        {
            bool debugMode = args.Contains("-discorddebug") || File.Exists(Path.Combine(PWDiscordRestarter.Folder, "debug.txt"));

            if (debugMode)
                Interop.AllocConsole();

            // Takes the argument after -enable, e.g. "x -enable foo" gives "foo"; null when
            // -enable is absent or comes last.
            string? mod = args.SkipWhile(x => x != "-enable").Skip(1).FirstOrDefault();
            Console.WriteLine("Mod: " + (mod ?? "(none)"));

            try
            {
                Process p = Process.Start("PWClient2.exe", string.Join(" ", args.Select(x => x.Contains(" ") ? $"\"{x}\"" : x)));
                int procPwClient2Id = p.Id;

                var asyncContextThread = new AsyncContextThread();
                // Logic runs here so its async loops and events continue on this thread while the
                // main thread waits on the game process.
                asyncContextThread.Factory.StartNew(() =>
                {
                    try
                    {
                        new Logic(mod, procPwClient2Id, debugMode);
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine(e);
                    }
                });

                p.WaitForExit();
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
            }
        }
    }
}
