using UnityEngine;

/// <summary>
/// 캐릭터가 따라 움직이는 궤적 (월드 좌표의 꺾은선).
/// </summary>
public class TraceLine : MonoBehaviour
{
    public Vector3[] points = new Vector3[] { new Vector3(-10f, 0f, 0f), new Vector3(10f, 0f, 0f) };

    /// <summary>
    /// 궤적 전체 길이
    /// </summary>
    public float length
    {
        get
        {
            float sum = 0f;
            for (int i = 1; i < points.Length; i++)
                sum += Vector3.Distance(points[i - 1], points[i]);
            return sum;
        }
    }

    /// <summary>
    /// 궤적의 t (0..1) 위치
    /// </summary>
    public Vector3 GetPointAt(float t)
    {
        float remain = Mathf.Clamp01(t) * length;
        for (int i = 1; i < points.Length; i++)
        {
            float part = Vector3.Distance(points[i - 1], points[i]);
            if (remain <= part && part > 0f)
                return Vector3.Lerp(points[i - 1], points[i], remain / part);
            remain -= part;
        }
        return points[points.Length - 1];
    }
}
