/*
 * Caches parsed action XML files by name and counts references, so every ActionBase that loads the
 * same file shares one list of ActionElements. LoadAction turns a path or TextAsset into a key.
 * GetAction then reuses a live container or revives one from the wait-delete list, and only if
 * neither exists does LoadActionBasic parse the XML and register a new container. RemoveAction
 * lowers the count and parks a container in the wait-delete list when it reaches zero.
 * FlushWaitDelete later runs each container's post-signal callback and destroys its hierarchy
 * object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Xml;
using System.IO;
using System.Linq;
using LitJson;

public class ActionCoreMng : Singleton<ActionCoreMng>
{
	/// <summary>
	/// Holds one parsed file; refCount is the number of LoadAction hits minus RemoveAction calls,
	/// and the three callbacks are captured from the ActionBase that first parsed it.
	/// </summary>
	public class ActionContainer
	{
		public int refCount;
		public string fileName;
		public List<ActionBase.ActionElement> listActionElement = new List<ActionBase.ActionElement>();
		/// <summary>
		/// Maps each action name to its index in listActionElement.
		/// </summary>
		public Dictionary<string, int> dicSearch = new Dictionary<string, int>();
		public List<string> listUsingElement;
		public ActionBase.Func CheckInitSignalFunc;
		public ActionBase.Func CheckPreSignalFunc;
		public ActionBase.Func CheckPostSignalFunc;
		public GameObject rootHierarchy;

		public void UpdateHierarchy()
		{
			// Produces names such as "Hero - RefCount : 1"; in this class it is called once, when
			// the container is created.
			this.rootHierarchy.name = string.Format("{0} - RefCount : {1}", this.fileName, this.refCount);
		}
	}

	/// <summary>
	/// Live containers keyed by file name without extension.
	/// </summary>
	private Dictionary<string, ActionCoreMng.ActionContainer> m_DicContainer = new Dictionary<string, ActionCoreMng.ActionContainer>();

	/// <summary>
	/// Containers whose refCount reached zero; GetAction can still revive them until
	/// FlushWaitDelete releases them.
	/// </summary>
	private List<ActionCoreMng.ActionContainer> m_ListWaitDelete = new List<ActionCoreMng.ActionContainer>();

	private ActionCoreMng()
	{
	}

	public override void Initialization()
	{
		base.Initialization();
	}

	public override void Finalization()
	{
		base.Finalization();
		// First flushes anything already parked. The inner loop keeps removing the first entry,
		// and since each RemoveAction lowers its count by one, the same container is picked until
		// it leaves the dictionary. The final flush then releases everything parked.
		while (this.m_DicContainer.Count > 0)
		{
			this.FlushWaitDelete();
			while (this.m_DicContainer.Count > 0)
			{
				this.RemoveAction(this.m_DicContainer.First<KeyValuePair<string, ActionCoreMng.ActionContainer>>().Value.fileName, null);
			}
			this.FlushWaitDelete();
		}
	}

	/// <summary>
	/// Only checks that a TextAsset exists at the path; nothing is parsed or cached.
	/// </summary>
	public bool IsActionObject(string szFullPathName)
	{
		TextAsset textAsset = Resources.Load(szFullPathName, typeof(TextAsset)) as TextAsset;
		return !(textAsset == null);
	}

	/// <summary>
	/// On a hit, increments refCount and hands the container's name-to-index map to ActionBase
	/// before returning the shared list. Returns null when the name is not cached or an exception
	/// is thrown.
	/// </summary>
	private List<ActionBase.ActionElement> GetAction(string szFileName, ActionBase ActionBase)
	{
		List<ActionBase.ActionElement> result;
		try
		{
			if (this.m_DicContainer.ContainsKey(szFileName))
			{
				ActionCoreMng.ActionContainer actionContainer = this.m_DicContainer[szFileName];
				actionContainer.refCount++;
				ActionBase.SetSearchMap(actionContainer.dicSearch);
				result = actionContainer.listActionElement;
				return result;
			}
			for (int i = 0; i < this.m_ListWaitDelete.Count; i++)
			{
				ActionCoreMng.ActionContainer waitingContainer = this.m_ListWaitDelete[i];
				// The dictionary lookup above uses the default comparer, but this match ignores
				// case; a revived container is re-added under the spelling passed in.
				if (string.Compare(waitingContainer.fileName, szFileName, true) == 0)
				{
					this.m_ListWaitDelete.Remove(waitingContainer);
					waitingContainer.refCount++;
					this.m_DicContainer.Add(szFileName, waitingContainer);
					ActionBase.SetSearchMap(waitingContainer.dicSearch);
					result = waitingContainer.listActionElement;
					return result;
				}
			}
		}
		catch
		{
			result = null;
			return result;
		}
		result = null;
		return result;
	}

	/// <summary>
	/// The key drops folder and extension, so "Action/Hero.xml" is cached as "Hero" and loaded from
	/// the resource "Action/Hero".
	/// </summary>
	public List<ActionBase.ActionElement> LoadAction(string szFileName, ActionBase ActionBase)
	{
		if (string.IsNullOrEmpty(szFileName))
		{
			return null;
		}
		List<ActionBase.ActionElement> action = this.GetAction(Path.GetFileNameWithoutExtension(szFileName), ActionBase);
		if (action != null)
		{
			return action;
		}
		TextAsset textAsset = SundriesFunc.LoadResource<TextAsset>(Path.GetDirectoryName(szFileName) + "/" + Path.GetFileNameWithoutExtension(szFileName));
		if (textAsset == null)
		{
			return null;
		}
		return this.LoadAction(textAsset, ActionBase);
	}

	public List<ActionBase.ActionElement> LoadAction(TextAsset textAsset, ActionBase ActionBase)
	{
		if (textAsset == null)
		{
			return null;
		}
		List<ActionBase.ActionElement> action = this.GetAction(textAsset.name, ActionBase);
		if (action != null)
		{
			return action;
		}
		bool isActionList = false;
		XmlDocument xmlDocument = new XmlDocument();
		// With no resolver, external DTDs and entities are not fetched.
		xmlDocument.XmlResolver = null;
		MemoryStream inStream = new MemoryStream(textAsset.bytes, false);
		xmlDocument.Load(inStream);
		// Any other root element yields null and nothing is cached.
		if (xmlDocument.DocumentElement.Name != "Actions" && xmlDocument.DocumentElement.Name != "ActionList")
		{
			return null;
		}
		if (xmlDocument.DocumentElement.Name == "ActionList")
		{
			isActionList = true;
		}
		if (isActionList)
		{
			return this.LoadActionMulti(textAsset.name, xmlDocument.DocumentElement, ActionBase);
		}
		return this.LoadActionBasic(textAsset.name, xmlDocument.DocumentElement, ActionBase);
	}

	private List<ActionBase.ActionElement> LoadActionMulti(string szFileName, XmlElement RootElement, ActionBase ActionBase)
	{
		return null;
	}

	/// <summary>
	/// Creates the container with refCount 1, because the caller counts as its first user.
	/// </summary>
	private List<ActionBase.ActionElement> LoadActionBasic(string szFileName, XmlElement RootElement, ActionBase ActionBase)
	{
		Debug.Log(szFileName);
		ActionCoreMng.ActionContainer actionContainer = new ActionCoreMng.ActionContainer();
		actionContainer.refCount = 1;
		actionContainer.CheckInitSignalFunc = ActionBase.CheckInitSignalFunc;
		actionContainer.CheckPreSignalFunc = ActionBase.CheckPreSignalFunc;
		actionContainer.CheckPostSignalFunc = ActionBase.CheckPostSignalFunc;
		actionContainer.fileName = szFileName;
		actionContainer.listUsingElement = ActionBase.GetUsingElementList();
		ActionBase.GetUsingElementList().Clear();
		XmlNodeList actionNodes = RootElement.GetElementsByTagName("Action");
		for (int i = 0; i < actionNodes.Count; i++)
		{
			ActionBase.ActionElement actionElement = new ActionBase.ActionElement();
			actionElement.listSignal = new List<ActionSignal>();
			actionElement.dicSearch = new Dictionary<string, List<ActionSignal>>();
			actionElement.dicSearchByArrayIndex = new Dictionary<int, ActionSignal>();
			XmlElement xmlElement = actionNodes[i] as XmlElement;
			// Each of these attributes is required: a missing one throws NullReferenceException on
			// .Value, and a non-numeric number throws from Convert.ToInt32.
			actionElement.usingGroup = xmlElement.Attributes["UsingGroup"].Value;
			actionElement.name = xmlElement.Attributes["Name"].Value;
			actionElement.linkAniName = xmlElement.Attributes["LinkAni"].Value;
			actionElement.nextActionName = xmlElement.Attributes["NextAction"].Value;
			actionElement.length = Convert.ToInt32(xmlElement.Attributes["Length"].Value);
			actionElement.blendFrame = Convert.ToInt32(xmlElement.Attributes["BlendFrame"].Value);
			actionElement.nextActionFrame = Convert.ToInt32(xmlElement.Attributes["NextActionFrame"].Value);
			// The literal "None" means the action has no follow-up.
			if (actionElement.nextActionName == "None")
			{
				actionElement.nextActionName = null;
			}
			XmlNodeList signalNodes = xmlElement.GetElementsByTagName("Signal");
			int count = signalNodes.Count;
			for (int j = 0; j < count; j++)
			{
				ActionSignal actionSignal = new ActionSignal();
				// Records the signal's position in XML order before filtering and sorting, so keys
				// in dicSearchByArrayIndex can have gaps: with signals 0, 1, 2 and signal 1
				// ignored, the keys are 0 and 2.
				actionSignal.signalListArrayIndex = (short)j;
				if (actionSignal.LoadSignal(signalNodes[j] as XmlElement))
				{
					if (!ActionBase.IsIgnoreSignal(actionSignal.signalName))
					{
						actionElement.listSignal.Add(actionSignal);
					}
				}
			}
			// Uses ActionSignal's own ordering; the indices given to the callbacks below refer to
			// this sorted order.
			actionElement.listSignal.Sort();
			foreach (ActionSignal current in actionElement.listSignal)
			{
				if (!actionElement.dicSearch.ContainsKey(current.signalName))
				{
					actionElement.dicSearch[current.signalName] = new List<ActionSignal>();
				}
				actionElement.dicSearch[current.signalName].Add(current);
				// Re-sorts the per-name list after every add, so each list stays ordered the same
				// way as listSignal.
				actionElement.dicSearch[current.signalName].Sort();
			}
			for (int k = 0; k < actionElement.listSignal.Count; k++)
			{
				ActionSignal loadedSignal = actionElement.listSignal[k];
				actionElement.dicSearchByArrayIndex.Add(loadedSignal.signalListArrayIndex, loadedSignal);
			}
			actionContainer.listActionElement.Add(actionElement);
		}
		for (int l = 0; l < actionContainer.listActionElement.Count; l++)
		{
			// Add throws on a duplicate action name, which aborts the load before the container is
			// registered.
			actionContainer.dicSearch.Add(actionContainer.listActionElement[l].name, l);
		}
		ActionBase.SetSearchMap(actionContainer.dicSearch);
		this.m_DicContainer.Add(szFileName, actionContainer);
		for (int m = 0; m < actionContainer.listActionElement.Count; m++)
		{
			ActionBase.ActionElement Element = actionContainer.listActionElement[m];
			bool isUsing = true;
			// An empty using list puts every element in use; otherwise the element's usingGroup
			// must appear in it.
			if (actionContainer.listUsingElement.Count > 0 && !actionContainer.listUsingElement.Exists((string p) => p == Element.usingGroup))
			{
				isUsing = false;
			}
			Element.isUsing = isUsing;
			for (int n = 0; n < Element.listSignal.Count; n++)
			{
				// The init check runs for every signal, and the pre check only for elements in
				// use. Both receive the element index m and the signal index n.
				actionContainer.CheckInitSignalFunc(Element, m, Element.listSignal[n], n, ActionBase);
				if (isUsing)
				{
					actionContainer.CheckPreSignalFunc(Element, m, Element.listSignal[n], n, ActionBase);
				}
			}
		}
		// The object survives scene loads and sits under the singleton's own root object.
		actionContainer.rootHierarchy = new GameObject();
		UnityEngine.Object.DontDestroyOnLoad(actionContainer.rootHierarchy);
		actionContainer.rootHierarchy.transform.parent = Singleton<ActionCoreMng>.rootHierarchy.transform;
		actionContainer.UpdateHierarchy();
		return actionContainer.listActionElement;
	}

	/// <summary>
	/// Accepts either the stored key or a path. refCount never drops below zero, and at zero the
	/// container moves to the wait list. Any exception is swallowed.
	/// </summary>
	public void RemoveAction(string szFileName, ActionBase ActionBase)
	{
		try
		{
			string fileNameWithoutExtension = this.m_DicContainer.ContainsKey(szFileName) ? szFileName : Path.GetFileNameWithoutExtension(szFileName);
			if (!this.m_DicContainer.ContainsKey(fileNameWithoutExtension))
			{
				return;
			}
			if (this.m_DicContainer[fileNameWithoutExtension].refCount > 0)
			{
				this.m_DicContainer[fileNameWithoutExtension].refCount--;
			}
			if (this.m_DicContainer[fileNameWithoutExtension].refCount == 0)
			{
				this.m_ListWaitDelete.Add(this.m_DicContainer[fileNameWithoutExtension]);
				this.m_DicContainer.Remove(fileNameWithoutExtension);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Does not change refCount; an unknown name returns null because the KeyNotFoundException is
	/// caught.
	/// </summary>
	public ActionCoreMng.ActionContainer GetContainer(string szFileName)
	{
		string fileNameWithoutExtension = this.m_DicContainer.ContainsKey(szFileName) ? szFileName : Path.GetFileNameWithoutExtension(szFileName);
		try
		{
			return this.m_DicContainer[fileNameWithoutExtension];
		}
		catch
		{
		}
		return null;
	}

	/// <summary>
	/// Passes null as the ActionBase to the post callback, since none is available at release time.
	/// The callbacks stored at parse time are used instead.
	/// </summary>
	private void ReleaseContainer(ActionCoreMng.ActionContainer Container)
	{
		for (int i = 0; i < Container.listActionElement.Count; i++)
		{
			for (int j = 0; j < Container.listActionElement[i].listSignal.Count; j++)
			{
				Container.CheckPostSignalFunc(Container.listActionElement[i], i, Container.listActionElement[i].listSignal[j], j, null);
			}
			Container.listActionElement[i].listSignal.Clear();
		}
		Container.listActionElement.Clear();
		UnityEngine.Object.Destroy(Container.rootHierarchy);
	}

	/// <summary>
	/// Releases containers in the order they were parked.
	/// </summary>
	public void FlushWaitDelete()
	{
		while (this.m_ListWaitDelete.Count > 0)
		{
			ActionCoreMng.ActionContainer actionContainer = this.m_ListWaitDelete.First<ActionCoreMng.ActionContainer>();
			this.ReleaseContainer(actionContainer);
			this.m_ListWaitDelete.Remove(this.m_ListWaitDelete.First<ActionCoreMng.ActionContainer>());
		}
	}

	public int GetWaitDeleteCount()
	{
		return this.m_ListWaitDelete.Count;
	}

	public int GetActionCount()
	{
		return this.m_DicContainer.Count;
	}

	/// <summary>
	/// Reports the live and waiting counts on separate lines.
	/// </summary>
	public override string ToString()
	{
		string text = "ActionCoreMng";
		text = text + "\r\nTotal Count : " + this.m_DicContainer.Count;
		return text + "\r\nWait Delete Count : " + this.m_ListWaitDelete.Count;
	}
}
