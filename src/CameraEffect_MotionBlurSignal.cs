/// <summary>
/// 카메라 모션 블러.
/// </summary>
public class CameraEffect_MotionBlurSignal : ISignalStructure
{
    public float amount;
    public bool extraBlur;
}
