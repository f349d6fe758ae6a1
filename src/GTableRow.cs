/// <summary>
/// Row of a table that has no row class of its own (GTableMng.GetTable(string), e.g. the skill
/// tables named after a MASkillBase class): a string key and its "value" column.
/// </summary>
public class GTableRow : ITableHeader<string>
{
    public string value = string.Empty;
}
