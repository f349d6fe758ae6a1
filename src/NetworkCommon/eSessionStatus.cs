namespace NetworkCommon
{
    /// <summary>
    /// State of the SessionManager connection.
    /// </summary>
    public enum eSessionStatus
    {
        Disconnected,
        Connecting,
        Connected,
        ConnectFailed,
    }
}
