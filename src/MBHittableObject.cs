/// <summary>
/// Holds only a nested HitResult class that declares no members.
/// </summary>
public class MBHittableObject
{
    public class HitResult
    {

    };

}
