using System;

namespace NetworkCommon
{
    /// <summary>
    /// Packable layers, bit flags (PacketHeader.Layer is a byte).
    /// Last is greater than every combination of the layers: it is the length of the reflection array per type.
    /// </summary>
    [Flags]
    public enum ePackableLayer : byte
    {
        None = 0,
        Default = 1,
        Simple = 2,
        Detail = 4,
        Last = 8,
    }
}
