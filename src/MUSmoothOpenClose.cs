using UnityEngine;

/// <summary>
/// Open/close effect of a UI that grows it to its size on open and shrinks it on close (see MUOpenCloseBase).
/// </summary>
public class MUSmoothOpenClose : MUOpenCloseBase
{
    public float closedScale = 0.7f;            // size when closed, relative to the original size

    private Vector3 originScale = Vector3.one;

    protected override void CacheOrigin()
    {
        originScale = transform.localScale;
    }

    protected override float Ease(float t)
    {
        return 1f - (1f - t) * (1f - t);
    }

    protected override void Apply(float value)
    {
        openness = value;
        transform.localScale = originScale * Mathf.Lerp(closedScale, 1f, value);
    }
}
