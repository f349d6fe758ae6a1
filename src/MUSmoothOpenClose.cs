using UnityEngine;

/// <summary>
/// Open/close effect of a UI: Play(true, sec) grows it to its size, Play(false, sec) shrinks it, over sec
/// seconds of real time (it also plays while the game is paused). At the end it sends
/// "OnFinishMethodOpenClose"(forward) to the UI on the same object (UISingleBase / UIMultiBase), which
/// hides the other UIs on open and deactivates (or gives back) the UI on close.
/// </summary>
public class MUSmoothOpenClose : MonoBehaviour
{
    public float closedScale = 0.7f;            // size when closed, relative to the original size

    private Vector3 originScale = Vector3.one;
    private bool originCached = false;

    private bool playing = false;
    private bool forward = true;
    private float duration = 0f;
    private float elapsed = 0f;
    private float beginOpenness = 1f;
    private float openness = 1f;                // 0 = closed, 1 = open

    private void Awake()
    {
        CacheOrigin();
    }

    public void Play(bool forward, float sec)
    {
        CacheOrigin();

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
        float eased = 1f - (1f - t) * (1f - t);
        Apply(Mathf.Lerp(beginOpenness, forward ? 1f : 0f, eased));

        if (t >= 1f)
            Finish(true);
    }

    private void Finish(bool notify)
    {
        playing = false;
        Apply(forward ? 1f : 0f);

        if (notify)
            SendMessage("OnFinishMethodOpenClose", forward, SendMessageOptions.DontRequireReceiver);

        // closed and put away: back to the original size for whoever shows it next
        if (!forward && this != null && !gameObject.activeInHierarchy)
            Apply(1f);
    }

    private void CacheOrigin()
    {
        if (originCached)
            return;

        originCached = true;
        originScale = transform.localScale;
    }

    private void Apply(float value)
    {
        openness = value;
        transform.localScale = originScale * Mathf.Lerp(closedScale, 1f, value);
    }
}
