/// <summary>
/// 스킬 컷신의 타격 시점. 패킷 인자로도 쓰인다.
/// </summary>
public class SkillHitSignal : ISignalStructure
{
    public string hitAction = string.Empty;

    public SkillHitSignal()
    {
    }
}
