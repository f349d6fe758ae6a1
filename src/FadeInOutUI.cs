/*
 * A full-screen black overlay that fades the screen. The static FadeIn and FadeOut find the
 * instance through UIMng and start a fade only from a compatible state. Update drives the image
 * alpha from a DeltaImp and keeps the overlay last among its siblings. It starts in OutWait, fully
 * opaque; FadeIn ends in InWait at alpha 0 and FadeOut ends in OutWait at alpha 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOutUI : UISingleBase 
{
    public enum State
    {
        None,
        FadeIn,         // out -> in
        FadeOut,        // in -> out

        InWait,
        OutWait,
    }

    Image background;
    State currentState;
    DeltaImp deltaImp = DeltaImp.zero;

    protected override void Awake()
    {
        base.Awake();
        background = SundriesFunc.GetComponent<Image>(gameObject);
        background.color = Color.black;

        currentState = State.OutWait;
    }

    protected override void Update ()
    {
        base.Update();
        // Moving the overlay to the last sibling every frame keeps it drawn above UI added later.
        trans.SetSiblingIndex(int.MaxValue);
        Color color = background.color;
        switch (currentState)
        {
            case State.FadeIn:
                // Alpha is written only while the DeltaImp reports an update; once it stops, the
                // matching wait state pins the alpha.
                if (!deltaImp.Update()) break;
                color.a = deltaImp.ratio;
                if (!deltaImp.isActive)
                {
                    currentState = State.InWait;
                }
                break;
            case State.FadeOut:
                if (!deltaImp.Update()) break;
                color.a = deltaImp.ratio;
                if (!deltaImp.isActive)
                {
                    currentState = State.OutWait;
                }
                break;
            case State.InWait:
                color.a = 0f;
                break;
            case State.OutWait:
                color.a = 1f;
                break;
        }
		background.color = color;
    }

    void _FadeIn(float delta = 0.2f)
    {
        // A fade-in may interrupt a running fade-out, but it is ignored while already fading in or
        // fully in.
        if (currentState != State.OutWait && currentState != State.FadeOut)
            return;
        currentState = State.FadeIn;
        // Decrease makes the ratio, and with it the alpha, fall over delta seconds (0.2 by
        // default).
        deltaImp.Reset(delta, DeltaImp.VariationType.Decrease, true);
    }

    void _FadeOut(float delta = 0.2f)
    {
        if (currentState != State.InWait && currentState != State.FadeIn)
            return;

        currentState = State.FadeOut;
        deltaImp.Reset(delta, DeltaImp.VariationType.Increase, true);
    }

    /// <summary>
    /// Returns quietly when UIMng is not initialized or holds no FadeInOutUI, so callers need no
    /// checks of their own.
    /// </summary>
    public static void FadeIn(float delta = 0.2f)
    {
        if (false == Singleton<UIMng>.isInitialized)
            return;

        FadeInOutUI instance = Singleton<UIMng>.Instance.FindUI<FadeInOutUI>();
        if (null == instance)
            return;
        instance._FadeIn(delta);
    }

    public static void FadeOut(float delta = 0.2f)
    {
        if (false == Singleton<UIMng>.isInitialized)
            return;

        FadeInOutUI instance = Singleton<UIMng>.Instance.FindUI<FadeInOutUI>();
        if (null == instance)
            return;
        instance._FadeOut(delta);
    }

    /// <summary>
    /// Reports None when there is no manager or no instance.
    /// </summary>
    public static State CurrentState
    {
        get
        {
            if (false == Singleton<UIMng>.isInitialized)
                return FadeInOutUI.State.None;

            FadeInOutUI instance = Singleton<UIMng>.Instance.FindUI<FadeInOutUI>();
            if (null == instance)
                return FadeInOutUI.State.None;
            return instance.currentState;
        }
    }
}
