/*
 * Stand-in for the game's own client (PWClient2.exe), which can't be had here. Prints the
 * arguments it was given and exits when a line, or the end of input, comes on standard input,
 * as a player quitting the game.
 */
using System;

namespace PWClient2
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("PWClient2 started with: " + string.Join(" ", args));
            Console.WriteLine("Press Enter to quit the game.");
            Console.ReadLine();
        }
    }
}
