/*
 * Sends text through QuarkClient to a loopback peer that echoes the frame back, altered or not,
 * and checks what the client reads. The helper checks the frame's length prefix and type byte,
 * applies the test's alteration, then polls the client until a message or an error arrives. An
 * intact frame must give back the same text, while a frame with one flipped bit must give only a
 * decryption error.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using CaltaTix.Legion.Quark;
using Xunit;

namespace Legion.Tests
{
    /// <summary>QuarkClient frames and encrypts a message; a peer echoes the frame; MessageBuffer reads it back.</summary>
    public class QuarkFramingTests
    {
        private static string EchoThroughSocket(string text, Func<byte[], byte[]> alterFrame, out string error)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint for
            // Connect.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var client = new QuarkClient();
            string received = null, failure = null;
            client.OnNewMessage += message => received = message;
            client.OnError += message => failure += message + "\n";
            client.Connect("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port);
            // The peer never decrypts anything, so only the client needs the random key: it
            // decrypts the frame that it encrypted itself.
            client.SetCryptoKey(RandomNumberGenerator.GetBytes(32));
            using (Socket peer = listener.AcceptSocket())
            {
                client.Send(text);
                // The expected size is a 5-byte header, 24 plus 16 added bytes and one byte per
                // character of the text; Receive may return fewer bytes than asked, so the loop
                // reads until the frame is full.
                var frame = new byte[5 + 24 + text.Length + 16];
                int read = 0;
                while (read < frame.Length)
                    read += peer.Receive(frame, read, frame.Length - read, SocketFlags.None);
                Assert.Equal((uint)(frame.Length - 5), BitConverter.ToUInt32(frame, 0));
                Assert.Equal(1, frame[4]);
                peer.Send(alterFrame(frame));
                // Up to 200 polls 10 ms apart, about 2 s in all, each handing the client what has
                // arrived; the loop stops at the first message or error.
                for (int i = 0; i < 200 && received == null && failure == null; i++)
                {
                    Thread.Sleep(10);
                    client.IterateRead();
                }
            }
            listener.Stop();
            client.Dispose();
            error = failure;
            return received;
        }

        [Fact]
        public void EncryptedFrameIsReadBack()
        {
            string error;
            string text = "{\"controller\":\"User\"}";
            Assert.Equal(text, EchoThroughSocket(text, frame => frame, out error));
            Assert.Null(error);
        }

        [Fact]
        public void TamperedFrameIsRefused()
        {
            string error;
            string received = EchoThroughSocket("{\"controller\":\"User\"}", frame =>
            {
                frame[frame.Length - 1] ^= 0x01;
                return frame;
            }, out error);
            Assert.Null(received);
            Assert.Contains("Decryption failed", error);
        }
    }
}
