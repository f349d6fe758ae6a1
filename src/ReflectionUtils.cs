using System;

public static class ReflectionUtils
{
    /// <summary>
    /// 전역 네임스페이스의 타입 이름으로 타입을 찾는다.
    /// </summary>
    public static Type GetGlobalType(string typeName)
    {
        return Type.GetType(typeName);
    }
}
