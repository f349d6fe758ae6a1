using UnityEngine;

/// <summary>
/// A timer over <see cref="maxValue"/> seconds that advances each time <see cref="Update"/> is called.
/// - Decrease : ratio 1 -> 0, value = seconds left.
/// - Increase : ratio 0 -> 1, value = seconds passed.
/// - Loop     : like Decrease, but starts again when it reaches 0 and never ends.
/// Update() returns true while running, including the frame it ends on, and false when idle.
/// Reset with a duration of 0 (or less) stops it.
/// </summary>
public class DeltaImp
{
    public enum VariationType
    {
        Decrease,
        Increase,
        Loop,
    }

    public enum CustomRatioDir
    {
        Forward,        // rises 0 -> 1 over the last part of the run
        Backward,       // rises 0 -> 1 over the first part of the run
    }

    private const float END_EPSILON = 0.00001f;      // absorbs float error of summed frame times

    private float currentValue;         // seconds left
    private float duration;
    private VariationType variationType = VariationType.Decrease;
    private bool ignoreTimeScale;
    private bool active;

    /// <summary>
    /// A new, stopped timer each time (callers keep it and Reset it later).
    /// </summary>
    public static DeltaImp zero
    {
        get { return new DeltaImp(0f, VariationType.Decrease); }
    }

    /// <param name="max">duration in seconds; the timer starts at once when it is above 0</param>
    /// <param name="ignoreTimeScale">true: runs on unscaled time (keeps going while Time.timeScale is 0)</param>
    public DeltaImp(float max, VariationType type, bool ignoreTimeScale = false)
    {
        Reset(max, type, ignoreTimeScale);
    }

    #region Properties

    public bool isActive
    {
        get { return active; }
    }

    public float maxValue
    {
        get { return duration; }
    }

    /// <summary>
    /// Decrease/Loop: seconds left; Increase: seconds passed.
    /// </summary>
    public float value
    {
        get { return ratio * duration; }
    }

    /// <summary>
    /// Decrease/Loop: 1 -> 0; Increase: 0 -> 1.
    /// </summary>
    public float ratio
    {
        get
        {
            float remainRatio = (duration > 0f) ? Mathf.Clamp01(currentValue / duration) : 0f;
            if (variationType == VariationType.Increase)
                return 1f - remainRatio;

            return remainRatio;
        }
    }

    /// <summary>
    /// Share of the run already passed, 0 -> 1, whatever the variation type.
    /// </summary>
    private float progress
    {
        get
        {
            if (duration <= 0f)
                return 1f;

            return 1f - Mathf.Clamp01(currentValue / duration);
        }
    }

    #endregion

    #region Public Func

    /// <summary>
    /// Starts again over <paramref name="max"/> seconds, keeping the variation type and time mode.
    /// </summary>
    public void Reset(float max)
    {
        Reset(max, variationType, ignoreTimeScale);
    }

    public void Reset(float max, VariationType type, bool ignoreTimeScale)
    {
        variationType = type;
        this.ignoreTimeScale = ignoreTimeScale;

        if (max > 0f)
        {
            duration = max;
            currentValue = max;
            active = true;
        }
        else
        {
            duration = 0f;
            currentValue = 0f;
            active = false;
        }
    }

    /// <summary>
    /// Advances the timer by this frame's time.
    /// Returns true while running and on the frame it ends (then isActive is false), false when idle.
    /// </summary>
    public bool Update()
    {
        if (!active)
            return false;

        float deltaTime = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        currentValue -= deltaTime;

        if (currentValue <= END_EPSILON)
        {
            if (variationType == VariationType.Loop && duration > 0f)
            {
                while (currentValue <= 0f)
                    currentValue += duration;
            }
            else
            {
                currentValue = 0f;
                active = false;
            }
        }

        return true;
    }

    /// <summary>
    /// A ratio 0 -> 1 that moves only during a part (<paramref name="customRatio"/>, 0..1) of the run:
    /// Forward = the last part (0 until then, 1 at the end), Backward = the first part (1 from then on).
    /// </summary>
    public float CustomRatio(float customRatio, CustomRatioDir dir)
    {
        float passed = progress;
        if (customRatio <= 0f)
        {
            if (dir == CustomRatioDir.Forward)
                return (passed >= 1f) ? 1f : 0f;

            return 1f;
        }

        customRatio = Mathf.Min(customRatio, 1f);
        if (dir == CustomRatioDir.Forward)
            return Mathf.Clamp01((passed - (1f - customRatio)) / customRatio);

        return Mathf.Clamp01(passed / customRatio);
    }

    #endregion
}
