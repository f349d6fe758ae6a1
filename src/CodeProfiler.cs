using System.Collections.Generic;
using System.Diagnostics;

/// <summary>
/// 이름 붙인 구간의 시간을 잰다. EndTick 이 걸린 시간을 로그로 남긴다.
/// </summary>
public class CodeProfiler : Singleton<CodeProfiler>
{
    private Dictionary<string, Stopwatch> dicTicks = new Dictionary<string, Stopwatch>();

    private CodeProfiler() { }

    public void StartTick(string name)
    {
        dicTicks[name] = Stopwatch.StartNew();
    }

    public void EndTick(string name)
    {
        Stopwatch watch;
        if (!dicTicks.TryGetValue(name, out watch))
            return;

        dicTicks.Remove(name);
        UnityEngine.Debug.Log(string.Format("CodeProfiler {0} : {1} ms", name, watch.ElapsedMilliseconds));
    }
}
