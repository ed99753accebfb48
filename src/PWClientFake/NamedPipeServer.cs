/*
 * Streams the latest message to one client at a time over a write-only named pipe, and creates a
 * fresh pipe instance after every disconnect or error. Send only stores a length-prefixed frame
 * and wakes the sender. The background loop writes that frame if it is not the one last written on
 * this connection. Otherwise it writes an empty heartbeat frame and waits up to five seconds. A
 * new connection always begins by resending the current frame.
 */
using System;
using System.IO.Pipes;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace PWClientFake
{
    public class NamedPipeServer : IDisposable
    {
        public const string PIPE_NAME = "PWDiscord";

        private readonly CancellationTokenSource _ctsConnecter = new CancellationTokenSource();
        private CancellationTokenSource? _ctsSender = null;
        private bool _disposed = false;
        /// <summary>
        /// Replaced by each Send; the sender compares references, so resending identical text still
        /// counts as a new frame.
        /// </summary>
        private byte[]? _lastMessage = null;
        
        public NamedPipeServer()
        {
            Run();
        }

        public void CheckConnected()
        {
            CancelSenderWaiting();
        }

        public void Send(string text)
        {
            byte[] textBytes = Encoding.UTF8.GetBytes(text);
            // The length is a three-byte big-endian prefix holding only the low 24 bits, e.g. 300
            // bytes gives 0x00 0x01 0x2C.
            byte[] messageLength = { (byte)((textBytes.Length >> 16) & 0xFF), (byte)((textBytes.Length >> 8) & 0xFF), (byte)(textBytes.Length & 0xFF) };
            _lastMessage = messageLength.Concat(textBytes).ToArray();

            CancelSenderWaiting();
        }

        private async void Run()
        {
            // Yields so the constructor returns before the first pipe instance is created.
            await Task.Yield();

            while (!_disposed)
            {
                try
                {
                    using var pipeServer = new NamedPipeServerStream(PIPE_NAME, PipeDirection.Out, NamedPipeServerStream.MaxAllowedServerInstances);

                    Console.WriteLine("Waiting...");
                    // The connecter token is cancelled only by Dispose, which turns a pending wait
                    // into an exception and lets the loop see _disposed.
                    await pipeServer.WaitForConnectionAsync(_ctsConnecter.Token);
                    Console.WriteLine("Connected!");

                    await HandleConnectionAsync(pipeServer);
                }
                catch (Exception ex)
                {
                    OnError(ex);
                    // Waits half a second after any failure, including a write to a vanished
                    // client, before creating a new pipe instance.
                    await Task.Delay(TimeSpan.FromSeconds(0.5));
                }
            }

            _ctsConnecter.Dispose();
        }

        private async Task HandleConnectionAsync(NamedPipeServerStream namedPipeServerStream)
        {
            byte[]? lastMessageSent = null;

            // A write to a disconnected client throws, which ends this loop through the caller's
            // catch.
            while (namedPipeServerStream.IsConnected && !_disposed)
            {
                if (_lastMessage != null && _lastMessage != lastMessageSent)
                {
                    lastMessageSent = _lastMessage;
                    await namedPipeServerStream.WriteAsync(lastMessageSent, 0, lastMessageSent.Length);
                }
                else
                {
                    await namedPipeServerStream.WriteAsync(new byte[] { 0, 0, 0 }, 0, 3); // message length is 0 so only length can be sent
                    
                    try
                    {
                        // Stored in the field so Send, CheckConnected and Dispose can cut the
                        // five-second wait short.
                        using (_ctsSender = new CancellationTokenSource())
                        {
                            await Task.Delay(TimeSpan.FromSeconds(5), _ctsSender.Token);
                        }
                    }
                    catch (TaskCanceledException)
                    {
                    }
                    finally
                    {
                        // Also after a cut-short wait, so no one cancels the disposed source.
                        _ctsSender = null;
                    }
                }
            }
        }

        private void OnError(Exception ex)
        {
            Console.WriteLine(ex.Message);
        }

        private void CancelSenderWaiting()
        {
            if (_ctsSender != null)
                _ctsSender.Cancel();
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            _disposed = true;
            _ctsConnecter.Cancel();

            CancelSenderWaiting();
        }
    }
}
