using System;

/// <summary>
/// 액션 XML 시그널 값 구조체의 기반. 시그널 이름 + "Signal" 클래스가 그 시그널의 값을 받는다.
/// </summary>
public class ISignalStructure
{
    public static ISignalStructure CreateSignalStructure(string name)
    {
        Type type = Type.GetType(name + "Signal");
        if (type == null || !typeof(ISignalStructure).IsAssignableFrom(type))
            return null;

        return (ISignalStructure)Activator.CreateInstance(type);
    }
}
