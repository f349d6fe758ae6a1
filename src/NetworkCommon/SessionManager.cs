using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

namespace NetworkCommon
{
    /// <summary>
    /// Client session: a TCP connection to the game server, the registered listeners and the packets
    /// sent and received. Received packets wait in a queue until Update hands them to the listeners
    /// on the main thread.
    /// </summary>
    public class SessionManager : Singleton<SessionManager>
    {
        /// <summary>
        /// Listeners registered by MessageListener (NetworkCore.cs); received packets go to listener.Listener.Invoke(header, body).
        /// </summary>
        private List<IMessageListener> _Listeners = new List<IMessageListener>();

        private TcpClient _Client = null;
        private NetworkStream _Stream = null;
        private Queue<PacketMessage> _Received = new Queue<PacketMessage>();
        private object _ClientLock = new object();

        private SessionManager()
        {
            sessionStatue = eSessionStatus.Disconnected;
        }

        /// <summary>
        /// State of the connection (LoginUI shows it).
        /// </summary>
        public eSessionStatus sessionStatue { get; private set; }

        /// <summary>
        /// Set when a scenario game starts (MainMenu_ScenarioUI).
        /// </summary>
        public bool IsScenario { get; set; }

        public bool IsConnected()
        {
            return sessionStatue == eSessionStatus.Connected;
        }

        #region Connection
        /// <summary>
        /// Connects in the background; sessionStatue goes Connecting, then Connected or ConnectFailed.
        /// </summary>
        public void Connect(string host, int port)
        {
            // Closes any earlier connection first. Its thread then sees _Client changed and stops
            // touching the session state.
            Disconnect();

            sessionStatue = eSessionStatus.Connecting;
            TcpClient client = new TcpClient();
            // The thread compares against this local client. A later Connect or Disconnect
            // replaces _Client, and the old thread then leaves the state alone.
            _Client = client;
            new Thread(() =>
            {
                try
                {
                    client.Connect(host, port);
                }
                catch (Exception e)
                {
                    Debug.LogWarning(string.Format("Connect {0}:{1} failed : {2}", host, port, e.Message));
                    if (_Client == client)
                        sessionStatue = eSessionStatus.ConnectFailed;
                    return;
                }

                NetworkStream stream;
                // Checked and assigned under the lock, so a Disconnect cannot run between the
                // check and the assignment of _Stream.
                lock (_ClientLock)
                {
                    if (_Client != client)
                        return;

                    stream = _Stream = client.GetStream();
                    sessionStatue = eSessionStatus.Connected;
                }
                // The receive loop runs on this same background thread until the stream ends or
                // fails.
                Receive(client, stream);
            }) { IsBackground = true }.Start();
        }

        public void Disconnect()
        {
            lock (_ClientLock)
            {
                if (_Client != null)
                    _Client.Close();

                _Client = null;
                _Stream = null;
                sessionStatue = eSessionStatus.Disconnected;
            }
        }

        private void Receive(TcpClient client, NetworkStream stream)
        {
            byte[] header = new byte[NetworkDefines.HeaderSize];
            try
            {
                while (ReadFully(stream, header, header.Length))
                {
                    // Size is the short at bytes 3-4, after the 2-byte Cmd and the 1-byte Layer,
                    // in the same layout Send writes. Both sides use BitConverter's machine byte
                    // order.
                    short size = BitConverter.ToInt16(header, 3);
                    // One buffer holds header and body, so PacketMessage gets the whole packet.
                    byte[] data = new byte[NetworkDefines.HeaderSize + size];
                    System.Buffer.BlockCopy(header, 0, data, 0, header.Length);
                    // Reads only the body, from the end of the copied header up to the end of
                    // data.
                    if (!ReadFully(stream, data, data.Length, header.Length))
                        break;

                    lock (_Received)
                        _Received.Enqueue(new PacketMessage(data, 0, data.Length));
                }
            }
            catch (Exception)
            {
            }

            // Read errors and remote close both end up here. The status changes only if this
            // client is still the current one.
            if (_Client == client)
                sessionStatue = eSessionStatus.Disconnected;
        }

        /// <summary>
        /// length is the end index in buffer, not a byte count. offset is where reading starts.
        /// </summary>
        private static bool ReadFully(NetworkStream stream, byte[] buffer, int length, int offset = 0)
        {
            while (offset < length)
            {
                int read = stream.Read(buffer, offset, length - offset);
                // Read returns 0 when the remote side closes, so a partly read packet is dropped.
                if (read <= 0)
                    return false;
                offset += read;
            }
            return true;
        }

        /// <summary>
        /// Hands the packets received since the last frame to the listeners (MainFrame calls it every frame).
        /// </summary>
        public void Update()
        {
            while (true)
            {
                PacketMessage message;
                // Each packet is taken under the lock, and handlers run outside it, so the receive
                // thread is never blocked by a handler.
                lock (_Received)
                {
                    if (_Received.Count == 0)
                        return;
                    message = _Received.Dequeue();
                }
                DispatchPacket(message.Header, message.Body);
            }
        }
        #endregion

        #region Listener
        public void AddListener(IMessageListener listener)
        {
            if (listener == null)
                return;

            // A listener is registered at most once, so a duplicate add does not deliver packets
            // twice.
            if (_Listeners.Contains(listener))
                return;

            _Listeners.Add(listener);
        }

        public void RemoveListener(IMessageListener listener)
        {
            if (listener == null)
                return;

            _Listeners.Remove(listener);
        }
        #endregion

        #region SendPacket
        /// <summary>
        /// Packet without body.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="sendToSelf">true : the packet is also handed to this client's own listeners</param>
        /// <param name="layer"></param>
        public void SendPacket(eCommand cmd, bool sendToSelf, ePackableLayer layer)
        {
            if (CheckConnected(cmd) == false)
                return;

            Send(cmd, sendToSelf, layer, null);
        }

        /// <summary>
        /// Packet with the fields of packet as body (PacketHelper.ToBytes(IPacket)).
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="sendToSelf">true : the packet is also handed to this client's own listeners</param>
        /// <param name="layer"></param>
        /// <param name="packet"></param>
        public void SendPacket(eCommand cmd, bool sendToSelf, ePackableLayer layer, IPacket packet)
        {
            if (CheckConnected(cmd) == false)
                return;

            Send(cmd, sendToSelf, layer, PacketHelper.ToBytes(packet));
        }

        /// <summary>
        /// Packet with the values in order as body (PacketHelper.ToBytes(params object[])), read back by the handler's parameters.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="sendToSelf">true : the packet is also handed to this client's own listeners</param>
        /// <param name="args"></param>
        public void SendPacket(eCommand cmd, bool sendToSelf, params object[] args)
        {
            if (CheckConnected(cmd) == false)
                return;

            byte[] body = null;
            if (args != null)
                body = PacketHelper.ToBytes(args);

            Send(cmd, sendToSelf, ePackableLayer.None, body);
        }

        private bool CheckConnected(eCommand cmd)
        {
            // Nothing is sent while Connecting or after a failure. The packet is only logged and
            // dropped.
            if (IsConnected())
                return true;

            Debug.LogWarning(string.Format("SendPacket [Cmd:{0}] not sent, session {1}", cmd, sessionStatue));
            return false;
        }

        /// <summary>
        /// Header (short Cmd, byte Layer, short Size) + body, the layout PacketMessage reads.
        /// </summary>
        private void Send(eCommand cmd, bool sendToSelf, ePackableLayer layer, byte[] body)
        {
            if (body == null)
                body = new byte[0];

            // Size is written as a short, so bodies longer than 32767 bytes are refused.
            if (body.Length > short.MaxValue)
            {
                Debug.LogError(string.Format("SendPacket [Cmd:{0}] body too large : {1}", cmd, body.Length));
                return;
            }

            PacketHeader header = new PacketHeader((short)cmd, (byte)layer, (short)body.Length);

            byte[] data = new byte[NetworkDefines.HeaderSize + body.Length];
            System.Buffer.BlockCopy(BitConverter.GetBytes(header.Cmd), 0, data, 0, 2);
            data[2] = header.Layer;
            System.Buffer.BlockCopy(BitConverter.GetBytes(header.Size), 0, data, 3, 2);
            System.Buffer.BlockCopy(body, 0, data, NetworkDefines.HeaderSize, body.Length);

            WritePacket(data);

            // The own listeners run immediately on the calling thread and do not go through the
            // receive queue.
            if (sendToSelf)
                DispatchPacket(header, body);
        }

        /// <summary>
        /// Writes a whole packet to the connection.
        /// </summary>
        private void WritePacket(byte[] data)
        {
            try
            {
                // A failed write closes the whole session. Later sends are then refused by
                // CheckConnected.
                lock (_Stream)
                    _Stream.Write(data, 0, data.Length);
            }
            catch (Exception e)
            {
                Debug.LogWarning("SendPacket failed : " + e.Message);
                Disconnect();
            }
        }
        #endregion

        #region Dispatch
        /// <summary>
        /// Hands a packet to every registered listener (MessageListener.Invoke runs the handlers of header.Cmd).
        /// </summary>
        private void DispatchPacket(PacketHeader header, byte[] body)
        {
            // a handler may add or remove listeners
            IMessageListener[] listeners = _Listeners.ToArray();

            for (int i = 0; i < listeners.Length; i++)
            {
                IMessageListener listener = listeners[i];

                // Skips listeners removed by an earlier handler during this same dispatch.
                // Listeners added during it do not get this packet.
                if (_Listeners.Contains(listener) == false)
                    continue;

                if (listener.Listener == null)
                    continue;

                listener.Listener.Invoke(header, body);
            }
        }
        #endregion
    }
}
