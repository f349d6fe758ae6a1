/// <summary>
/// Terms of service pages, keyed by page number.
/// </summary>
public class THClauseTable : ITableHeader<int>
{
    public string ClauseText = string.Empty;
}
