namespace NetworkCommon
{
    /// <summary>
    /// PacketMessage reads this from the front of a frame: Cmd at byte 0 (2 bytes), Layer at byte
    /// 2, Size at byte 3 (2 bytes).
    /// </summary>
    public class PacketHeader : IPacket
    {
        public PacketHeader(){}
        public PacketHeader(short cmd, byte layer, short size) {
            Initialize(cmd, layer, size);
        }
        /// <summary>
        /// Req : ClientCommon cs
        /// Ans : ClientCommon cs
        /// </summary>
        public short Cmd { get; private set; }
        /// <summary>
        /// Main Layer 이다.
        /// </summary>
        public byte Layer { get; private set; }
        /// <summary>
        /// Packet Size (Header Size not include, [PacketMessage] Body Size)
        /// </summary>
        public short Size { get; private set; }
        /// <summary>
        /// Size is a short, so a body longer than 32767 bytes cannot be described.
        /// </summary>
        public void Initialize(short cmd, byte layer, short size) {
            Cmd = cmd;
            Layer = layer;
            Size = size;
        }
    }

    public class HttpPacketHeader
    {
        /// <summary>
        /// Req : ClientCommon cs
        /// Ans : ClientCommon cs
        /// </summary>
        public short Cmd;
        /// <summary>
        /// Main Layer 이다.
        /// </summary>
        public byte Layer;

        public bool result;
    }
}
