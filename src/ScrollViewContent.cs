/*
 * Tracks the item objects under a scroll view's content. It pre-allocates pooled copies of the
 * item prefab, collects existing children at Start, and adds or removes items. listItems stays in
 * step with the children it creates or destroys.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScrollViewContent : MonoBehaviourEx 
{
    public UIItemBase uiItem;
    public int allocCapacity = 10;

    List<GameObject> listItems = new List<GameObject>();
    public List<GameObject> listItem { get { return listItems; } }

    protected override void Awake()
    {
        base.Awake();
        Singleton<ObjectPoolMng>.Instance.Allocation(uiItem.gameObject, allocCapacity);
    }

    protected override void Start()
    {
        base.Start();

        for (int i = 0; i < gameObject.transform.childCount; ++i)
        {
            Transform trans = gameObject.transform.GetChild(i);
            listItems.Add(trans.gameObject);
        }
    }

    /// <summary>
    /// Returns null and adds nothing when instantiation fails or the copy has no T component.
    /// </summary>
    public T AddItem<T>() where T : UIItemBase
    {
        GameObject goItem = SundriesFunc.Instantiate(uiItem.gameObject);
        if (null == goItem)
            return null;

        T item = SundriesFunc.GetComponent<T>(goItem);
        if (null == item)
        {
            Debug.LogWarning("Not the same component. " + typeof(T));
            return null;
        }

        // Passing false keeps the item's local layout values instead of its world position.
        goItem.transform.SetParent(gameObject.transform, false);
        listItems.Add(goItem);

        return item;
    }

    public bool RemoveItem(GameObject item)
    {
        // An object not in the list is left alone and the call returns false; a listed one is
        // removed and destroyed.
        GameObject target = listItems.Find((GameObject p) => { return p == item; });
        if (null == target)
            return false;

        listItems.Remove(item);
        SundriesFunc.DestroyImmediate(target);

        return true;
    }

    public bool RemoveItem(int index)
    {
        if (index < 0 || index >= listItem.Count)
            return false;

        GameObject goItem = listItems[index];
        listItems.RemoveAt(index);
        SundriesFunc.DestroyImmediate(goItem);

        return true;
    }

    /// <summary>
    /// Destroys every tracked object, including the children collected at Start.
    /// </summary>
    public void RemoveAll()
    {
        foreach (var item in listItems)
        {
            SundriesFunc.DestroyImmediate(item);
        }

        listItems.Clear();
    }
}
