namespace NetworkCommon
{
    /// <summary>
    /// Marker of a class sent as a packet body.
    /// </summary>
    public interface IPacket
    {
    }
}
