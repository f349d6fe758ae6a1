/// <summary>
/// 상대에게 끌려 붙기.
/// </summary>
public class MagnetismSignal : ISignalStructure
{
    public float distance;
    public float speed;
}
