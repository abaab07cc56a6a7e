/*
 * Keeps a single TCP connection to a printer in static fields. SocketConnectStatus opens the
 * client and stream, SocketSendCmd writes to that stream and reads the reply into mRecevieData,
 * and disconnect closes it. SocketConnectStatus must run first. Results come back through
 * connectStatus, isSettingOK and isReceiveData as well as the return value. A new connect replaces
 * the previous client.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;

namespace PirnterUtility.Tool
{
    /// <summary>
    /// 與印表機的 Socket 連線: 每個動作連線一次, 結束後斷線
    /// </summary>
    public static class SocketConnect
    {
        // 0 為失敗, 1 為已連線, 2 為逾時
        public static int connectStatus;
        /// <summary>
        /// Set to true as soon as a "Set" write succeeds, before any reply, so it is true even when
        /// the reply never comes.
        /// </summary>
        public static bool isSettingOK;
        /// <summary>
        /// True marks a failed write or read; it stays false after a clean exchange.
        /// </summary>
        public static bool isReceiveData;
        public static byte[] mRecevieData;

        /// <summary>
        /// Milliseconds, used for the connect wait and for each read and write.
        /// </summary>
        private const int Timeout = 3000;
        private static TcpClient client;
        private static NetworkStream stream;

        public static int SocketConnectStatus(string ip, int port)
        {
            client = new TcpClient();
            try
            {
                // Wait returns false after 3000 ms, giving 2. A refused connection makes Wait
                // throw, giving 0.
                connectStatus = client.ConnectAsync(ip, port).Wait(Timeout) ? 1 : 2;
            }
            catch (Exception)
            {
                connectStatus = 0;
            }
            // On 0 or 2 the client is closed at once, so the stream from an earlier connection is
            // not reused here.
            if (connectStatus == 1)
            {
                stream = client.GetStream();
                stream.ReadTimeout = Timeout;
                stream.WriteTimeout = Timeout;
            }
            else
                disconnect();
            return connectStatus;
        }

        public static void disconnect()
        {
            if (client != null)
                client.Close();
        }

        /// <summary>
        /// type: "Default" 只送出; "Set" 送出後等 OK; "ReceiveString" 取第一次的回覆;
        /// "Size" 先以 data 問資料長度, 再送出 dataCmd 並讀滿該長度
        /// </summary>
        public static bool SocketSendCmd(string type, byte[] data, string dataCmd, string okMsg, string failMsg)
        {
            // Reset on every call, so results left by the previous command are not mistaken for
            // this one.
            mRecevieData = null;
            isReceiveData = false;
            isSettingOK = false;
            try
            {
                stream.Write(data, 0, data.Length);
            }
            catch (Exception)
            {
                connectStatus = 0;
                isReceiveData = true;
                if (type == "Set")
                    ShowMessage(failMsg);
                return false;
            }
            if (type == "Set")
            {
                isSettingOK = true;
                String answer;
                try
                {
                    // Receive(-1) takes the first chunk, up to 1024 bytes. A reply of "OK\r\n"
                    // trims to "OK".
                    answer = Encoding.ASCII.GetString(Receive(-1)).Trim();
                }
                catch (Exception)
                {
                    // 沒有回覆 (斷線或逾時), 例如寫入 Wi-Fi 後印表機重啟 Wi-Fi
                    return false;
                }
                ShowMessage(answer == "OK" ? okMsg : failMsg);
                return answer == "OK";
            }
            try
            {
                if (type == "ReceiveString")
                    mRecevieData = Receive(-1);
                else if (type == "Size")
                {
                    // Example: a reply of "12" makes the next read collect exactly 12 bytes,
                    // however many pieces they come in. Text that is not a number throws with no
                    // inner SocketException, which gives status 0.
                    int length = Int32.Parse(Encoding.ASCII.GetString(Receive(-1)).Trim());
                    byte[] cmd = Encoding.ASCII.GetBytes(dataCmd);
                    stream.Write(cmd, 0, cmd.Length);
                    mRecevieData = Receive(length);
                }
            }
            catch (Exception e)
            {
                // 讀取逾時: Windows 回報 TimedOut, Mono 回報 WouldBlock
                SocketException socketError = e.InnerException as SocketException;
                // A closed connection raises IOException with no inner exception, which also gives
                // 0.
                connectStatus = socketError != null && (socketError.SocketErrorCode == SocketError.TimedOut || socketError.SocketErrorCode == SocketError.WouldBlock) ? 2 : 0;
                isReceiveData = true;
            }
            // True here even when reading failed. Callers check isReceiveData for the outcome.
            return true;
        }

        // length 小於 0 時取第一次收到的資料, 否則讀到滿 length 個位元組為止
        private static byte[] Receive(int length)
        {
            // With -1 the buffer is 1024 bytes and the loop stops after the first non-empty read.
            // With 0 the buffer is empty, nothing is read and an empty array is returned.
            byte[] buffer = new byte[length < 0 ? 1024 : length];
            int count = 0;
            while (count < buffer.Length && (length >= 0 || count == 0))
            {
                int read = stream.Read(buffer, count, buffer.Length - count);
                // The peer closing the connection becomes an exception instead of returning
                // partial data.
                if (read == 0)
                    throw new IOException("connection closed");
                count += read;
            }
            Array.Resize(ref buffer, count);
            return buffer;
        }

        // MessageBox 放在自己的方法中, 只在顯示訊息時才載入 WPF
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void ShowMessage(String msg)
        {
            MessageBox.Show(msg);
        }
    }
}
