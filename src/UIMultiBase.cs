/*
 * Base for UI that may exist several times at once, created by UIMng from the pool without
 * registration. Opening activates the object and plays any MUSmoothOpenClose or MUFadeOpenClose
 * component; closing runs now or after a delay counted down in Update, and a close with neither
 * component destroys the object at once.
 */
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UIMultiBase : MonoBehaviourEx
{
    /// <summary>
    /// Seconds left before a delayed close; 0 means none pending.
    /// </summary>
    protected float closeDelta = 0f;
    protected float additiveCloseDelta = 0f;

    protected override void Awake()
    {
        base.Awake();

        closeDelta = additiveCloseDelta = 0f;
    }

    public virtual void OpenUI()
    {
        gameObject.SetActive(true);

        MUSmoothOpenClose mu = SundriesFunc.GetComponent<MUSmoothOpenClose>(gameObject);
        MUFadeOpenClose muf = SundriesFunc.GetComponent<MUFadeOpenClose>(gameObject);
        if (mu) mu.Play(true, 0.2f);
        if (muf) muf.Play(true, 0.05f);
        if (mu == null && muf == null)
        {
            OnFinishMethodOpenClose(true);
        }
    }

    /// <summary>
    /// With t above zero only the timer is set, e.g. CloseUI(2) closes about two seconds later when
    /// Update calls CloseUI().
    /// </summary>
    public virtual void CloseUI(float t = 0f)
    {
        if (t <= 0f)
        {
            MUSmoothOpenClose mu = SundriesFunc.GetComponent<MUSmoothOpenClose>(gameObject);
            MUFadeOpenClose muf = SundriesFunc.GetComponent<MUFadeOpenClose>(gameObject);
            if (mu) mu.Play(false, 0.2f);
            if (muf) muf.Play(false, 0.05f);
            if (mu == null && muf == null)
            {
                OnFinishMethodOpenClose(false);
            }
        }
        else
        {
            closeDelta = t;
        }
    }

    protected override void Update()
    {
        base.Update();

        if (closeDelta > 0f)
        {
            closeDelta -= Time.deltaTime;

            if (closeDelta <= 0f)
            {
                CloseUI();
            }
        }

        if (additiveCloseDelta > 0f)
        {
            additiveCloseDelta -= Time.deltaTime;

            if (additiveCloseDelta <= 0f)
            {
                // CloseUI(-1) takes the immediate path, since any t at or below zero closes now.
                CloseUI(-1);
            }
        }
    }

    private void OnFinishMethodOpenClose(bool forward)
    {
        if (forward)
        {
            MUHideOtherUI mu = SundriesFunc.GetComponent<MUHideOtherUI>(this.gameObject);
            if (mu != null) mu.HideOtherUI(true);
        }
        else
        {
            MUHideOtherUI mu = SundriesFunc.GetComponent<MUHideOtherUI>(this.gameObject);
            if (mu != null) mu.HideOtherUI(false);

            // A multi-instance UI is destroyed on close, whereas UISingleBase only deactivates.
            SundriesFunc.DestroyImmediate(gameObject);
        }
    }

    protected bool MatchingUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.MatchingUIComponent<T>(this, fieldName, throwException);
    }

    protected T GetUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.GetUIComponent<T>(this, fieldName, throwException);
    }
}
