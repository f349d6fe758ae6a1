/*
 * Builds and edits LitJson JsonData trees for the game's user, gauntlet, stone and character data.
 * Every Make method streams tokens into a new local JsonWriter, then reparses the writer's text
 * with JsonMapper.ToObject, so each call returns a separate tree whose top level is an object. The
 * stone and character builders read their data from the UserInfoTF reached through
 * Singleton<TFMng> instead of from parameters. AddChildNode and RemoveJsonArrayNode change a tree
 * the caller already holds, and JsonDataContainsKey tests for a top-level key. The static instance
 * property creates the component on first access.
 */
using UnityEngine;
using System.Collections;
using LitJson;
using System.Collections.Generic;

public class JsonManager : MonoBehaviour
{

    /// <summary>
    /// Backing field for the instance property; it stays null until that getter first runs.
    /// </summary>
    public static JsonManager singleton;
    private JsonWriter jWrite = new JsonWriter();

    public JsonData pData_;

    public static JsonManager instance
    {
        get
        {
            // When nothing is cached yet, a new GameObject named "JsonManager" is built with this
            // component attached, and that component is cached and returned; later calls return
            // the cached one.
            if (singleton == null)
            {
                GameObject go = new GameObject();
                go.AddComponent<JsonManager>();
                go.name = "JsonManager";

                singleton = go.GetComponent<JsonManager>();
            }
            return singleton;
        }

        private set { }
    }

    void Awake()
    {
        // Keeps this component's object alive across scene loads, so the instance built by the
        // getter survives a scene change.
        DontDestroyOnLoad(this);
    }

    public JsonData AddChildNode(JsonData jParentData, JsonData jChildData)
    {
        // Add appends the child to the parent as an array element and changes the parent in place;
        // the same parent reference is returned, so the caller may use either one.
        jParentData.Add(jChildData);
        return jParentData;
    }

    /// <summary>
    /// For sName "book" the result is {"book":[]}, an object holding one empty array ready for
    /// AddChildNode.
    /// </summary>
    public JsonData MakeJsonArrayNode(string sName)
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName(sName);
            jsonWriter.WriteArrayStart();
            jsonWriter.WriteArrayEnd();
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }


    public JsonData MakeJsonArrayNode(List<string> sName)
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            // Each name becomes its own empty array, in list order; for ["a","b"] the result is
            // {"a":[],"b":[]}, and an empty list gives {}.
            for (int i = 0; i < sName.Count; ++i)
            {
                jsonWriter.WritePropertyName(sName[i]);
                jsonWriter.WriteArrayStart();
                jsonWriter.WriteArrayEnd();
            }
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    public JsonData MakeJsonArrayNode(List<string> sName, List<string> sKey, List<string> sVal)
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            // sVal is indexed by the positions in sKey, so it needs at least as many entries as
            // sKey. Every value is written as a string. For sKey ["k"], sVal ["v"] and sName ["a"]
            // the result is {"k":"v","a":[]}, with the plain pairs written before the arrays.
            for (int ct = 0; ct < sKey.Count; ++ct)
            {
                jsonWriter.WritePropertyName(sKey[ct]);
                jsonWriter.Write(sVal[ct]);
            }

            for (int i = 0; i < sName.Count; ++i)
            {
                jsonWriter.WritePropertyName(sName[i]);
                jsonWriter.WriteArrayStart();
                jsonWriter.WriteArrayEnd();
            }
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    public JsonData MakeJsonArrayNode(string sName, List<string> sKey, List<string> sVal)
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            // Same pairing rule as the list overload: sVal must cover every index of sKey, and the
            // key/value pairs come before the single empty array named sName.
            for (int ct = 0; ct < sKey.Count; ++ct)
            {
                jsonWriter.WritePropertyName(sKey[ct]);
                jsonWriter.Write(sVal[ct]);
            }

            jsonWriter.WritePropertyName(sName);
            jsonWriter.WriteArrayStart();
            jsonWriter.WriteArrayEnd();
            
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }


    /// <summary>
    /// Removes the element at iIndex from the array under sKey and returns the same jData. For
    /// [x,y,z] and iIndex 1 the array becomes [x,z]. A negative or too-large index matches no
    /// position, so every element is kept.
    /// </summary>
    public JsonData RemoveJsonArrayNode(JsonData jData, string sKey, int iIndex)
    {
        // Survivors are copied out first. The array is then cleared and refilled in the same
        // order, so the array object held by jData stays the one that is changed.
        List<JsonData> datalist = new List<JsonData> ();
        for (int i = 0; i < jData[sKey].Count; ++i)
        {
            if (iIndex != i)
            {
                datalist.Add(jData[sKey][i]);
            }
        }

        jData[sKey].Clear();

        for (int i = 0; i < datalist.Count; ++i)
        {
            jData[sKey].Add(datalist[i]);
        }

        return jData;
    }

    /// <summary>
    /// Builds a fixed nested sample document, then creates {"book":[]} and removes index 0 from its
    /// empty array, which leaves it empty; none of the results are returned or stored.
    /// </summary>
    void SamplePrint()
    {
        #region 直接記述
        JsonWriter jsonWriter = new JsonWriter();

        // 内容の記述
        jsonWriter.WriteObjectStart();
            jsonWriter.WritePropertyName("book");
            jsonWriter.WriteArrayStart();
                jsonWriter.WriteObjectStart();

                    jsonWriter.WritePropertyName("id");
                    jsonWriter.Write("1");
                    jsonWriter.WritePropertyName("title");
                    jsonWriter.Write("Papevision3D");
                    jsonWriter.WritePropertyName("authors");
                    jsonWriter.WriteArrayStart();
                        jsonWriter.WriteObjectStart();
                            jsonWriter.WritePropertyName("id");
                            jsonWriter.Write("1");
                        jsonWriter.WriteObjectEnd();

                        jsonWriter.WriteObjectStart();
                            jsonWriter.WritePropertyName("id");
                            jsonWriter.Write("2");
                        jsonWriter.WriteObjectEnd();
                    jsonWriter.WriteArrayEnd();
                jsonWriter.WriteObjectEnd();
            jsonWriter.WriteArrayEnd();
        jsonWriter.WriteObjectEnd();

        // JsonWriterに書き込んだ内容をJsonDataに変換
        JsonData jd = JsonMapper.ToObject(jsonWriter.ToString());
        #endregion


        #region 関数作成　で検証
        //大項目：総合
        JsonData jdList = new JsonData() ;
        //記入 ////////////////////////////////////////
        jdList = MakeJsonArrayNode("book");
        

        //削除 /////////////////////////////////////
        jdList = RemoveJsonArrayNode(jdList, "book", 0);
        #endregion

    }


    /// <summary>
    /// Wraps the single user record in a one-element array under "UserInfo", so the shape matches
    /// the list-based builders.
    /// </summary>
    public JsonData MakeJsonNodeUserInfo(NetworkCommon.UserInfo userInfo)
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName("UserInfo");
            jsonWriter.WriteArrayStart();
            // Field order here is the order of the properties in the resulting object.
            jsonWriter.WriteObjectStart();
            {
                jsonWriter.WritePropertyName("nId");
                jsonWriter.Write(userInfo.nId);
                jsonWriter.WritePropertyName("name");
                jsonWriter.Write(userInfo.name);
                jsonWriter.WritePropertyName("gold");
                jsonWriter.Write(userInfo.gold);
                jsonWriter.WritePropertyName("lastClearMap");
                jsonWriter.Write(userInfo.lastClearMap);
                jsonWriter.WritePropertyName("actorTableID");
                jsonWriter.Write(userInfo.actorTableID);
                jsonWriter.WritePropertyName("tutorialClear");
                jsonWriter.Write(userInfo.tutorialClear);
            }
            jsonWriter.WriteObjectEnd();
            jsonWriter.WriteArrayEnd();
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    /// <summary>
    /// 装備中のガントレットを保存用のデータにパース.
    /// </summary>
    public JsonData MakeJsonNodeEquipGauntlet(Gauntlet gauntlet)
    {
        // Writes only uniqueID, tableID and equipCharacter for the one gauntlet; unlike
        // MakeJsonNodeGauntlet, no grade is written.
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName("Gauntlet");
            jsonWriter.WriteArrayStart();
            jsonWriter.WriteObjectStart(); //オブジェクト開始
            {
                jsonWriter.WritePropertyName("uniqueID");
                jsonWriter.Write(gauntlet.uniqueID);
                jsonWriter.WritePropertyName("tableID");
                jsonWriter.Write(gauntlet.tableID);
                jsonWriter.WritePropertyName("equipCharacter");
                jsonWriter.Write(gauntlet.equipCharacter);
            }
            jsonWriter.WriteObjectEnd(); //オブジェクト終わり
            jsonWriter.WriteArrayEnd(); //配列終わり
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    public JsonData MakeJsonNodeGauntlet(List<Gauntlet> gauntletList)
    {
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName("Gauntlet");
            jsonWriter.WriteArrayStart();
            // One object per gauntlet in list order, with grade added to the three fields. An
            // empty list gives {"Gauntlet":[]}.
            for (int i = 0; i < gauntletList.Count; ++i)
            {
                jsonWriter.WriteObjectStart(); //オブジェクト開始
                {
                    jsonWriter.WritePropertyName("uniqueID");
                    jsonWriter.Write(gauntletList[i].uniqueID);
                    jsonWriter.WritePropertyName("tableID");
                    jsonWriter.Write(gauntletList[i].tableID);
                    jsonWriter.WritePropertyName("equipCharacter");
                    jsonWriter.Write(gauntletList[i].equipCharacter);
                    jsonWriter.WritePropertyName("grade");
                    jsonWriter.Write(gauntletList[i].grade);
                }
                jsonWriter.WriteObjectEnd(); //オブジェクト終わり
            }
            jsonWriter.WriteArrayEnd(); //配列終わり
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    public JsonData MakeJsonNodeStone()
    {
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName("Stone");
            jsonWriter.WriteArrayStart();
            // The stones come from the shared UserInfoTF, not from a parameter. Array order
            // follows that collection's enumeration order. Only the Stone values' fields are
            // written and the long keys are left out.
            var stoneList = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneList();
            foreach (KeyValuePair<long, Stone> ite in stoneList)
            {
                jsonWriter.WriteObjectStart(); //オブジェクト開始
                {
                    jsonWriter.WritePropertyName("uniqueID");
                    jsonWriter.Write(ite.Value.uniqueID);
                    jsonWriter.WritePropertyName("tableID");
                    jsonWriter.Write(ite.Value.tableID);
                    jsonWriter.WritePropertyName("equipGauntletID");
                    jsonWriter.Write(ite.Value.equipGauntletID);
                    jsonWriter.WritePropertyName("slot");
                    jsonWriter.Write(ite.Value.slot);
                    jsonWriter.WritePropertyName("stack");
                    jsonWriter.Write(ite.Value.stack);
                }
                jsonWriter.WriteObjectEnd(); //オブジェクト終わり
            }
            jsonWriter.WriteArrayEnd(); //配列終わり
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }


    public JsonData MakeJsonNodeChar()
    {
        // initialize jsonWriter
        JsonWriter jsonWriter = new JsonWriter();
        jsonWriter.WriteObjectStart();
        {
            jsonWriter.WritePropertyName("Char");
            jsonWriter.WriteArrayStart();
            // The TFMng lookup and the count are read again on every pass, so the loop follows
            // openCharTableID as it stands at each step. Each entry becomes {"tableID": value}.
            for (int ct = 0; ct < Singleton<TFMng>.Instance.GetTF<UserInfoTF>().openCharTableID.Count; ++ct)
            {
                jsonWriter.WriteObjectStart();
                {
                    jsonWriter.WritePropertyName("tableID");
                    jsonWriter.Write(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().openCharTableID[ct]);
                }
                jsonWriter.WriteObjectEnd();
            }
            jsonWriter.WriteArrayEnd();
        }
        jsonWriter.WriteObjectEnd();
        return JsonMapper.ToObject(jsonWriter.ToString());
    }

    /// <summary>
    /// 指定したjsonが指定したkeyを含むか.
    /// </summary>
    public bool JsonDataContainsKey(JsonData data, string key)
    {
        bool isContain = false;
        // Null input and any non-object JsonData, such as an array or a scalar, return false
        // before any dictionary lookup is tried.
        if (data == null) { return isContain; }
        if (data.IsObject == false) { return isContain; }
        // The lookup goes through the non-generic IDictionary view of the JsonData object and
        // checks only top-level keys, not nested ones.
        System.Collections.IDictionary dictionary = data as System.Collections.IDictionary;
        if (dictionary == null) { return isContain; }
        if (dictionary.Contains(key))
        {
            isContain = true;
        }

        return isContain;
    }
}
