/*
 * Base for one camera mode that GCamera switches between. Awake registers the mode with the
 * GCamera on the same object. Activate records the camera's current pose and starts a transition
 * timer; the next LateUpdate calls OnActive, then moves or snaps toward that pose until the timer
 * ends, when OnActived and the previous mode's OnDeactived fire. Each mode also runs its camera
 * effects every LateUpdate and drops those that report they are finished.
 */
using UnityEngine;
using System.Collections.Generic;

using Global;

public class GCameraBase : MonoBehaviourEx
{
    protected GCamera rootCamera = null;

    protected GCameraBase deactiveCamera = null;

	private bool firstActive = false;

	private List<CEBase> listCameraEffect = new List<CEBase>();

    protected Vector3 beginPos = Vector3.zero;
    protected Vector3 beginForward = Vector3.zero;
    protected Vector3 beginRight = Vector3.zero;
    protected Vector3 beginUp = Vector3.zero;

    private DeltaImp beginDeltaImp = DeltaImp.zero;
    private GCamera.ActiveCameraEffect activeCameraEffect = GCamera.ActiveCameraEffect.MovePosition;

    /// <summary>
    /// True while the activation transition is still running.
    /// </summary>
    protected bool DoActiveEffect()
    {
        return beginDeltaImp.isActive;
    }

    /// <summary>
    /// Hooks for subclasses: OnActive and OnDeactive come at the start of a switch, OnActived and
    /// OnDeactived when the transition finishes.
    /// </summary>
    public virtual void OnActive(GCameraBase camDeactive) { }
    public virtual void OnDeactive(GCameraBase camActive) { }

    public virtual void OnActived() { }
    public virtual void OnDeactived() { }

	protected override void Awake()
	{
		base.Awake();

        rootCamera = SundriesFunc.GetComponent<GCamera>(gameObject);
        if(rootCamera != null)
        {
            rootCamera.AddCamera(this);
        }
	}

	protected override void Start()
	{
		base.Start();
	}

	void OnDestroy()
	{
        rootCamera.RemoveCamera(this);
	}

    public void Activate(GCamera.ActiveCameraEffect effectType, float effectDelta, GCameraBase deactiveCam)
    {
        activeCameraEffect = effectType;

        switch (activeCameraEffect)
        {
            case GCamera.ActiveCameraEffect.None:
                {
                    beginDeltaImp.Reset(0);
                }
                break;
            case GCamera.ActiveCameraEffect.Fade:
                {
                    // With no previous mode, the fade uses a duration of 0.01 instead of
                    // effectDelta.
                    if (deactiveCam != null)
                        beginDeltaImp.Reset(effectDelta);
                    else
                        beginDeltaImp.Reset(0.01f);

                    FadeInOutUI.FadeOut(beginDeltaImp.value);
                }
                break;
            case GCamera.ActiveCameraEffect.MovePosition:
                {
                    beginDeltaImp.Reset(effectDelta);
                }
                break;
        }

        // The pose captured here is what LateUpdate moves or snaps toward during the transition.
        beginPos = rootCamera.trans.position;
        beginForward = rootCamera.trans.forward;
        beginRight = rootCamera.trans.right;
        beginUp = rootCamera.trans.up;

        // OnActive is deferred to the next LateUpdate through this flag.
        firstActive = true;
        deactiveCamera = deactiveCam;
    }

    protected virtual void LateUpdate()
    {
        if (firstActive)
        {
            firstActive = false;
            rootCamera.activeCamera.OnActive(deactiveCamera);
        }

        if (beginDeltaImp.Update())
        {
            // Completion hooks run once the timer is no longer active.
            if (beginDeltaImp.isActive == false)
            {
                rootCamera.activeCamera.OnActived();
                if (deactiveCamera != null) deactiveCamera.OnDeactived();
            }

            switch (activeCameraEffect)
            {
                case GCamera.ActiveCameraEffect.MovePosition :
                    {
                        // Each frame closes part of the remaining gap; the size of that part comes
                        // from MathEx.GetVelocityFactor of the timer's ratio.
                        trans.position = Vector3.Lerp(trans.position, beginPos, MathEx.GetVelocityFactor(beginDeltaImp.ratio));
                        trans.forward = Vector3.Lerp(trans.forward, beginForward, MathEx.GetVelocityFactor(beginDeltaImp.ratio));
                    }
                    break;
                case GCamera.ActiveCameraEffect.Fade :
                    {
                        trans.position = beginPos;
                        trans.forward = beginForward;

                        // The fade-in starts only after the timer has run out.
                        if (!beginDeltaImp.isActive) FadeInOutUI.FadeIn(beginDeltaImp.maxValue);
                    }
                    break;
            }
        }

        ProcessCameraEffect();
    }

    private void ProcessCameraEffect()
    {
        for (int i = 0; i < listCameraEffect.Count; i++)
        {
            listCameraEffect[i].Process();

            if (listCameraEffect[i].IsDestroy())
            {
                listCameraEffect[i].Deactive(this);
                listCameraEffect.RemoveAt(i);
                // Stepping back after RemoveAt keeps the next effect, now shifted into slot i,
                // from being skipped.
                --i;
            }
        }
    }

    public CEBase FindCameraEffectFromUniqueID(int nUniqueID)
    {
        foreach(var vEach in listCameraEffect) 
        {
            if(vEach.UniqueID == nUniqueID) 
            {
                return vEach;
            }
        }

        return null;
    }

	/// <summary>
	/// The effect receives the root camera before Active runs; the returned UniqueID is the handle
	/// used by FindCameraEffectFromUniqueID.
	/// </summary>
	public int AddEffect(CEBase effect)
	{
        effect.rootCamera = rootCamera;
		listCameraEffect.Add(effect);
		
		effect.Active(this);

        return effect.UniqueID;
	}
}
