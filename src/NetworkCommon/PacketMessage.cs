/*
 * Splits a received frame into a PacketHeader and a body copied into its own array. The body
 * starts NetworkDefines.HeaderSize bytes after offset and is exactly Header.Size bytes long, so
 * data must hold at least that many bytes past offset.
 */
using System;

namespace NetworkCommon
{
    public class PacketMessage
    {
        public PacketMessage(PacketHeader header, byte[] body)
        {
            Header = header;
            Body = body;
        }
        public PacketMessage(PacketHeader header, byte[] data, int offset, int length)
        {
            Header = header;

            byte[] body = new byte[Header.Size];
            System.Buffer.BlockCopy(data, offset + NetworkDefines.HeaderSize, body, 0, Header.Size);

            Body = body;
        }
        public PacketMessage(byte[] data, int offset, int length)
        {
            // Header layout: Cmd as Int16 at offset, Layer as one byte at offset + 2, and Size as
            // Int16 at offset + 3, all in machine byte order.
            Header = new PacketHeader(
                         BitConverter.ToInt16(data, offset),
                         data[offset + 2],
                         BitConverter.ToInt16(data, offset + 3));

            byte[] body = new byte[Header.Size];
            System.Buffer.BlockCopy(data, offset + NetworkDefines.HeaderSize, body, 0, Header.Size);

            Body = body;
        }
        public PacketHeader Header { get; private set; }
        public byte[] Body { get; private set; }
    }
}
