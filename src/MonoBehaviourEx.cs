/*
 * Base MonoBehaviour that caches its Transform and can replay Start: once Awake and Start have
 * run, setting recycleFirstFrame makes the next Update send a Start message to the object again,
 * and both Start and Update then lower the flag.
 */
using UnityEngine;

public class MonoBehaviourEx : MonoBehaviour
{
    [HideInInspector]
    public bool callAwake = false;
    [HideInInspector]
    public bool callStart = false;
    [HideInInspector]
    public bool recycleFirstFrame;
    private Transform cachedTransform;

    #region Properties

    public Transform trans
    {
        get
        {
            if (cachedTransform == null)
                cachedTransform = GetComponent<Transform>();
            return cachedTransform;
        }
    }

    #endregion

    #region UnityFunctions

    protected virtual void Awake()
    {
        callAwake = true;
    }

    protected virtual void Start()
    {
        callStart = true;
        recycleFirstFrame = false;
    }

    protected virtual void Update()
    {
        if (callAwake && callStart && recycleFirstFrame)
        {
            // SendMessage reaches every component on the GameObject, so their Start methods run
            // again too.
            SendMessage("Start", SendMessageOptions.DontRequireReceiver);
            recycleFirstFrame = false;
        }
    }
    #endregion
}
