/// <summary>
/// Damage ratio taken on a block by guard timing: the curve points at 0%, 10%, ... 100%.
/// </summary>
public class THGuardDamageRatioTable : ITableHeader<int>
{
    public float _0;
    public float _10;
    public float _20;
    public float _30;
    public float _40;
    public float _50;
    public float _60;
    public float _70;
    public float _80;
    public float _90;
    public float _100;
}
