using UnityEngine;

/// <summary>
/// A value that follows a target smoothly: each time the target changes, the shown value moves
/// from where it is to the new target over <c>duration</c> seconds.
/// Update(target) is called every frame with the current target and returns the value to show.
/// isIncrease / diffValue tell whether (and by how much) the target rose at this call.
/// </summary>
public class VarianceDeltaImp
{
    private DeltaImp delta;
    private float duration;
    private bool increaseRatio;         // the inner timer's ratio runs 0 -> 1

    private float beginValue;           // shown value when the target last changed
    private float currentValue;         // shown value
    private float targetValue;
    private bool hasTarget = false;

    private bool increase = false;
    private float diff = 0f;

    /// <param name="start">the value shown before the first target</param>
    /// <param name="duration">seconds to reach a new target</param>
    /// <param name="type">variation of the inner timer (Loop behaves like Decrease here)</param>
    /// <param name="ignoreTimeScale">true: runs on unscaled time</param>
    public VarianceDeltaImp(float start, float duration, DeltaImp.VariationType type, bool ignoreTimeScale)
    {
        this.duration = duration;
        if (type == DeltaImp.VariationType.Loop)
            type = DeltaImp.VariationType.Decrease;

        increaseRatio = (type == DeltaImp.VariationType.Increase);
        delta = new DeltaImp(0f, type, ignoreTimeScale);

        beginValue = currentValue = targetValue = start;
    }

    #region Properties

    /// <summary>
    /// True when the target rose at the last Update call.
    /// </summary>
    public bool isIncrease
    {
        get { return increase; }
    }

    /// <summary>
    /// How much the target changed at the last Update call (0 when it did not change).
    /// </summary>
    public float diffValue
    {
        get { return diff; }
    }

    #endregion

    #region Public Func

    /// <summary>
    /// Moves the shown value towards <paramref name="target"/> and returns it.
    /// </summary>
    public float Update(float target)
    {
        increase = false;
        diff = 0f;

        if (!hasTarget || target != targetValue)
        {
            // the first target only starts the move; it is not reported as a rise
            if (hasTarget)
            {
                diff = target - targetValue;
                increase = diff > 0f;
            }
            hasTarget = true;

            beginValue = currentValue;
            targetValue = target;
            delta.Reset(duration);

            if (!delta.isActive)
            {
                currentValue = targetValue;
                return currentValue;
            }
        }

        if (delta.Update())
        {
            float progress = increaseRatio ? delta.ratio : 1f - delta.ratio;
            currentValue = Mathf.Lerp(beginValue, targetValue, progress);
        }
        else
        {
            currentValue = targetValue;
        }

        return currentValue;
    }

    #endregion
}
