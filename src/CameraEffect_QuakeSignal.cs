/// <summary>
/// 카메라 흔들기.
/// </summary>
public class CameraEffect_QuakeSignal : ISignalStructure
{
    public float peakBeginRatio;
    public float peakEndRatio = 1f;
    public float magnitude;
}
