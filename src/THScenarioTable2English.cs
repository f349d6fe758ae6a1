/// <summary>
/// Story scripts (English), replay. Keyed by page (1..n); each column is one script,
/// named by THStageTable.intro / outro; an empty cell ends the script.
/// </summary>
public class THScenarioTable2English : THScenarioTable
{
}
