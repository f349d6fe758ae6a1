using UnityEngine;

/// <summary>
/// Open/close effect of a UI that fades it in on open and out on close: the alpha of the CanvasGroup on the
/// same object, when there is one (see MUOpenCloseBase).
/// </summary>
public class MUFadeOpenClose : MUOpenCloseBase
{
    private CanvasGroup canvasGroup;
    private float originAlpha = 1f;

    protected override void CacheOrigin()
    {
        canvasGroup = GetComponent<CanvasGroup>();
        if (canvasGroup != null)
            originAlpha = canvasGroup.alpha;
    }

    protected override void Apply(float value)
    {
        openness = value;
        if (canvasGroup != null)
            canvasGroup.alpha = originAlpha * value;
    }
}
