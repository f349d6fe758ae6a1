/// <summary>
/// 타격 순간 멈춤.
/// </summary>
public class FreezeSignal : ISignalStructure
{
    public float time;
}
