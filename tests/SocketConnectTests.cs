/*
 * Drives SocketConnect against a loopback peer that accepts one connection and handles it on a
 * background thread. The tests cover connect results, a Size exchange split over two writes, a
 * read timeout and a Set that gets no reply. SocketConnect keeps static state, so each test reads
 * the flags straight after its own calls.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PirnterUtility.Tool;
using Xunit;

namespace PirnterUtility.Tests
{
    public class SocketConnectTests
    {
        // 在本機開一個只接受一次連線的對端, peer 在背景執行緒處理該連線
        private static int StartPeer(Action<NetworkStream> peer)
        {
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint.
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            // A background thread does not keep the test process alive if a peer is still
            // sleeping.
            new Thread(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                    peer(client.GetStream());
                listener.Stop();
            }) { IsBackground = true }.Start();
            return ((IPEndPoint)listener.LocalEndpoint).Port;
        }

        private static string ReadCommand(NetworkStream stream)
        {
            byte[] buffer = new byte[256];
            // One Read returns what has arrived so far, which is enough for a short command line.
            return Encoding.ASCII.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length));
        }

        private static void Write(NetworkStream stream, string text)
        {
            byte[] data = Encoding.ASCII.GetBytes(text);
            stream.Write(data, 0, data.Length);
        }

        [Fact]
        public void ConnectsToAListeningPeerAndFailsOnARefusedPort()
        {
            int port = StartPeer(stream => ReadCommand(stream));
            Assert.Equal(1, SocketConnect.SocketConnectStatus("127.0.0.1", port));
            SocketConnect.disconnect();

            // Binding and then stopping yields a port with nothing listening, so the connection is
            // refused at once and gives 0 rather than 2.
            TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
            closed.Start();
            int closedPort = ((IPEndPoint)closed.LocalEndpoint).Port;
            closed.Stop();
            Assert.Equal(0, SocketConnect.SocketConnectStatus("127.0.0.1", closedPort));
            Assert.Equal(0, SocketConnect.connectStatus);
        }

        [Fact]
        public void SizeReadAsksTheLengthThenReadsDataThatArrivesInPieces()
        {
            string[] commands = new string[2];
            int port = StartPeer(stream =>
            {
                commands[0] = ReadCommand(stream);
                // Twelve is the byte count of "GN:4,8,0,100".
                Write(stream, "12");
                commands[1] = ReadCommand(stream);
                Write(stream, "GN:4,8");
                // The pause splits the data into two reads, so Receive has to loop until all 12
                // bytes arrive.
                Thread.Sleep(200);
                Write(stream, ",0,100");
            });
            Assert.Equal(1, SocketConnect.SocketConnectStatus("127.0.0.1", port));

            Assert.True(SocketConnect.SocketSendCmd("Size", Encoding.ASCII.GetBytes("SIZE GN\r\n"), "READ GN\r\n", null, null));
            SocketConnect.disconnect();

            Assert.Equal("GN:4,8,0,100", Encoding.ASCII.GetString(SocketConnect.mRecevieData));
            // False means neither the write nor the reads failed.
            Assert.False(SocketConnect.isReceiveData);
            Assert.Equal(new[] { "SIZE GN\r\n", "READ GN\r\n" }, commands);
        }

        [Fact]
        public void ReadFromAPeerThatNeverAnswersEndsInTimeout()
        {
            // The peer sleeps 6000 ms, longer than the 3000 ms read timeout, so the wait for the
            // size reply times out and the status becomes 2.
            int port = StartPeer(stream => { ReadCommand(stream); Thread.Sleep(6000); });
            SocketConnect.SocketConnectStatus("127.0.0.1", port);

            SocketConnect.SocketSendCmd("Size", Encoding.ASCII.GetBytes("SIZE PI\r\n"), "READ PI\r\n", null, null);
            SocketConnect.disconnect();

            Assert.True(SocketConnect.isReceiveData);
            // It stays null because SocketSendCmd clears it before writing.
            Assert.Null(SocketConnect.mRecevieData);
            Assert.Equal(2, SocketConnect.connectStatus);
        }

        [Fact]
        public void SetThatThePeerClosesWithoutAnswerIsSentButNotConfirmed()
        {
            // The peer reads the command and closes the connection without answering. Receive then
            // hits a zero-byte read, and the Set returns false without showing a message.
            int port = StartPeer(stream => ReadCommand(stream));
            SocketConnect.SocketConnectStatus("127.0.0.1", port);

            bool returnSignal = SocketConnect.SocketSendCmd("Set", Encoding.ASCII.GetBytes("SET WIFI ap,secret\r\n"), null, "ok", "fail");
            SocketConnect.disconnect();

            Assert.False(returnSignal);
            Assert.True(SocketConnect.isSettingOK);
            // The Set path leaves connectStatus unchanged when no reply comes, so it stays 1 from
            // the connect.
            Assert.Equal(1, SocketConnect.connectStatus);
        }
    }
}
