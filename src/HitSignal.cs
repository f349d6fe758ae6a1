/// <summary>
/// 공격이 닿는 시점. 상대의 방어/피격 행동과 이 타격의 데미지 비율.
/// </summary>
public class HitSignal : ISignalStructure
{
    public string guardAction = string.Empty;
    public string hitAction = string.Empty;
    public string localAction = string.Empty;
    public string blockAction = string.Empty;
    public string blockTargetAction = string.Empty;
    public float damageRatio = 1f;
}
