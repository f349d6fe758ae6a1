/*
 * Keeps a registry of camera modes (GCameraBase components) on the camera object and switches
 * which one is active. Modes join the registry in their Awake and leave it in OnDestroy. SetActive
 * disables every other registered mode, adds the requested mode as a component if none is
 * registered, calls OnDeactive on the old mode and Activate on the new one with the chosen
 * transition. A black-out coroutine animates the grayscale and colour-curve image effects.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityStandardAssets.ImageEffects;

using Global;

public class GCamera : MonoBehaviourEx
{
    public enum ActiveCameraEffect
    {
        None = 0,
        MovePosition = 1,
        Fade = 2,
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so it refers to the most recently awoken instance.
    /// </summary>
    public static GCamera main = null;

    public Camera cameraBase { get; protected set; }

    public GCameraBase activeCamera = null;

    private List<GCameraBase> listCameras = new List<GCameraBase>();

    [Range(0.0f, 100.0f)]
    public float cameraMoveSpeed = 5.0f;
    [Range(0.0f, 10.0f)]
    public float rotationDistanceY = 1.5f;
    [Range(0.0f, 10.0f)]
    public float rotationDistanceZ = 5.0f;

    public bool originalMoveSpeed = false;

    public List<Vector3> finishPosition = null;
    public List<Vector3> finishRotation = null;
    public Vector3 changePositionAlly = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 changePositionEnamy = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 changeRotationAlly = new Vector3(0.0f, 0.0f, 0.0f);
    public Vector3 changeRotationEnamy = new Vector3(0.0f, 0.0f, 0.0f);

    public ColorCorrectionCurves curves = null;
    public Grayscale grayScale = null;

    protected override void Awake()
    {
        base.Awake();

        main = this;
    }

    void OnDestroy()
    {
        main = null;
    }

    protected override void Start()
    {
        cameraBase = SundriesFunc.GetComponent<Camera>(gameObject);

        base.Start();
    }

    protected override void Update()
    {
        base.Update();
    }

    public void AddCamera(GCameraBase cam)
    {
        // Each mode is registered once; a duplicate reference only logs a warning.
        if (listCameras.Find(p => p == cam) != null)
        {
            Debug.LogWarning(string.Format("Exist Same Camera {0}", cam.GetType()));
            return;
        }

        listCameras.Add(cam);
    }

    public void RemoveCamera(GCameraBase cam)
    {
        // Removing the active mode leaves no active mode rather than a reference to a removed one.
        if (activeCamera == cam)
        {
            activeCamera = null;
        }

        listCameras.Remove(cam);
    }

    public bool IsActive()
    {
        return cameraBase.isActiveAndEnabled;
    }

    /// <summary>
    /// Matches the exact runtime type, so a subclass of T is not found.
    /// </summary>
    public T FindCamera<T>() where T : GCameraBase
    {
        return listCameras.Find(p => p.GetType() == typeof(T)) as T;
    }

    public bool IsActive<T>() where T : GCameraBase
    {
        if (activeCamera == null)
        {
            return false;
        }

        return typeof(T) == activeCamera.GetType();
    }

    /// <summary>
    /// Example: with modes A (active) and B registered, SetActive(typeof(B)) picks A to deactivate
    /// and B to activate, disables A, calls A.OnDeactive(B), then enables B and calls
    /// B.Activate(effectType, delta, A). If the requested type is already active, the same mode is
    /// both targets and receives OnDeactive with itself before it is reactivated.
    /// </summary>
    public GCameraBase SetActive(System.Type type, ActiveCameraEffect effectType = ActiveCameraEffect.MovePosition, float delta = 1.0f)
    {
        GCameraBase activeTarget = null;
        GCameraBase deActiveTarget = null;

        foreach (GCameraBase entry in listCameras)
        {
            if (entry == null) { continue; }

            if ((null == deActiveTarget) && (entry == activeCamera))
            {
                deActiveTarget = entry;
            }

            if ((null == activeTarget) && (entry.GetType() == type))
            {
                activeTarget = entry;
            }
            else
            {
                entry.enabled = false;
            }
        }

        if (activeTarget == null)
        {
            // GCameraBase.Awake looks up the GCamera on the same object, so the new mode registers
            // itself through AddCamera.
            activeTarget = gameObject.AddComponent(type) as GCameraBase;
        }

        if (deActiveTarget != null) { deActiveTarget.OnDeactive(activeTarget); }

        if (activeTarget != null)
        {
            activeTarget.enabled = true;
            activeTarget.Activate(effectType, delta, deActiveTarget);

            activeCamera = activeTarget;
        }

        return activeCamera;
    }

    public T SetActive<T>(ActiveCameraEffect effectType = ActiveCameraEffect.MovePosition, float delta = 1.0f) where T : GCameraBase
    {
        return (T)SetActive(typeof(T), effectType, delta);
    }

    public void SetEmptyCamera()
    {
        // Switches to the mode that has only base behaviour, with no transition.
        SetActive(typeof(GEmptyCamera), GCamera.ActiveCameraEffect.None, 0f);
    }

    /// <summary>
    /// 블랙 아웃
    /// </summary>
    public void ShowBlackOut()
    {
        // Started by method name, so this string must match the coroutine below.
        StartCoroutine("BlackOut");
    }

    /// <summary>
    /// Every 0.03 seconds fTime rises by 0.05 from -0.5. While it is negative it drives the
    /// grayscale ramp offset; from zero on, grayscale is off and saturation follows fTime up to 1,
    /// for about thirty steps in all. Needs curves and grayScale to be assigned.
    /// </summary>
    IEnumerator BlackOut()
    {
        grayScale.enabled = true;

        float fTime = -0.5f;

        grayScale.rampOffset = fTime;
        curves.saturation = 0f;

        while (true)
        {
            fTime += 0.05f;
            if (fTime < 0f)
            {
                grayScale.rampOffset = fTime;
            }
            else 
            {
                grayScale.enabled = false;
            }

            if (fTime >= 0f)
            {
                curves.saturation = fTime;
            }
            if (fTime >= 1f)
            {
                break;
            }

            yield return new WaitForSeconds(0.03f);
        }
    }
}
