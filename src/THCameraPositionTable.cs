/// <summary>
/// Battle camera placement, keyed by (allySizeType - 1) * 4 + enemySizeType.
/// </summary>
public class THCameraPositionTable : ITableHeader<int>
{
    public float cameraPositionX;
    public float cameraPositionY;
    public float cameraPositionZ;
    public float cameraRotationX;
    public float cameraRotationY;
    public float cameraRotationZ;
}
