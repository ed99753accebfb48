/*
 * Stand-in for the Discord helper (PWDiscord/PWDiscord.exe), which can't be had here. Prints its
 * arguments (PWClient's process id, the game's process id, the debug flag), connects to the pipe
 * "PWDiscord" and prints each non-empty frame (three-byte big-endian length, then UTF-8 JSON)
 * until the pipe closes.
 */
using System;
using System.IO;
using System.IO.Pipes;
using System.Text;

namespace PWDiscord
{
    class Program
    {
        static void Main(string[] args)
        {
            Console.WriteLine("PWDiscord started with: " + string.Join(" ", args));

            using (var pipe = new NamedPipeClientStream(".", "PWDiscord", PipeDirection.In))
            {
                pipe.Connect();
                byte[] length = new byte[3];
                while (ReadFully(pipe, length))
                {
                    byte[] text = new byte[(length[0] << 16) | (length[1] << 8) | length[2]];
                    if (!ReadFully(pipe, text))
                        break;
                    if (text.Length > 0)
                        Console.WriteLine("PWDiscord received: " + Encoding.UTF8.GetString(text));
                }
            }
        }

        private static bool ReadFully(Stream stream, byte[] buffer)
        {
            for (int read = 0, n; read < buffer.Length; read += n)
                if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0)
                    return false;
            return true;
        }
    }
}
