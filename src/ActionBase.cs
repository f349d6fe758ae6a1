/*
 * Holds the action elements loaded from an XML text asset and answers lookups of elements and
 * their signals by name or index. LoadAction hands the asset to the ActionCoreMng singleton, which
 * returns the element list. OnLoadAction then fills unset lengths and frames from the Animation
 * clips, and FreeAction undoes the load and removes the entry from the manager. Which elements are
 * in use is tracked through a list of group names. Before loading, that list is buffered in
 * listUsingElement; afterwards it lives in the manager's container for actionFileName, and
 * RefreshUsingElement compares it with each element's usingGroup and fires the pre or post signal
 * callbacks whenever an element's state changes.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class ActionBase : MonoBehaviourEx
{
    /// <summary>
    /// One named action: the clip it links to, the next action and the frame at which to switch,
    /// its length and blend in frames, and its signals. Signals are indexed by position and by
    /// name, with a list per name because several signals can share one.
    /// </summary>
    public class ActionElement
    {
        public string name;
        public string linkAniName;
        public string nextActionName;
        /// <summary>
        /// Length in frames; -1 means it is taken from the linked clip by CalcElementAniLength.
        /// </summary>
        public int length;
        public int blendFrame;
        public int nextActionFrame;
        public List<ActionSignal> listSignal;
        public Dictionary<string, List<ActionSignal>> dicSearch;
        public Dictionary<int, ActionSignal> dicSearchByArrayIndex;
        /// <summary>
        /// Group name matched against the using list in RefreshUsingElement; isUsing records
        /// whether the pre callbacks have run without matching post callbacks.
        /// </summary>
        public string usingGroup;
        public bool isUsing;

        /// <summary>
        /// Returns the index-th signal with this name, or null when the name is absent or the index
        /// is out of range, since any exception from the lookup is swallowed.
        /// </summary>
        public ActionSignal GetSignal(string name, int index = 0)
        {
            try
            {
                return dicSearch[name][index];
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Returns the element's own list for the name, not a copy, so a caller that changes it
        /// changes the element; null when the name is absent.
        /// </summary>
        public List<ActionSignal> GetSignals(string name)
        {
            try
            {
                return dicSearch[name];
            }
            catch
            {
                return null;
            }
        }
    }

    /// <summary>
    /// 행동 요소(엘리먼트) 리스트
    /// </summary>
    public List<ActionElement> listActionElement { get; protected set; }

    /// <summary>
    /// Loaded in Start when assigned, and set to null after a successful load.
    /// </summary>
    public TextAsset actionXml;

    /// <summary>
    /// Key for fetching this action's container from ActionCoreMng and for removing it on free;
    /// empty until a load.
    /// </summary>
    protected string actionFileName = string.Empty;

    protected Animation m_Animation;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start() 
	{
		base.Start();

		m_Animation = gameObject.GetComponent<Animation>();

		if(actionXml != null)
		{
			LoadAction(actionXml);
		}
	}

    /// <summary>
    /// XML 로드
    /// </summary>
    /// <param name="textAsset">대상 XML</param>
    /// <returns> 로딩 성공 여부</returns>
    public bool LoadAction(TextAsset textAsset)
    {
        // A second load does nothing and reports success, so FreeAction must run first before a
        // different asset can be loaded.
        if (null != listActionElement)
        {
            return true;
        }

        if (null == textAsset)
        {
            return false;
        }

        actionFileName = textAsset.name;

        // A null result means failure and leaves this object unloaded, although actionFileName has
        // already been set.
        listActionElement = Singleton<ActionCoreMng>.Instance.LoadAction(textAsset, this);

        if (null == listActionElement)
        {
            return false;
        }

        actionXml = null;

        // LoadAction can run before Start, so the component is fetched here for
        // CalcElementAniLength, which does no work when it is missing.
        m_Animation = gameObject.GetComponent<Animation>();

        OnLoadAction();

        return true;
    }

    public bool LoadAction(string fullPathName)
    {
        if (null != listActionElement)
        {
            return true;
        }

        // Loads the asset by resource path; the check above means nothing is loaded when an action
        // is already in place.
        TextAsset tempActionXML = SundriesFunc.LoadResource<TextAsset>(fullPathName);

        if (null == tempActionXML)
        {
            return false;
        }
    
        return LoadAction(tempActionXML);
    }

    public bool isLoaded
    {
        get { return null != listActionElement; }
    }

    protected virtual void OnDestroy()
    {
        FreeAction();
    }

    public void FreeAction()
    {
        if (null == listActionElement)  // 이미 프리되었다.
        {
            return;
        }

        // The subclass hook runs while the element list is still available.
        OnFreeAction();

        foreach (ActionElement entry in listActionElement)
        {
            foreach (ActionSignal entry_ in entry.listSignal)
            {
                // Each signal is handed this owner through ResetIgnore before the list is dropped.
                entry_.ResetIgnore(this);
            }
        }

        Singleton<ActionCoreMng>.Instance.RemoveAction(actionFileName, this);

        // Clearing both makes isLoaded false, makes every lookup return its empty result, and lets
        // a later LoadAction run again.
        listActionElement = null;
        dicSearch = null;
    }

    protected virtual void OnLoadAction()
    {
        CalcElementAniLength();
    }

    protected virtual void OnFreeAction()
    {
    }

    /// <summary>
    /// Converts clip lengths in seconds to frames at 30 per second. For a 2-second clip, an element
    /// length of -1 becomes 60, a signal endFrame of -1 also becomes 60, and a startFrame of -1
    /// becomes 0. Elements whose linked clip is missing keep their -1 values.
    /// </summary>
    private void CalcElementAniLength()
    {
        if (null == m_Animation)
        {
            return;
        }

        if (null == listActionElement)
        {
            return;
        }

        foreach (ActionElement element in listActionElement)
        {
            if (null == m_Animation.GetClip(element.linkAniName))
            {
                continue;
            }

            AnimationState clipState = m_Animation[element.linkAniName];

            if (element.length == -1)
            {
                element.length = (int)(clipState.length * 30f);
            }

            foreach (ActionSignal signal in element.listSignal)
            {
                if (signal.startFrame == -1)
                {
                    signal.startFrame = 0;
                }

                if (signal.endFrame == -1)
                {
                    signal.endFrame = (short)(clipState.length * 30f);
                }
            }
        }
    }

    /// <summary>
    /// Group names buffered while no action is loaded, or until the next RefreshUsingElement moves
    /// them into the container.
    /// </summary>
    protected List<string> listUsingElement = new List<string>();

    public void SetUsingElement(List<string> listString)
    {
        // Stores the caller's list itself, so later changes the caller makes to it are seen here.
        listUsingElement = listString;
    }

    /// <summary>
    /// Before loading, the name is buffered locally; after loading, it goes into the container and
    /// takes effect only at the next RefreshUsingElement.
    /// </summary>
    public void AddUsingElement(string elementName)
    {
        if (null == listActionElement)
        {
            listUsingElement.Add(elementName);

            return;
        }

        ActionCoreMng.ActionContainer actionContainer = Singleton<ActionCoreMng>.Instance.GetContainer(actionFileName);
        if (null == actionContainer)
        {
            return;
        }

        actionContainer.listUsingElement.Add(elementName);
    }

    /// <summary>
    /// After clearing, a refresh finds an empty list and returns early, so elements already marked
    /// in use stay marked and get no post callbacks.
    /// </summary>
    public void ClearUsingElement()
    {
        if (null == listActionElement)
        {
            listUsingElement.Clear();

            return;
        }

        ActionCoreMng.ActionContainer actionContainer = Singleton<ActionCoreMng>.Instance.GetContainer(actionFileName);
        if (null == actionContainer)
        {
            return;
        }

        actionContainer.listUsingElement.Clear();
    }

    /// <summary>
    /// Callback arguments: the element, its index in listActionElement, the signal, the signal's
    /// index in listSignal, and this owner.
    /// </summary>
    public delegate void Func(ActionElement element, int elementIndex, ActionSignal signal, int signalArrayIndex, ActionBase actionBase);

    /// <summary>
    /// Each starts as an empty delegate, so it can be invoked with no handler attached.
    /// </summary>
    public Func CheckInitSignalFunc = delegate { };
    public Func CheckPreSignalFunc = delegate { };
    public Func CheckPostSignalFunc = delegate { };
    
    public virtual void RefreshUsingElement()
    {
        if (null == listActionElement)
        {
            return;
        }

        ActionCoreMng.ActionContainer actionContainer = Singleton<ActionCoreMng>.Instance.GetContainer(actionFileName);

        if (actionContainer == null)
        {
            return;
        }

        // A pending local buffer replaces the container's list with a copy and is then emptied, so
        // it is applied only once.
        if (listUsingElement.Count > 0)
        {
            actionContainer.listUsingElement = new List<string>(listUsingElement);
            listUsingElement.Clear();
        }

        // With no group names in use, nothing changes, including elements currently marked as
        // used.
        if (actionContainer.listUsingElement.Count == 0)
        {
            return;
        }

        for (int i = 0; i < listActionElement.Count; ++i)
        {
            // Example: with the list {"A"}, an element of group "A" that is not in use gets
            // CheckPreSignalFunc for each signal and is marked used, while an element of group "B"
            // that was in use gets CheckPostSignalFunc for each signal and is unmarked. Elements
            // whose state already matches get no calls.
            if (actionContainer.listUsingElement.Exists(p => p == listActionElement[i].usingGroup))
            {
                if (!listActionElement[i].isUsing)
                {
                    for (int j = 0; j < listActionElement[i].listSignal.Count; ++j)
                    {
                        CheckPreSignalFunc(listActionElement[i], i, listActionElement[i].listSignal[j], j, this);
                    }

                    listActionElement[i].isUsing = true;
                }
            }
            else
            {
                if (listActionElement[i].isUsing)
                {
                    for (int j = 0; j < listActionElement[i].listSignal.Count; ++j)
                    {
                        CheckPostSignalFunc(listActionElement[i], i, listActionElement[i].listSignal[j], j, this);
                    }

                    listActionElement[i].isUsing = false;
                }
            }
        }
    }

    /// <summary>
    /// 엘리먼트 단위의 사용 가능 체크.
    /// </summary>
    public virtual void RefreshUsingElement(string elementName, bool bUse = true)
    {
        // Switches one element on or off directly, without regard to its usingGroup. It returns
        // unchanged when the container's list is empty or the name is unknown, and runs the pre or
        // post callbacks only when the state actually changes.
        if (null == listActionElement)
        {
            return;
        }

        ActionCoreMng.ActionContainer actionContainer = Singleton<ActionCoreMng>.Instance.GetContainer(actionFileName);

        if (actionContainer == null)
        {
            return;
        }

        if (actionContainer.listUsingElement.Count == 0)
        {
            return;
        }

        int elementIndex = GetElementIndex(elementName);
        if (elementIndex == -1)
        {
            return;
        }

        ActionElement element = GetElement(elementIndex);

        if (bUse) 
        {
            if (!element.isUsing)
            {
                for (int j = 0; j < element.listSignal.Count; ++j)
                {
                    CheckPreSignalFunc(element, elementIndex, element.listSignal[j], j, this);
                }

                element.isUsing = true;
            }            
        }
        else 
        {
            if (element.isUsing)
            {
                for (int j = 0; j < element.listSignal.Count; ++j)
                {
                    CheckPostSignalFunc(element, elementIndex, element.listSignal[j], j, this);
                }

                element.isUsing = false;
            }            
        }
    }

    /// <summary>
    /// The base class answers false for every name; subclasses can override this.
    /// </summary>
    public virtual bool IsIgnoreSignal(string signalName)
    {
        return false;
    }

    public int GetElementCount()
    {
        if (null == listActionElement)
        {
            return 0;
        }

        try
        {
            return listActionElement.Count;
        }
        catch
        {
            return 0;
        }
    }

    public ActionElement GetElement(int index)
    {
        if (null == listActionElement)
        {
            return null;
        }
        try
        {
            return listActionElement[index];
        }
        catch
        {
            return null;
        }
    }

    public ActionElement GetElement(string elementName)
    {
        if (null == listActionElement)
        {
            return null;
        }
        try
        {
            // dicSearch maps an element name to its index in listActionElement; a missing name or
            // an unset map throws, and the result is null.
            return listActionElement[dicSearch[elementName]];
        }
        catch
        {
            return null;
        }
    }

    public int GetElementIndex(string elementName)
    {
        if (null == listActionElement)
        {
            return -1;
        }
        try
        {
            return dicSearch[elementName];
        }
        catch
        {
            return -1;
        }
    }

    public string GetElementName(int elementIndex)
    {
        if (null == listActionElement)
        {
            return string.Empty;
        }

        try
        {
            return listActionElement[elementIndex].name;
        }
        catch
        {
            return string.Empty;
        }
    }

    public virtual bool IsExistAction(string actionName)
    {
        return (GetElementIndex(actionName) != -1)?true:false;
    }

    /// <summary>
    /// Map from element name to index, filled through SetSearchMap and cleared by FreeAction. Name
    /// lookups return their empty results while it is unset.
    /// </summary>
    protected Dictionary<string, int> dicSearch;

    public void SetSearchMap(Dictionary<string, int> DicSearch)
    {
        dicSearch = DicSearch;
    }

    public int GetSignalCount(int elementIndex, string signalName)
    {
        if (null == listActionElement)
        {
            return 0;
        }

        try
        {
            // Counts the signals with this name in one element; returns 0 if the index, the name
            // or the list is missing.
            return listActionElement[elementIndex].dicSearch[signalName].Count;
        }
        catch
        {
            return 0;
        }
    }

    public ActionSignal GetSignal(int elementIndex, string signalName, int index = 0)
    {
        if (null == listActionElement)
        {
            return null;
        }

        try 
        {
            return listActionElement[elementIndex].dicSearch[signalName][index];
        }
        catch
        {
            return null;
        }
    }

    public List<ActionSignal> GetSignals(int elementIndex, string signalName)
    {
        if (null == listActionElement)
        {
            return null;
        }

        try
        {
            return listActionElement[elementIndex].dicSearch[signalName];
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Looks up the element's dicSearchByArrayIndex map by key and returns null when the element or
    /// the key is missing.
    /// </summary>
    public ActionSignal GetSignal(int elementIndex, int nSignalArrayIndex)
    {
        if (null == listActionElement)
        {
            return null;
        }

        try
        {
            return listActionElement[elementIndex].dicSearchByArrayIndex[nSignalArrayIndex];
        }
        catch
        {
            return null;
        }
    }

	public string GetActionFileName()
	{
		return actionFileName;
	}

    /// <summary>
    /// Returns the local buffer, not the container's list; RefreshUsingElement empties it once its
    /// contents have been moved.
    /// </summary>
    public List<string> GetUsingElementList()
    {
        return listUsingElement;
    }
}
