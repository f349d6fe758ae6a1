namespace NetworkCommon
{
    /// <summary>
    /// Order of the handlers of one command in a listener (key of a SortedDictionary).
    /// </summary>
    public enum eMethodSequence
    {
        First,
    }
}
