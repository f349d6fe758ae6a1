using UnityEngine;

/// <summary>
/// Open/close effect of a UI (MUSmoothOpenClose, MUFadeOpenClose): Play(true, sec) opens it, Play(false, sec)
/// closes it, over sec seconds of real time (it also plays while the game is paused). At the end it sends
/// "OnFinishMethodOpenClose"(forward) to the UI on the same object (UISingleBase / UIMultiBase), which
/// hides the other UIs on open and deactivates (or gives back) the UI on close.
/// </summary>
public abstract class MUOpenCloseBase : MonoBehaviour
{
    private bool originCached = false;

    private bool playing = false;
    private bool forward = true;
    private float duration = 0f;
    private float elapsed = 0f;
    private float beginOpenness = 1f;
    protected float openness = 1f;              // 0 = closed, 1 = open

    // the look when open, taken once
    protected abstract void CacheOrigin();

    // the look at openness value (0 = closed, 1 = open)
    protected abstract void Apply(float value);

    protected virtual float Ease(float t)
    {
        return t;
    }

    private void Awake()
    {
        Cache();
    }

    private void Cache()
    {
        if (originCached)
            return;

        originCached = true;
        CacheOrigin();
    }

    public void Play(bool forward, float sec)
    {
        Cache();

        this.forward = forward;
        duration = sec;
        elapsed = 0f;
        beginOpenness = forward ? 0f : openness;
        playing = true;

        if (sec <= 0f || !gameObject.activeInHierarchy)
        {
            Finish(gameObject.activeInHierarchy);
            return;
        }

        Apply(beginOpenness);
    }

    private void Update()
    {
        if (!playing)
            return;

        elapsed += Time.unscaledDeltaTime;
        float t = (duration > 0f) ? Mathf.Clamp01(elapsed / duration) : 1f;
        Apply(Mathf.Lerp(beginOpenness, forward ? 1f : 0f, Ease(t)));

        if (t >= 1f)
            Finish(true);
    }

    private void Finish(bool notify)
    {
        playing = false;
        Apply(forward ? 1f : 0f);

        if (notify)
            SendMessage("OnFinishMethodOpenClose", forward, SendMessageOptions.DontRequireReceiver);

        // closed and put away: back to the open look for whoever shows it next
        if (!forward && this != null && !gameObject.activeInHierarchy)
            Apply(1f);
    }
}
