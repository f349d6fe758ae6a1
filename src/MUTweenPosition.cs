using UnityEngine;

/// <summary>
/// Moves the object (local position) between two points over <see cref="duration"/> seconds:
/// Play(true) from <see cref="from"/> to <see cref="to"/>, Play(false) from <see cref="to"/> back to <see cref="from"/>.
/// When neither point is set, both are the position the object starts at.
/// </summary>
public class MUTweenPosition : MonoBehaviour
{
    public Vector3 from = Vector3.zero;
    public Vector3 to = Vector3.zero;
    public float duration = 0.2f;
    public bool ignoreTimeScale = true;

    private bool pointsChecked = false;
    private bool playing = false;
    private bool forward = true;
    private float elapsed = 0f;

    private void Awake()
    {
        CheckPoints();
    }

    public void Play(bool forward)
    {
        CheckPoints();

        this.forward = forward;
        elapsed = 0f;
        playing = true;

        if (duration <= 0f)
        {
            playing = false;
            transform.localPosition = forward ? to : from;
            return;
        }

        transform.localPosition = forward ? from : to;
    }

    private void Update()
    {
        if (!playing)
            return;

        elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        float t = Mathf.Clamp01(elapsed / duration);
        transform.localPosition = forward ? Vector3.Lerp(from, to, t) : Vector3.Lerp(to, from, t);

        if (t >= 1f)
            playing = false;
    }

    private void CheckPoints()
    {
        if (pointsChecked)
            return;

        pointsChecked = true;
        if (from == Vector3.zero && to == Vector3.zero)
        {
            from = transform.localPosition;
            to = transform.localPosition;
        }
    }
}
