namespace NetworkCommon
{
    public static class NetworkDefines
    {
        /// <summary>
        /// Starting capacity of a packet body being built.
        /// </summary>
        public const int DefaultPacketSize = 1024;

        /// <summary>
        /// PacketHeader on the wire: short Cmd, byte Layer, short Size (body size).
        /// </summary>
        public const int HeaderSize = 5;
    }
}
