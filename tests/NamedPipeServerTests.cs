using System.Text;
using System.Threading;
using PWClientFake;
using Xunit;

namespace PWClient.Tests
{
    public class NamedPipeServerTests
    {
        [Fact]
        public void SendsTheLatestFrameThenHeartbeatsAndResendsItOnANewConnection()
        {
            string text = new string('x', 0x011170);
            using (var server = new NamedPipeServer())
            {
                server.Send("replaced");
                server.Send(text);
                using (var client = Helpers.ConnectPipe())
                {
                    Assert.Equal(new byte[] { 0x01, 0x11, 0x70 }, Helpers.ReadBytes(client, 3));
                    Assert.Equal(text, Encoding.UTF8.GetString(Helpers.ReadBytes(client, text.Length)));
                    Assert.Equal(new byte[3], Helpers.ReadBytes(client, 3));
                }
                // The first cuts the five-second wait short, so the server finds the client gone;
                // the second comes while it waits for a new one, as a helper restart does.
                Thread.Sleep(500);
                server.CheckConnected();
                Thread.Sleep(500);
                server.CheckConnected();
                using (var client = Helpers.ConnectPipe())
                    Assert.Equal(text, Helpers.ReadFrame(client));
            }
        }
    }
}
