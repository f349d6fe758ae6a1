namespace NetworkCommon
{
    /// <summary>
    /// How a [ProtocolMethod] handler takes the packet body (MethodParameterAttribute).
    /// </summary>
    public enum ePackableArgumentType
    {
        /// <summary>
        /// The body is read into the method parameters.
        /// </summary>
        Parameter,
        /// <summary>
        /// The method is called without arguments.
        /// </summary>
        None,
    }
}
