/// <summary>
/// Tutorial steps (Korean), keyed by TutorialGuide step.
/// </summary>
public class THTutorialTable : ITableHeader<int>
{
    public int    missionClearCount;                         // 0 = no counter
    public string title = string.Empty;
    public string tip = string.Empty;
    public string mission = string.Empty;                    // format string: {0} done, {1} needed
}
