namespace NetworkCommon
{
    /// <summary>
    /// Marker of the network method attributes (ProtocolMethod, MethodParameter).
    /// </summary>
    public interface ICheekyAttribute
    {
    }
}
