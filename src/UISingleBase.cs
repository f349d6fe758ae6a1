/*
 * Base for UI that exists once under the canvas and is reused. Opening activates it, plays its
 * open effect, adds it to UIMng's Escape list unless its name matches a dont-close entry and
 * briefly disables its buttons; closing, now or after a delay, removes it from that list and
 * deactivates it so it can reopen. Destroying it removes its type from UIMng's lookup.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UISingleBase : MonoBehaviourEx
{
    protected float closeDelay = 0f;
    protected float additiveCloseDelta = 0f;

    protected override void Awake()
    {
        base.Awake();

        closeDelay = additiveCloseDelta = 0f;
    }

    public virtual void OpenUI()
    {
        gameObject.SetActive(true);
        // Resetting both timers cancels a delayed close still pending from before the reopen.
        closeDelay = additiveCloseDelta = 0f;

        {
            MUSmoothOpenClose mu = SundriesFunc.GetComponent<MUSmoothOpenClose>(gameObject);
            {
                MUFadeOpenClose muf = SundriesFunc.GetComponent<MUFadeOpenClose>(gameObject);
                if (mu) mu.Play(true, 0.2f);
                if (muf) muf.Play(true, 0.05f);
                if (mu == null && muf == null)
                {
                    OnFinishMethodOpenClose(true);
                }

                AddOpenCloseList();
                // The coroutine is started by method name, so renaming ShowDealy breaks the call
                // without a compile error.
                StartCoroutine("ShowDealy");
            }
        }
    }

    private IEnumerator ShowDealy()
    {
        // GetComponents covers only Buttons on this same object, not its children; they stay
        // non-interactable for one second of scaled game time.
        var buttons = GetComponents<Button>();
        foreach (var button in buttons)
        {
            button.interactable = false;

        }

        yield return new WaitForSeconds(1);


        foreach (var button in buttons)
        {

            button.interactable = true;
        }
    }



    private void AddOpenCloseList()
    {
        // A UI whose object name contains any dontCloseList entry stays out of the list; others go
        // to index 0 so Escape closes the newest first.
        for(int i = 0; i < Singleton<UIMng>.Instance.GetDontClose.Length; i++)
        {
            if (gameObject.name.Contains(Singleton<UIMng>.Instance.GetDontClose[i]))
            {
                return;
            }
        }
        Singleton<UIMng>.Instance.GetListOpenClose.Insert(0, this);
    }

    protected void OnDestroy()
    {
        // Unregisters the type only while Singleton<UIMng>.isInitialized is true.
        if (Singleton<UIMng>.isInitialized)
        {
            Singleton<UIMng>.Instance.DestroyUI(GetType());
      
        }
    }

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
            closeDelay = t;
        }


        // Removal happens even for a delayed close, so the UI leaves the Escape list at once; the
        // CloseUI call when the timer fires finds nothing left to remove.
        if (Singleton<UIMng>.Instance.GetListOpenClose.Count > 0 )
            Singleton<UIMng>.Instance.GetListOpenClose.Remove(this);
    }

    protected override void Update()
    {
        base.Update();

        if (closeDelay > 0f)
        {
            closeDelay -= Time.deltaTime;

            if (closeDelay <= 0f)
            {
                CloseUI();
            }
        }

        if (additiveCloseDelta > 0f)
        {
            additiveCloseDelta -= Time.deltaTime;

            if (additiveCloseDelta <= 0f)
            {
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

            // With neither animation component this runs straight from CloseUI; a
            // MUAutoOpenUIByClose on the object gets Doing before the object is deactivated.
            MUAutoOpenUIByClose autoOpen = SundriesFunc.GetComponent<MUAutoOpenUIByClose>(gameObject);
            if (autoOpen)
            {
                autoOpen.Doing();
            }

             gameObject.SetActive(false);
        }
    }

    protected bool MatchingUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.MatchingUIComponent<T>(this, fieldName, throwException);
    }

    /// <summary>
    /// Unlike the other overload, the component comes back through field instead of being set by
    /// reflection; the result is true when found.
    /// </summary>
    protected bool MatchingUIComponent<T>(string fieldName, out T field, bool throwException) where T : Component
    {
        field = UIMng.GetUIComponent<T>(this, fieldName, throwException);
        return field != null;
    }

    protected T GetUIComponent<T>(string fieldName, bool throwException = true) where T : Component
    {
        return UIMng.GetUIComponent<T>(this, fieldName, throwException);
    }
}
