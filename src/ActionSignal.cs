/*
 * Holds one timed signal of an action. LoadSignal reads the frame range, ordering and flags from
 * an XML element and builds a signal structure from the signal name. It then passes each Value and
 * SharedValue child to InsertValue, which parses the text by its Type and writes it into the
 * structure's public field of that name. At run time CheckSignal decides on each call whether the
 * signal fires and whether this is its first call. Ignore flags and temporary field backups are
 * kept per ActionBase, keyed by the public currentActionBase field, which callers set before
 * CheckSignal, BackupTempValue or ResetTempValue.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Reflection;
using UnityEngine;

public class ActionSignal : IComparable, ICloneable
{
    #region TempValueInfo
    /// <summary>
    /// One snapshot taken by BackupTempValue: the field, the object holding it, the array slot (-1
    /// for the whole field) and the value read at backup time, which ResetTempValue writes back.
    /// </summary>
    private class TempValueInfo
    {
        public FieldInfo fieldInfo;
        public object   obj;
        public int      index;
        public object   Value;
    }
    #endregion
    #region Properties
    public string signalName
    {
        get;
        set;
    }

    public short signalListArrayIndex
    {
        get;
        set;
    }

    public short startFrame
    {
        get;
        set;
    }

    public short endFrame
    {
        get;
        set;
    }

    public byte order
    {
        get;
        set;
    }

    public bool fixedFrameCheck
    {
        get;
        set;
    }

    public string sharedSignalName
    {
        get;
        set;
    }

    public short groupID
    {
        get;
        set;
    }

    public string nickName
    {
        get;
        set;
    }

    public int hashCode
    {
        get;
        set;
    }

    /// <summary>
    /// Built by LoadSignal from signalName; until then it is null and GetSignalStructureType
    /// reports object.
    /// </summary>
    private ISignalStructure signalStructure = null;
    /// <summary>
    /// Built only when sharedSignalName is set and not "None", then filled from SharedValue
    /// elements.
    /// </summary>
    private ISignalStructure sharedSignalStructure = null;
    /// <summary>
    /// Context for CheckSignal, BackupTempValue and ResetTempValue, set by the caller; while it is
    /// null, Backup and Reset do nothing and CheckSignal treats the signal as not ignored.
    /// </summary>
    public ActionBase currentActionBase = null;
    /// <summary>
    /// Every value parsed by InsertValue, keyed by its attribute name; an Array attribute names an
    /// earlier entry whose int value gives the array length. Value and SharedValue parsing share it
    /// and it is never cleared, so entries persist across LoadSignal calls on this instance.
    /// </summary>
    private Dictionary<string, object> m_DicValue = new Dictionary<string, object>();
    /// <summary>
    /// Backups per action, restored and emptied by ResetTempValue.
    /// </summary>
    private Dictionary<ActionBase, List<TempValueInfo>> m_DicTempValue = new Dictionary<ActionBase, List<TempValueInfo>>();
    /// <summary>
    /// Per-action ignore flags; an action with no entry counts as not ignored.
    /// </summary>
    private Dictionary<ActionBase, bool> m_DicIgnore = new Dictionary<ActionBase, bool>();
    #endregion
    #region Functions
    /// <summary>
    /// Signal Is Ignore
    /// </summary>
    /// <param name="actionBase"></param>
    public bool IsIgnore(ActionBase actionBase)
    {
        // Null or unknown actions are never ignored, so CheckSignal evaluates them normally.
        if (actionBase == null)
            return false;
        if (!m_DicIgnore.ContainsKey(actionBase))
            return false;
        return m_DicIgnore[actionBase];
    }
    /// <summary>
    /// Signal Ignore On/Off
    /// </summary>
    /// <param name="actionBase"></param>
    /// <param name="ignore"></param>
    public void IsIgnore(ActionBase actionBase, bool ignore)
    {
        if (actionBase == null)
            return;
        if (!m_DicIgnore.ContainsKey(actionBase))
            m_DicIgnore.Add(actionBase, ignore);
        else
            m_DicIgnore[actionBase] = ignore;
    }
    public Type GetSignalStructureType()
    {
        // Returns typeof(object) rather than null when no structure has been built.
        if (signalStructure == null)
            return typeof(object);
        return signalStructure.GetType();
    }

    public Type GetSharedSignalStructureType()
    {
        if (sharedSignalStructure == null)
            return typeof(object);
        return sharedSignalStructure.GetType();
    }

    public T GetSignalStructure<T>() where T: ISignalStructure
    {
        // Plain cast, so a T that doesn't match the built structure type throws
        // InvalidCastException.
        return (T)signalStructure;
    }

    public T GetSharedSignalStructure<T>() where T: ISignalStructure
    {
        return (T)sharedSignalStructure;
    }

    /// <summary>
    /// Snapshots a field value, or one element of an array field when index is not -1, under
    /// currentActionBase so ResetTempValue can put it back; the backup has to be taken before the
    /// value is changed. Does nothing while currentActionBase is null.
    /// </summary>
    public void BackupTempValue(FieldInfo fieldInfo, object obj, int index, bool autoClear = true)
    {
        if (currentActionBase == null)
            return;
        TempValueInfo tempValueInfo = new TempValueInfo();
        tempValueInfo.fieldInfo = fieldInfo;
        tempValueInfo.obj = obj;
        tempValueInfo.index = index;
        // Otherwise the field must hold an Array and index selects the element, e.g. index 2 of a
        // float[] field saves just that float.
        if (tempValueInfo.index == -1)
        {
            tempValueInfo.Value = tempValueInfo.fieldInfo.GetValue(tempValueInfo.obj);
        }
        else
        {
            object value = tempValueInfo.fieldInfo.GetValue(tempValueInfo.obj);
            Array array = (Array)value;
            tempValueInfo.Value = array.GetValue(tempValueInfo.index);
        }
        
        // Lists are created lazily, one per action, so backups for different actions never mix.
        if (m_DicTempValue.ContainsKey(currentActionBase) == false)
            m_DicTempValue.Add(currentActionBase, new List<TempValueInfo>());
        m_DicTempValue[currentActionBase].Add(tempValueInfo);
        // autoClear only raises modifyTempValue; the backup is stored either way.
        if (autoClear)
            modifyTempValue = true;
    }

    /// <summary>
    /// Writes every backup for currentActionBase back in the order taken, then empties the list; if
    /// the same field was backed up twice, the later snapshot is written last and is what remains.
    /// </summary>
    public void ResetTempValue()
    {
        if (currentActionBase == null)
            return;
        if (m_DicTempValue.ContainsKey(currentActionBase) == false)
            return;
        List<TempValueInfo> tempValueInfoList = m_DicTempValue[currentActionBase];
        foreach (TempValueInfo tempValueInfo in tempValueInfoList)
        {
            if (tempValueInfo.index == -1)
            {
                tempValueInfo.fieldInfo.SetValue(tempValueInfo.obj, tempValueInfo.Value);
            }
            else
            {
                // For array slots the current array is re-read from the field and changed in
                // place, so the field keeps the same array object.
                object value = tempValueInfo.fieldInfo.GetValue(tempValueInfo.obj);
                Array array = (Array)value;
                array.SetValue(tempValueInfo.Value, tempValueInfo.index);
            }
        }
        // The list is emptied but kept, and the action key stays in the dictionary.
        tempValueInfoList.Clear();
    }

    /// <summary>
    /// Removing the entry makes IsIgnore return false for this action again.
    /// </summary>
    public void ResetIgnore(ActionBase actionBase)
    {
        if (m_DicIgnore.ContainsKey(actionBase) == true)
        {
            m_DicIgnore.Remove(actionBase);
        }
    }

    /// <summary>
    /// Sorts by order first and start frame second, e.g. order 1 at frame 10 comes before order 2
    /// at frame 0; equal order and start frame compare as 0.
    /// </summary>
    public int CompareTo(object obj)
    { 
        ActionSignal item = obj as ActionSignal;
		
		if (order < item.order)
        {
			return -1;
        }
        else if (order > item.order)
        {
			return 1;
        }
		
        return (startFrame < item.startFrame) ? -1 : ((startFrame > item.startFrame) ? 1 : 0);
    }

    /// <summary>
    /// Fills this signal from one XML element and returns false if anything throws while reading
    /// it, for instance when Name, StartFrame, EndFrame, Order or FixedFrameCheck is missing or not
    /// convertible. Properties assigned before the failure keep their new values.
    /// </summary>
    public bool LoadSignal(XmlElement SignalElement)
    {
        try
        {
            signalName = SignalElement.Attributes["Name"].Value;
            startFrame = Convert.ToInt16(SignalElement.Attributes["StartFrame"].Value);
            endFrame = Convert.ToInt16(SignalElement.Attributes["EndFrame"].Value);
            order = Convert.ToByte(SignalElement.Attributes["Order"].Value);
            fixedFrameCheck = Convert.ToBoolean(SignalElement.Attributes["FixedFrameCheck"].Value);
            // Optional attributes fall back to "None", 0 and an empty nickname.
            if (SignalElement.HasAttribute("SharedSignal"))
                sharedSignalName = SignalElement.Attributes["SharedSignal"].Value;
            else
                sharedSignalName = "None";
            if (SignalElement.HasAttribute("GroupID"))
                groupID = Convert.ToInt16(SignalElement.Attributes["GroupID"].Value);
            else
                groupID = 0;
            if (SignalElement.HasAttribute("Nick"))
                nickName = SignalElement.Attributes["Nick"].Value;
            else
                nickName = string.Empty;
            // The structure type is chosen by the signal name, so Name is read first.
            signalStructure = ISignalStructure.CreateSignalStructure(signalName);

            // GetElementsByTagName searches all descendants, so nested Value elements count too,
            // while SharedValue elements do not match this name.
            XmlNodeList elemList = SignalElement.GetElementsByTagName("Value");
            foreach (XmlElement elem in elemList)
            {
                // Each element needs a Type attribute plus at least one other. The first attribute
                // in document order supplies both the field name and its text, so Type must not
                // come first: <Value Speed="2.5" Type="float"/> sets field Speed to 2.5f.
                if (!elem.HasAttribute("Type") || elem.Attributes.Count < 2)
                {
                    Debug.LogWarning("시그널의 속성을 읽을 수 없습니다.");
                    continue;
                }

                string szName = elem.Attributes[0].Name;
                string szValue = elem.Attributes[0].Value;
                string szType = elem.Attributes["Type"].Value;
                string szCustomValue = (!elem.HasAttribute("Custom")) ? string.Empty : elem.Attributes["Custom"].Value;
                string szArray = (!elem.HasAttribute("Array")) ? string.Empty : elem.Attributes["Array"].Value;
                
                // Failures are logged except for object-typed values; in the SharedValue loop
                // below every failure is logged.
                if (!InsertValue(szValue, szName, szType, szCustomValue, szArray, signalStructure) && szType.ToLower() != "object")
                {
                    Debug.LogWarning(szValue + ", " + szName + ", " + szType + ", " + szCustomValue);
                }
            }

            // for shared signal structure
            if (string.IsNullOrEmpty(sharedSignalName) == false &&
                sharedSignalName != "None")
            {
                // "None" is what an absent SharedSignal attribute becomes, so it and an empty name
                // both skip shared parsing; a null shared structure ends loading with success and
                // no shared values.
                sharedSignalStructure = ISignalStructure.CreateSignalStructure(sharedSignalName);
                if (sharedSignalStructure == null)
                    return true;

                elemList = SignalElement.GetElementsByTagName("SharedValue");
                foreach (XmlElement elem in elemList)
                {
                    if (!elem.HasAttribute("Type") || elem.Attributes.Count < 2)
                    {
                        Debug.LogWarning("시그널의 속성을 읽을 수 없습니다.");
                        continue;
                    }

                    string szName = elem.Attributes[0].Name;
                    string szValue = elem.Attributes[0].Value;
                    string szType = elem.Attributes["Type"].Value;
                    string szCustomValue = (!elem.HasAttribute("Custom")) ? string.Empty : elem.Attributes["Custom"].Value;
                    string szArray = (!elem.HasAttribute("Array")) ? string.Empty : elem.Attributes["Array"].Value;

                    if (!InsertValue(szValue, szName, szType, szCustomValue, szArray, sharedSignalStructure))
                    {
                        Debug.LogWarning(szValue + ", " + szName + ", " + szType + ", " + szCustomValue);
                    }
                }
            }
        }
        catch
        {
            // Any exception in the block, from XML access or conversion, becomes a false result
            // with no log.
            return false;
        }

        return true;
    }

    /// <summary>
    /// Parses one text value according to szType, stores it in m_DicValue under szName and, when
    /// currentStructure has a matching public field, assigns it by reflection. Returns false for an
    /// unknown scalar type or any exception, such as a bad number, a missing stringtoint key or too
    /// few array entries.
    /// </summary>
    private bool InsertValue(string szValue, string szName, string szType, string szCustomValue, string szArray, ISignalStructure currentStructure)
    {
        object v = null;
        
        try
        {
            int arrayLength = 0;
            // Array mode needs szArray to name an already parsed value; otherwise the whole text
            // is parsed as one scalar. The named value must be a boxed int or the cast throws,
            // e.g. Count="3" Type="int" read earlier, then Array="Count" with text "4|5|6" yields
            // int[] {4,5,6}.
            if (!string.IsNullOrEmpty(szArray) && m_DicValue.ContainsKey(szArray))
            {
                arrayLength = (int)m_DicValue[szArray];
                // Entries are separated by '|'; entries beyond arrayLength are ignored, while too
                // few throw and the value fails.
                string[] vStrArray = szValue.Split('|');
                switch (szType.ToLower())
                {
                    case "int":
                        v = new int[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((int[])v)[i] = Convert.ToInt32(vStrArray[i]);
                        break;
                    // The min-max variants parse exactly like their plain types.
                    case "intminmax":
                        v = new int[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((int[])v)[i] = Convert.ToInt32(vStrArray[i]);
                        break;
                    case "float":
                        v = new float[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((float[])v)[i] = Convert.ToSingle(vStrArray[i]);
                        break;
                    case "floatminmax":
                        v = new float[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((float[])v)[i] = Convert.ToSingle(vStrArray[i]);
                        break;
                    case "bool":
                        v = new bool[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((bool[])v)[i] = Convert.ToBoolean(vStrArray[i]);
                        break;
                    case "boolean":
                        v = new bool[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((bool[])v)[i] = Convert.ToBoolean(vStrArray[i]);
                        break;
                    case "string":
                        v = new string[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                        {
                            ((string[])v)[i] = vStrArray[i];
                            // For action and bone names the text "none" in any letter case becomes
                            // an empty string, here and in the scalar case.
                            switch (szCustomValue.ToLower())
                            {
                                case "actionname":
                                case "bonename":
                                    if (((string[])v)[i].ToLower() == "none")
                                        ((string[])v)[i] = string.Empty;
                                    break;
                            }
                        }
                        break;
                    case "stringtoint":
                        // Custom holds a lookup such as "Low=0;High=2"; pieces without '=' are
                        // skipped, a repeated key throws, and each entry must be a key, so
                        // "High|Low" gives {2, 0}.
                        Dictionary<string, int> dic = new Dictionary<string, int>();
                        string[] pairList = szCustomValue.Split(';');
                        foreach (string value in pairList)
                        {
                            string[] pair = value.Split('=');
                            if (pair.Length < 2) continue;
                            dic.Add(pair[0], Convert.ToInt32(pair[1]));
                        }

                        v = new int[arrayLength];
                        for (int i = 0; i < arrayLength; i++)
                            ((int[])v)[i] = dic[vStrArray[i]];
                        break;
	                case "vector2":
                        v = new Vector2[arrayLength];
                        Vector2 vector2 = Vector2.zero;
                        for (int i = 0; i < arrayLength; i++)
                        {
                            // Each entry holds comma-separated components, and the vector is built
                            // only when the count matches exactly.
                            string[] curVersorStrArray = vStrArray[i].Split(',');
                            if (curVersorStrArray.Length == 2)
                            {
		                        vector2 = new Vector2((float)Convert.ToDouble(curVersorStrArray[0]), (float)Convert.ToDouble(curVersorStrArray[1]));
                            }
                            ((Vector2[])v)[i] = vector2;
                        }
                        break;
	                case "vector3":
                        v = new Vector3[arrayLength];
                        Vector3 vector3 = Vector3.zero;
                        for (int i = 0; i < arrayLength; i++)
                        {
                            string[] curVersorStrArray = vStrArray[i].Split(',');
                            if (curVersorStrArray.Length == 3)
                            {
		                        vector3 = new Vector3((float)Convert.ToDouble(curVersorStrArray[0]),(float)Convert.ToDouble(curVersorStrArray[1]),(float)Convert.ToDouble(curVersorStrArray[2]));
                            }
                            ((Vector3[])v)[i] = vector3;
                        }
                        break;
                    case "vector4":
                        v = new Vector4[arrayLength];
                        Vector4 vector4 = Vector4.zero;
                        for (int i = 0; i < arrayLength; i++)
                        {
                            string[] curVersorStrArray = vStrArray[i].Split(',');
                            if (curVersorStrArray.Length == 4)
                            {
		                        vector4 = new Vector4((float)Convert.ToDouble(curVersorStrArray[0]),(float)Convert.ToDouble(curVersorStrArray[1]),(float)Convert.ToDouble(curVersorStrArray[2]),(float)Convert.ToDouble(curVersorStrArray[3]));
                            }
                            ((Vector4[])v)[i] = vector4;
                        }
                        break;
	                case "color":
                        v = new Color[arrayLength];
                        Color color = Color.white;
                        for (int i = 0; i < arrayLength; i++)
                        {
                            string[] curVersorStrArray = vStrArray[i].Split(',');
                            if (curVersorStrArray.Length == 4)
                            {
		                        color = new Color((float)Convert.ToDouble(curVersorStrArray[0]),(float)Convert.ToDouble(curVersorStrArray[1]),(float)Convert.ToDouble(curVersorStrArray[2]),(float)Convert.ToDouble(curVersorStrArray[3]));
                            }
                            ((Color[])v)[i] = color;
                        }
                        break;
                    case "object":
                        // Object values are asset paths loaded through SundriesFunc.LoadResource
                        // with the asset type named in Custom; a Custom not listed leaves the
                        // value null.
                        switch (szCustomValue.ToLower())
                        {
                            case "gameobject":
                                v = new GameObject[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                    ((GameObject[])v)[i] = SundriesFunc.LoadResource<GameObject>(vStrArray[i]);
                                break;
                            case "textasset":
                                // TextAsset arrays use object[] because an entry can become a
                                // string: when loading returns null and the path starts with
                                // "Assets/Script/", the file name without extension is kept, e.g.
                                // "Assets/Script/AI/Boss.txt" becomes "Boss".
                                v = new object[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                {
                                    ((object[])v)[i] = SundriesFunc.LoadResource<TextAsset>(vStrArray[i]);
                                    if (((object[])v)[i] == null)
                                    {
                                        if (vStrArray[i].IndexOf("Assets/Script/") == 0)
                                        {
                                            ((object[])v)[i] = Path.GetFileNameWithoutExtension(vStrArray[i]);
                                        }
                                    }
                                }
                                break;
                            case "texture":
                                v = new Texture[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                    ((Texture[])v)[i] = SundriesFunc.LoadResource<Texture>(vStrArray[i]);
                                break;
                            case "audioclip":
                                v = new AudioClip[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                    ((AudioClip[])v)[i] = SundriesFunc.LoadResource<AudioClip>(vStrArray[i]);
                                break;
                            case "mesh":
                                v = new Mesh[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                    ((Mesh[])v)[i] = SundriesFunc.LoadResource<Mesh>(vStrArray[i]);
                                break;
                            case "material":
                                v = new Material[arrayLength];
                                for (int i = 0; i < arrayLength; i++)
                                    ((Material[])v)[i] = SundriesFunc.LoadResource<Material>(vStrArray[i]);
                                break;
                        }

                        break;
                }
            }
            else
            {
                // Scalar mode; an unknown type returns false before anything is stored.
                switch (szType.ToLower())
                {
                    case "int":
                        v = System.Convert.ToInt32(szValue);
                        break;
                    case "intminmax":
                        v = System.Convert.ToInt32(szValue);
                        break;
                    case "float":
                        v = System.Convert.ToSingle(szValue);
                        break;
                    case "floatminmax":
                        v = System.Convert.ToSingle(szValue);
                        break;
                    case "bool":
                        v = System.Convert.ToBoolean(szValue);
                        break;
                    case "boolean":
                        v = System.Convert.ToBoolean(szValue);
                        break;
                    case "string":
                        v = szValue;
                        switch (szCustomValue.ToLower())
                        {
                            case "actionname":
                            case "bonename":
                                if (((string)v).ToLower() == "none")
                                    v = string.Empty;
                                break;
                        }
                        break;
                    case "stringtoint":
                        Dictionary<string, int> dic = new Dictionary<string, int>();
                        string[] pairList = szCustomValue.Split(';');
                        foreach (string value in pairList)
                        {
                            string[] pair = value.Split('=');
                            if (pair.Length < 2) continue;
                            dic.Add(pair[0], Convert.ToInt32(pair[1]));
                        }

                        // The text must be one of the Custom keys, else a KeyNotFoundException
                        // makes the value fail.
                        v = dic[szValue];
                        break;
                    case "vector2":
                        // Text without exactly two components leaves Vector2.zero; vector3 and
                        // vector4 work the same way, and color falls back to white.
                        Vector2 vector2 = Vector2.zero;
                        string[] vector2StrArray = szValue.Split(',');
                        if (vector2StrArray.Length == 2)
                        {
		                    vector2 = new Vector2((float)Convert.ToDouble(vector2StrArray[0]), (float)Convert.ToDouble(vector2StrArray[1]));
                        }
                        v = vector2;
	                    break;
	                case "vector3":
                        Vector3 vector3 = Vector3.zero;
                        string[] vector3StrArray = szValue.Split(',');
                        if (vector3StrArray.Length == 3)
                        {
		                    vector3 = new Vector3((float)Convert.ToDouble(vector3StrArray[0]),(float)Convert.ToDouble(vector3StrArray[1]),(float)Convert.ToDouble(vector3StrArray[2]));
                        }
                        v = vector3;
	                    break;
	                case "vector4":
                        Vector4 vector4 = Vector4.zero;
                        string[] vector4StrArray = szValue.Split(',');
                        if (vector4StrArray.Length == 4)
                        {
		                    vector4 = new Vector4((float)Convert.ToDouble(vector4StrArray[0]),(float)Convert.ToDouble(vector4StrArray[1]),(float)Convert.ToDouble(vector4StrArray[2]),(float)Convert.ToDouble(vector4StrArray[3]));
                        }
                        v = vector4;
                        break;
	                case "color":
                        Color color = Color.white;
                        string[] colorStrArray = szValue.Split(',');
                        if (colorStrArray.Length == 4)
                        {
		                    color = new Color((float)Convert.ToDouble(colorStrArray[0]),(float)Convert.ToDouble(colorStrArray[1]),(float)Convert.ToDouble(colorStrArray[2]),(float)Convert.ToDouble(colorStrArray[3]));
                        }
                        v = color;
                        break;
                    case "object":
                        switch (szCustomValue.ToLower())
                        {
                            case "gameobject":
                                v = SundriesFunc.LoadResource<GameObject>(szValue);
                                break;
                            case "textasset":
                                // With the string fallback, v can be a string, which SetValue
                                // accepts only for a field of type string or object.
                                v = SundriesFunc.LoadResource<TextAsset>(szValue);
                                if (v == null)
                                {
                                    if (szValue.IndexOf("Assets/Script/") == 0)
                                    {
                                        v = Path.GetFileNameWithoutExtension(szValue);
                                    }
                                }
                                break;
                            case "texture":
                                v = SundriesFunc.LoadResource<Texture>(szValue);
                                break;
                            case "audioclip":
                                v = SundriesFunc.LoadResource<AudioClip>(szValue);
                                break;
                            case "mesh":
                                v = SundriesFunc.LoadResource<Mesh>(szValue);
                                break;
                            case "material":
                                v = SundriesFunc.LoadResource<Material>(szValue);
                                break;
                        }

                        break;
                    default:
                        return false;
                }
            }

            // The value is recorded before the field lookup, so later elements can use it as an
            // array length even when the structure has no such field.
            m_DicValue[szName] = v;

            Type type = currentStructure.GetType();
	        // Hyphens map to underscores, so attribute move-speed fills field move_speed; GetField
	        // finds public fields only, and a missing field is not an error.
	        string szFieldName = szName.Replace("-", "_");
	        FieldInfo field = type.GetField(szFieldName);
	        if (field != null)
	        {
		        // A value whose type doesn't fit the field makes SetValue throw, which returns
		        // false.
		        field.SetValue(currentStructure, v);
	        }
        }
        catch
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Decides whether the signal acts at frame fCur given the previous frame fPrev, and sets
    /// checkFirstCall when this is the first call of the pass; a signal ignored for
    /// currentActionBase never fires.
    /// </summary>
    public bool CheckSignal(float fPrev, float fCur, out bool checkFirstCall)
    {
        checkFirstCall = false;
        if (IsIgnore(currentActionBase))
            return false;

        // Range is half-open: with start 2 and end 5 it fires for fCur from 2 up to just below 5.
        if (fCur >= startFrame && fCur < endFrame)
        {
            // First call when the previous frame was before the start, or when the frame did not
            // advance.
            if (fPrev < startFrame || fPrev == fCur) 
            {
                checkFirstCall = true;
            }
			
            // Without fixedFrameCheck it fires on every call inside the range.
            if (!fixedFrameCheck)
            {
                return true;
            }
			
            // Otherwise it fires once per whole frame: prev 2.3 and cur 2.7 share frame 2 and
            // return false, prev 2.7 and cur 3.1 return true. Only fCur exactly 0 is exempt, so an
            // unadvanced call elsewhere sets checkFirstCall yet returns false.
            if ((int)fPrev == (int)fCur && fCur != 0)
            {
				return false;
            }
			
            return true;
        }
        else if (fCur >= endFrame && fPrev < startFrame)
        {
            // A step that jumps over the whole range, e.g. prev 1 to cur 6 for range 2 to 5, still
            // fires once as a first call, so a short signal is not skipped.
            checkFirstCall = true;
            return true;
        }
		
        return false;
    }

    public object Clone()
    {
        // MemberwiseClone is shallow: the clone shares both structures, currentActionBase and all
        // three dictionaries with the original, so backups, ignore flags and parsed values set
        // through one are seen by the other.
        return this.MemberwiseClone();
    }

    #endregion
    /// <summary>
    /// Raised by BackupTempValue when autoClear is true; this class never lowers it.
    /// </summary>
    public bool modifyTempValue;
}
