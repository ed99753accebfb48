/*
 * Calls into the operating system. AllocConsole opens a console window for the log output on
 * Windows; elsewhere the process already writes to its terminal, so it does nothing.
 */
using System;
using System.Runtime.InteropServices;

namespace Shared
{
    public static class Interop
    {
        [DllImport("kernel32.dll", EntryPoint = "AllocConsole")]
        private static extern bool AllocConsoleWindows();

        public static void AllocConsole()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
                AllocConsoleWindows();
        }
    }
}
