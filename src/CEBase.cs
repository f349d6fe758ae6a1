/// <summary>
/// Base camera effect. Every hook does nothing, and IsDestroy stays false unless a subclass
/// overrides it.
/// </summary>
public class CEBase
{
    static public int sUniqueCount = 0x1;

    public int          UniqueID;                   // 고유 ID
    public GCamera      rootCamera;                 // 최상위 카메라

    public CEBase()
    {
        // IDs start at 1 and rise by one per instance.
        UniqueID = sUniqueCount++;                  // 카메라 효과를 구분하기 위해서 고유 ID 부여
    }

    public virtual void    Active(GCameraBase camera){}                 // 현재 활성화된 카메라의 ClientCamera

    public virtual void    Deactive(GCameraBase camera){}              // 현재 비활성화된 카메라의 ClientCamera

    public virtual void    Process(){}                                 // 카메라 연출 처리

    public virtual bool    IsDestroy()                                   // 카메라 연출을 제거할 수 있는지 확인
    {
        return false;
    }
}
