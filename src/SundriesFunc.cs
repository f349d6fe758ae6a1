using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 잡다한 공용 함수 모음.
/// Resources loading, component lookups (inactive objects included), pooled instantiation and destruction.
/// </summary>
public static class SundriesFunc
{
    #region Resource

    /// <summary>
    /// Loads an asset by its Resources-relative path ("UI/LoginUI", "Effect/rage_effect.prefab", ...).
    /// The extension and a leading "Assets/Resources/" are ignored. Returns null when the asset is missing.
    /// Once the patch has started ResMng, an asset missing from Resources is looked up in the downloaded bundles.
    /// </summary>
    public static T LoadResource<T>(string path) where T : Object
    {
        if (string.IsNullOrEmpty(path))
            return null;

        // Backslashes become '/' and the prefix test ignores case, so
        // "Assets\Resources\UI\LoginUI.prefab" loads "UI/LoginUI".
        string assetPath = path.Replace('\\', '/');
        const string resourcesPrefix = "assets/resources/";
        if (assetPath.ToLower().StartsWith(resourcesPrefix))
            assetPath = assetPath.Substring(resourcesPrefix.Length);

        assetPath = WithoutExtension(assetPath);
        // A path that is only the prefix, or a name like ".prefab", leaves nothing to load.
        if (assetPath.Length == 0)
            return null;

        // Once ResMng is initialized, every load goes through it, including assets inside
        // Resources.
        if (Singleton<ResMng>.isInitialized)
            return Singleton<ResMng>.Instance.Load<T>(assetPath);

        // Resources.Load takes a path without extension, which is why it was stripped above.
        return Resources.Load(assetPath, typeof(T)) as T;
    }

    /// <summary>
    /// "a/b/c.prefab" -> "a/b/c". Only the extension of the last path segment is removed.
    /// </summary>
    public static string WithoutExtension(string path)
    {
        if (string.IsNullOrEmpty(path))
            return path;

        int slash = Mathf.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
        int dot = path.LastIndexOf('.');
        // Only a dot after the last slash counts. "a.b/c" stays as it is, "x.tar.gz" becomes
        // "x.tar", and ".hidden" becomes "".
        if (dot > slash)
            return path.Substring(0, dot);

        return path;
    }

    #endregion

    #region Component

    /// <summary>
    /// The component T on the object, or null when absent.
    /// </summary>
    public static T GetComponent<T>(GameObject go) where T : Component
    {
        if (go == null)
            return null;

        T component = go.GetComponent<T>();
        // Unity's == treats a destroyed component as null, so callers get a real null instead.
        if (component == null)
            return null;

        return component;
    }

    /// <summary>
    /// Every component T on the object (an empty list when there is none).
    /// </summary>
    public static List<T> GetComponents<T>(GameObject go) where T : Component
    {
        List<T> listComponent = new List<T>();
        if (go == null)
            return listComponent;

        T[] components = go.GetComponents<T>();
        if (components == null)
            return listComponent;

        foreach (T component in components)
        {
            if (component != null)
                listComponent.Add(component);
        }
        return listComponent;
    }

    /// <summary>
    /// The first component T found on the object or its descendants (depth first, the object itself first)
    /// whose GameObject is named exactly <paramref name="name"/> (null = any name).
    /// Inactive objects are searched too unless <paramref name="includeInactive"/> is false.
    /// </summary>
    public static T GetComponentInChildren<T>(GameObject go, string name = null, bool includeInactive = true) where T : Component
    {
        if (go == null)
            return null;

        return FindComponentInChildren<T>(go.transform, name, includeInactive);
    }

    /// <summary>
    /// Every component T on the object and its descendants (depth first, the object itself first)
    /// whose GameObject is named exactly <paramref name="name"/> (null = any name).
    /// Like Unity, inactive objects are skipped unless <paramref name="includeInactive"/> is true.
    /// </summary>
    public static List<T> GetComponentsInChildren<T>(GameObject go, string name = null, bool includeInactive = false) where T : Component
    {
        List<T> listComponent = new List<T>();
        if (go == null)
            return listComponent;

        CollectComponentsInChildren<T>(go.transform, name, includeInactive, listComponent);
        return listComponent;
    }

    private static T FindComponentInChildren<T>(Transform trans, string name, bool includeInactive) where T : Component
    {
        if (trans == null)
            return null;

        GameObject go = trans.gameObject;
        // An inactive object prunes its whole subtree, since its children are inactive in the
        // hierarchy as well.
        if (!includeInactive && !go.activeInHierarchy)
            return null;

        // A name mismatch only skips this object. Its children are still searched.
        if (name == null || go.name == name)
        {
            T component = go.GetComponent<T>();
            if (component != null)
                return component;
        }

        for (int i = 0; i < trans.childCount; ++i)
        {
            T found = FindComponentInChildren<T>(trans.GetChild(i), name, includeInactive);
            if (found != null)
                return found;
        }

        return null;
    }

    private static void CollectComponentsInChildren<T>(Transform trans, string name, bool includeInactive, List<T> listComponent) where T : Component
    {
        if (trans == null)
            return;

        GameObject go = trans.gameObject;
        if (!includeInactive && !go.activeInHierarchy)
            return;

        if (name == null || go.name == name)
        {
            T[] components = go.GetComponents<T>();
            if (components != null)
            {
                foreach (T component in components)
                {
                    if (component != null)
                        listComponent.Add(component);
                }
            }
        }

        for (int i = 0; i < trans.childCount; ++i)
        {
            CollectComponentsInChildren<T>(trans.GetChild(i), name, includeInactive, listComponent);
        }
    }

    /// <summary>
    /// The first descendant (depth first, inactive ones included) named exactly <paramref name="name"/>, or null.
    /// </summary>
    public static GameObject FindChildObject(GameObject go, string name)
    {
        if (go == null || name == null)
            return null;

        Transform trans = go.transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            GameObject child = trans.GetChild(i).gameObject;
            // Each child is tested before its own children, giving depth-first order. The object
            // itself is never matched.
            if (child.name == name)
                return child;

            GameObject found = FindChildObject(child, name);
            if (found != null)
                return found;
        }

        return null;
    }

    #endregion

    #region Instantiate & Destroy

    public static GameObject Instantiate(GameObject original)
    {
        if (original == null)
            return null;

        return Object.Instantiate(original);
    }

    /// <summary>
    /// pooled: taken from ObjectPoolMng (a pool of poolSize objects is made on first use).
    /// </summary>
    public static GameObject Instantiate(GameObject original, bool pooled, int poolSize)
    {
        if (original == null)
            return null;

        if (pooled)
            return Singleton<ObjectPoolMng>.Instance.Instantiate(original, poolSize);

        return Instantiate(original);
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        GameObject instance = Instantiate(original);
        if (instance == null)
            return null;

        instance.transform.position = position;
        instance.transform.rotation = rotation;
        return instance;
    }

    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, bool pooled, int poolSize)
    {
        if (original == null)
            return null;

        if (pooled)
            return Singleton<ObjectPoolMng>.Instance.Instantiate(original, position, rotation, poolSize);

        return Instantiate(original, position, rotation);
    }

    /// <summary>
    /// Destroys the object after <paramref name="delay"/> seconds; a pooled object goes back to its pool instead.
    /// </summary>
    public static void Destroy(GameObject go, float delay)
    {
        if (go == null)
            return;

        ObjectPoolComponent poolComponent = go.GetComponent<ObjectPoolComponent>();
        // A pool component without poolInfo counts as not pooled, and the object is destroyed
        // normally.
        if (poolComponent != null && poolComponent.poolInfo != null)
        {
            // Negative delays are clamped to 0.
            poolComponent.PoolDestroy(delay > 0f ? delay : 0f);
            return;
        }

        Object.Destroy(go, delay > 0f ? delay : 0f);
    }

    /// <summary>
    /// Destroys the object now; a pooled object goes back to its pool instead.
    /// </summary>
    public static void DestroyImmediate(GameObject go)
    {
        if (go == null)
            return;

        ObjectPoolComponent poolComponent = go.GetComponent<ObjectPoolComponent>();
        if (poolComponent != null && poolComponent.poolInfo != null)
        {
            poolComponent.PoolDestroy(0f);
            return;
        }

        Object.DestroyImmediate(go);
    }

    #endregion

    #region Etc

    /// <summary>
    /// Sets the layer of the object and all its descendants.
    /// </summary>
    public static void ChangeLayer(GameObject go, int layer)
    {
        if (go == null)
            return;

        // Unity layers are 0-31. An out-of-range layer leaves the whole tree unchanged.
        if (layer < 0 || layer > 31)
            return;

        go.layer = layer;

        Transform trans = go.transform;
        for (int i = 0; i < trans.childCount; ++i)
        {
            ChangeLayer(trans.GetChild(i).gameObject, layer);
        }
    }

    /// <summary>
    /// 60 = normal play, a small value (0.1) = hit-stop.
    /// </summary>
    public static void ChangeFps(float fps)
    {
        int frameRate = Mathf.RoundToInt(fps);
        // Rounded, then held at 1 or more. The hit-stop value 0.1 rounds to 0 and is set to 1 fps;
        // 59.6 becomes 60.
        if (frameRate < 1)
            frameRate = 1;

        Application.targetFrameRate = frameRate;
    }

    public static Color ChangeAlpha(Color color, float alpha)
    {
        return new Color(color.r, color.g, color.b, alpha);
    }

    #endregion
}
