using System.Text;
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
                server.CheckConnected();
                using (var client = Helpers.ConnectPipe())
                    Assert.Equal(text, Helpers.ReadFrame(client));
            }
        }
    }
}
