/// <summary>
/// Story scripts (Korean), first play. Keyed by page (1..n); each column is one script,
/// named by THStageTable.intro / outro; an empty cell ends the script.
/// A page (MainMenu_ScenarioUI.ShowScenario) is e.g. "L1_0_1_0.5]C]R13_0_3_0.5]T1@-text": the left, centre and right actors
/// (id_kind_event_time[_flip]; the letter alone hides the place), T and the speaker's id (title 200000 + id; "?" after it
/// shows "???"), then the text; or "EndScenario" / "Pass".
/// MainMenu_ScenarioUI reads pages 1..n-1, so the last row of each table stays empty.
/// </summary>
public class THScenarioTable : ITableHeader<int>
{
    public string script01 = string.Empty;
    public string script02 = string.Empty;
    public string script03 = string.Empty;
    public string script04 = string.Empty;
    public string script05 = string.Empty;
    public string script06 = string.Empty;
    public string script07 = string.Empty;
    public string script08 = string.Empty;
    public string script09 = string.Empty;
    public string script10 = string.Empty;
    public string script11 = string.Empty;
    public string script12 = string.Empty;
    public string script13 = string.Empty;
    public string script14 = string.Empty;
    public string script15 = string.Empty;
    public string script16 = string.Empty;
    public string script17 = string.Empty;
    public string script18 = string.Empty;
    public string script19 = string.Empty;
    public string script20 = string.Empty;
    public string script21 = string.Empty;
    public string script22 = string.Empty;
    public string script23 = string.Empty;
    public string script24 = string.Empty;
    public string script25 = string.Empty;
    public string script26 = string.Empty;
    public string script27 = string.Empty;
    public string script28 = string.Empty;
    public string script29 = string.Empty;
    public string script30 = string.Empty;
    public string script31 = string.Empty;
    public string script32 = string.Empty;
    public string script33 = string.Empty;
    public string script34 = string.Empty;
    public string script35 = string.Empty;
    public string script36 = string.Empty;
    public string script37 = string.Empty;
    public string script38 = string.Empty;
    public string script39 = string.Empty;
    public string script40 = string.Empty;
}
