/*
 * Adds a static Instance to a single-instance UI: Awake stores the object and OnDestroy, after the
 * base unregisters its type, clears it; reading Instance while null asks UIMng to create the
 * prefab named after T's full type name.
 */
using UnityEngine;

public class UISingletonBase<T> : UISingleBase where T : Component
{
    static private T _instance = null;

    static public T Instance
    {
        get
        {
            if (_instance == null)
            {
                Singleton<UIMng>.Instance.CreateUI<T>(typeof(T).ToString());
            }
            return _instance;
        }
        protected set { _instance = value; }
    }

    protected override void Awake()
    {
        base.Awake();

        Instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        base.OnDestroy();
        Instance = null;
    }
}
