using System;
using System.Collections.Generic;
using UnityEngine;

namespace NetworkCommon
{
    /// <summary>
    /// Client session: the registered listeners and the packets sent to the server.
    /// The TCP connection comes in a later issue; until then the session stays Disconnected
    /// and SendPacket only logs a warning.
    /// </summary>
    public class SessionManager : Singleton<SessionManager>
    {
        /// <summary>
        /// Listeners registered by MessageListener (NetworkCore.cs); received packets go to listener.Listener.Invoke(header, body).
        /// </summary>
        private List<IMessageListener> _Listeners = new List<IMessageListener>();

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

        #region Listener
        public void AddListener(IMessageListener listener)
        {
            if (listener == null)
                return;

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

            if (sendToSelf)
                DispatchPacket(header, body);
        }

        /// <summary>
        /// Writes a whole packet to the connection.
        /// </summary>
        private void WritePacket(byte[] data)
        {
            // The TCP connection comes in a later issue: it writes data here.
            Debug.LogError(string.Format("SendPacket : no connection to write {0} bytes", data.Length));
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
