/// <summary>
/// 구간 동안 액션 재생 속도 배율.
/// </summary>
public class SlowMotionSignal : ISignalStructure
{
    public float frame = 1f;
}
