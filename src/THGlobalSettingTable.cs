/// <summary>
/// Global numbers keyed by name (attackTimingPerfectRatio, ...).
/// </summary>
public class THGlobalSettingTable : ITableHeader<string>
{
    public float value;
}
