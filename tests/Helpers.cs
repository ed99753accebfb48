using System;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Text;
using PWClientFake;
using Xunit;

// The pipe "PWDiscord" and the helper's place on PATH are one per machine and process.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PWClient.Tests
{
    static class Helpers
    {
        public static string NewFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(folder, PWDiscordRestarter.Folder));
            return folder;
        }

        /// <summary>
        /// A shell script with its execute bit, which Mono starts as it would the real program.
        /// </summary>
        public static void WriteScript(string path, string body)
        {
            File.WriteAllText(path, "#!/bin/sh\n" + body + "\n");
            Process.Start("chmod", $"+x \"{path}\"").WaitForExit();
        }

        public static NamedPipeClientStream ConnectPipe()
        {
            var pipe = new NamedPipeClientStream(".", NamedPipeServer.PIPE_NAME, PipeDirection.In);
            pipe.Connect(10000);
            return pipe;
        }

        public static byte[] ReadBytes(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(buffer, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return buffer;
        }

        public static string ReadFrame(Stream stream)
        {
            byte[] length = ReadBytes(stream, 3);
            return Encoding.UTF8.GetString(ReadBytes(stream, (length[0] << 16) | (length[1] << 8) | length[2]));
        }

        /// <summary>
        /// The next frame that isn't a heartbeat.
        /// </summary>
        public static string ReadState(Stream stream)
        {
            string text;
            while ((text = ReadFrame(stream)) == "")
            {
            }
            return text;
        }
    }
}
