/*
 * Keeps one canvas for all game UI and creates, finds and closes UI prefabs under it. CreateRoot
 * either adopts a "UIRoot" already in the scene or loads the "UI/UIRoot" prefab, then registers
 * every UISingleBase on its canvas. CreateUI instantiates prefabs from "UI/<name>" through the
 * object pool and records each single-instance UI's type against its object name, which FindUI<T>
 * later uses. Update adopts the UI of newly loaded scenes and turns Escape into closing the newest
 * closable UI or showing the exit dialog. Static helpers bind child components to UI fields by
 * slash-separated name paths.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// UI Assets 기본 구조
/// >UIRoot( GameObject, UIPanel )
///  >Canvas( RenderMode, CanvasScaler, GraphicRaycaster )
///   >Dummy ["UI"]
///    >UIBase Inherits(MonoBehaviourEx)
///     >child UI GameObject Object
///     >child UI GameObject Object
///
/// [UI Example]
/// simple UI => Singleton<UIMng>.Instance.CreateUI<MainMenu_JackPotUI>(true);
/// 
/// </summary>
public class UIMng : Singleton<UIMng>
{
    /// <summary>
    /// Root object parented under the singleton's rootHierarchy; it stays null until CreateRoot
    /// runs, and CreateRoot also uses it as its "already built" check.
    /// </summary>
    private GameObject                                  uiRoot = null;
    /// <summary>
    /// The "Canvas" child of uiRoot; every created UI is parented here and every FindUI search
    /// starts here.
    /// </summary>
    private GameObject                                  canvasRoot = null;

    /// <summary>
    /// Maps a single-instance UI's component type to its GameObject name under the canvas, so
    /// FindUI&lt;T&gt; can search by name; one entry per type, and later duplicates only log an
    /// error.
    /// </summary>
    private Dictionary<Type, string>                    dicSingleBaseUI = new Dictionary<Type, string>();
    /// <summary>
    /// Every UISingleBase registered at root creation, on a scene change or by CreateUI; CloseAllUI
    /// walks this list.
    /// </summary>
    private List<UISingleBase>                          listSinglebaseUI = new List<UISingleBase>();
    /// <summary>
    /// Open UIs that Escape may close, newest at index 0 because UISingleBase.AddOpenCloseList
    /// inserts at the front and UISingleBase.CloseUI removes them.
    /// </summary>
    private List<UISingleBase> listOpenClose = new List<UISingleBase>();

    /// <summary>
    /// When true, Update ignores Escape entirely.
    /// </summary>
    private bool                                        dontCloseOnEscape = false;
    /// <summary>
    /// Name substrings: a UI whose object name contains any of these is never added to
    /// listOpenClose and is skipped by Escape.
    /// </summary>
    private string[] dontCloseList = new string[] { "LoginUI", "OBBDownloadUI", "MainMenu_TopCategoryUI", "FadeInOutUI", "MainMenu_ScenarioUI" };
    /// <summary>
    /// Name substrings of UIs whose Escape close first refreshes the MainMenu_TopCategoryUI
    /// buttons.
    /// </summary>
    private string[] refreshCategoryList = new string[] { "MainMenu_CharPhase_ListUI", "MainMenu_GauntletPhase_ListUI", "Worldmap_Board", "MainMenu_StonePhase_ListUI", "MainMenu_VersusPhase_ReadyUI" };

    /// <summary>
    /// Starts empty, so the first Update always sees a scene change and runs CheckExistRootLink.
    /// </summary>
    private string                                      lastLoadedSceneName = string.Empty;

    private UIMng()
    {

    }
    public List<UISingleBase> GetListOpenClose
    {
        get { return listOpenClose; }
    }

    public string[] GetDontClose
    {
        get { return dontCloseList;  }
    }
    public bool dontClose
    {
        get { return dontCloseOnEscape;  }
        set { dontCloseOnEscape = value; }
    }
    public override void Initialization()
    {
        Debug.Log("UIMng::Initialization()");
        base.Initialization();

        listSinglebaseUI.Clear();
        listOpenClose.Clear();
        CreateRoot();
    }

    public override void Finalization()
    {
        DestroyRoot();
        base.Finalization();
    }

    private void CreateRoot()
    {
        // A second call returns here while a root exists, so the root is built at most once.
        if (this.uiRoot != null)
            return;

        // GameObject.Find only sees active objects, so an inactive UIRoot in the scene falls
        // through to loading the prefab.
        uiRoot = GameObject.Find("UIRoot");
        if (uiRoot)
        {
            canvasRoot = SundriesFunc.FindChildObject(uiRoot, "Canvas");

            // Only direct children of the canvas are examined; each one with a UISingleBase is
            // registered and, if already active, opened so it joins the Escape list and plays its
            // open effect.
            for (int i = 0; i < canvasRoot.transform.childCount; i++)
            {
                GameObject child = canvasRoot.transform.GetChild(i).gameObject;
                if (child.GetComponent<UISingleBase>() != null)
                {
                    UISingleBase uiSingle = child.GetComponent<UISingleBase>();
                    if (!dicSingleBaseUI.ContainsKey(uiSingle.GetType()))
                    {
                       dicSingleBaseUI.Add(uiSingle.GetType(), child.name);
                       if (child.activeSelf)
                            uiSingle.OpenUI();
                     }
                    else
                    {
                        // A second object of an already registered type is still added to
                        // listSinglebaseUI below, but FindUI<T> keeps resolving to the first
                        // object's name.
                        Debug.LogError(string.Format("{0} 에셋은 이미 로드되어 있습니다. UIMultiBase 를 사용하세요.", child.name));
                    }
                    listSinglebaseUI.Add(uiSingle);
                }
            }
        }
        else
        {
            GameObject uiRootRes = SundriesFunc.LoadResource<GameObject>("UI/UIRoot");
            uiRoot = SundriesFunc.Instantiate(uiRootRes, false, 5);
            canvasRoot = SundriesFunc.FindChildObject(uiRoot, "Canvas");
        }

        // Parenting under the singleton's hierarchy takes uiRoot off the scene's top level, which
        // keeps GetRootUIObject from matching it later.
        uiRoot.transform.parent = Singleton<UIMng>.rootHierarchy.transform;

        // Runs last because CreateUI parents the fade UI into canvasRoot, which must be set by
        // now.
        CreateDefaultUI();
    }

    /// <summary>
    /// Runs from Update on each scene change: moves the canvas children of a newly loaded scene's
    /// own root-level UIRoot into the managed canvas, then destroys that scene root. Unlike
    /// CreateRoot, adopted UIs are registered but never opened here, whatever their active state.
    /// </summary>
    private void CheckExistRootLink()
    {
        if (uiRoot == null)
            return;

        //OldScene UI.
        GameObject rootUIObj = GetRootUIObject();
        if (rootUIObj == null)
            return;
        GameObject canvas = SundriesFunc.FindChildObject(rootUIObj, "Canvas");
        if (canvas == null)
            return;

        // Always takes child 0 because SetParent below moves it out of this canvas, so the loop
        // ends when the canvas is empty; children without a UISingleBase are moved too.
        while (canvas.transform.childCount > 0)
        {
            GameObject child = canvas.transform.GetChild(0).gameObject;
            if (child.GetComponent<UISingleBase>() != null)
            {
                UISingleBase uiSingle = child.GetComponent<UISingleBase>();
                if (!dicSingleBaseUI.ContainsKey(uiSingle.GetType()))
                {
                    dicSingleBaseUI.Add(uiSingle.GetType(), child.name);
                }
                else
                {
                    Debug.LogWarning(string.Format("{0} 에셋은 이미 로드되어 있습니다. UIMultiBase 를 사용하세요.", child.name));
                }
                listSinglebaseUI.Add(uiSingle);
            }

            child.transform.SetParent(canvasRoot.transform);
        }
        GameObject.Destroy(rootUIObj);
    }

    /// <summary>
    /// Scans every active Transform for a parentless object named "UIRoot"; the managed root sits
    /// under rootHierarchy, so only a scene's own root matches.
    /// </summary>
    private GameObject GetRootUIObject()
    {
        foreach (Transform trans in GameObject.FindObjectsOfType<Transform>())
        {
            if (trans.parent == null && trans.gameObject.name == "UIRoot")
                return trans.gameObject;
        }
        return null;
    }

    private void DestroyRoot()
    {
        SundriesFunc.DestroyImmediate(uiRoot);
    }

    private void CreateDefaultUI()
    {
        FadeInOutUI fadeInOutUI = CreateUI<FadeInOutUI>("FadeInOutUI");
        fadeInOutUI.OpenUI();
    }

    public void Update()
    {
        // A changed active scene name is how a scene load is noticed; lastLoadedSceneName is then
        // refreshed every frame.
        var scene = SceneManager.GetActiveScene();
        if (scene.name != lastLoadedSceneName)
        {
            CheckExistRootLink();
        }
        lastLoadedSceneName = SceneManager.GetActiveScene().name;
                                    
        // Escape is ignored while dontClose is set or while the active scene name contains
        // "GameScene"; otherwise listOpenClose is walked from newest to oldest.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (dontClose)
            {
                
                    return;
            }
            if (lastLoadedSceneName.Contains("GameScene"))
            {
                return;
            }

            bool refresh = false;
            try
            {
                foreach (UISingleBase ui in listOpenClose)
                {
                    // An open UI whose name contains "Loading" blocks Escape altogether.
                    if (ui.name.Contains("Loading"))
                        return;
                    if (refresh)
                        break;

                    // A dontCloseList match breaks out and moves on to the next UI; only when j
                    // reaches the last entry without a match is this UI closable. Example: with
                    // listOpenClose = [MainMenu_CharPhase_ListUI, OptionUI], the first entry
                    // matches no dont-close name but matches refreshCategoryList, so the top
                    // category buttons refresh and that UI closes.
                    for (int j = 0; j < dontCloseList.Length; j++)
                    {
                        if (!ui.gameObject.name.Contains(dontCloseList[j]))
                        {
                            if (j < dontCloseList.Length - 1)
                                continue;
                            for (int k = 0; k < refreshCategoryList.Length; k++)
                            {
                                if (ui.gameObject.name.Contains(refreshCategoryList[k]))
                                {
                                    MainMenu_TopCategoryUI topCategoryUI = FindUI<MainMenu_TopCategoryUI>();
                                    if (topCategoryUI != null)
                                        topCategoryUI.RefreshButtonState();
                                    refresh = true;
                                    break;
                                }
                            }
                            if (listOpenClose.Count > 0)
                            {
                                ui.CloseUI();
                                // Returning right after CloseUI matters: CloseUI removes the UI
                                // from listOpenClose, and continuing the foreach over the changed
                                // list would throw.
                                return;
                            }
                        }
                        else
                        {
                            break;
                        }
                    }
                }
                  
                    // Reached only when nothing was closable: the exit dialog is created shown on
                    // first use, otherwise reopened.
                    if (FindUI<MainMenu_ExitGame>() == null)
                    {
                        CreateUI("MainMenu_ExitGame", true);
                    }
                    else
                    {
                        FindUI<MainMenu_ExitGame>().OpenUI();
                    }
                }
                
            catch (Exception)
            {
                
            }
        }
    }

    /// <summary>
    /// UI 인스턴스화.
    /// </summary>
    /// <param name="assetName"></param>
    /// <returns></returns>
    public GameObject CreateUI(string assetName, bool show = false, int defaultPoolSize = 0)
    {
        // Loads "UI/<assetName>"; a missing name containing "Test" is retried under "UI/TestUI/",
        // so "ShopTest" loads "UI/TestUI/ShopTest", and the prefix is stripped again so the object
        // is still named "ShopTest".
        GameObject uiAssetObj = SundriesFunc.LoadResource<GameObject>(string.Format("UI/{0}", assetName));
        if (uiAssetObj == null)
        {
            if (assetName.Contains("Test"))
            {
                assetName = "TestUI/" + assetName;
                uiAssetObj = SundriesFunc.LoadResource<GameObject>(string.Format("UI/{0}", assetName));
                assetName = assetName.Replace("TestUI/", string.Empty);
            }
            if (uiAssetObj == null)
                return null;
        }
        GameObject uiObj = null;

        // Single-instance UI: returns null with a warning when an object of that name already
        // exists under the canvas, otherwise it is pooled with size 1 and registered by type.
        if (uiAssetObj.GetComponent<UISingleBase>() != null)
        {
  
            if (FindUI(assetName) != null)
            {
                Debug.LogWarning(string.Format("{0} 에셋은 이미 로드되어 있습니다. 생성하지 않습니다.", assetName));
                return null;
            }

            uiObj = ObjectPoolMng.Instance.Instantiate(uiAssetObj, 1);
            if (uiObj == null)
                return null;
            Vector3 localPos = uiObj.transform.localPosition;
            Vector3 localScale = uiObj.transform.localScale;

            uiObj.name = assetName;
            // The local position and scale read before reparenting are written back afterwards,
            // and the object is active only when show is true.
            uiObj.transform.SetParent(FindRoot(uiObj), false);
            uiObj.transform.localPosition = localPos;
            uiObj.transform.localScale = localScale;
            uiObj.SetActive(show);

            UISingleBase uiSingle = uiObj.GetComponent<UISingleBase>();
            // FindUI<T> resolves the type through this name, so it must match the object name set
            // above.
            if (!dicSingleBaseUI.ContainsKey(uiSingle.GetType()))
            {
                dicSingleBaseUI.Add(uiSingle.GetType(), assetName);
            }
            else
            {
                Debug.LogError(string.Format("{0} 에셋은 이미 로드되어 있습니다. UIMultiBase 를 사용하세요.", assetName));
            }
            listSinglebaseUI.Add(uiSingle);

            // OpenUI also adds the UI to listOpenClose, so a UI created hidden stays out of the
            // Escape list until it is opened.
            if (show)
                uiSingle.OpenUI();
        }
        else if (uiAssetObj.GetComponent<UIMultiBase>() != null)
        {
            // Multi-instance UI: registered nowhere; pool size defaults to 5 when defaultPoolSize
            // is 0, scale is reset to one and position comes from the prefab.
            uiObj = ObjectPoolMng.Instance.Instantiate(uiAssetObj,
                defaultPoolSize == 0 ? 5 : defaultPoolSize);
            if (uiObj == null)
                return null;

            uiObj.name = assetName;
            uiObj.transform.SetParent(FindRoot(uiObj), false);
            uiObj.transform.localPosition = uiAssetObj.transform.localPosition;
            uiObj.transform.localScale = Vector3.one;
            uiObj.SetActive(show);
        }
        else return null;

        return uiObj;
    }

    /// <summary>
    /// Returns the T component of the created object, or null when creation failed or was refused.
    /// </summary>
    public T CreateUI<T>(string assetName, bool show = false, int defaultPoolSize = 0) where T : Component
    {
        GameObject uiObj = CreateUI(assetName, show, defaultPoolSize);
        if (uiObj == null)
            return null;

        return uiObj.GetComponent<T>();
    }

    public T CreateUI<T>(bool show = false, int defaultPoolSize = 0) where T : Component
    {
        // The asset name is typeof(T).ToString(), the type's full name including any namespace, so
        // the prefab must be named after it.
        GameObject uiObj = CreateUI(typeof(T).ToString(), show, defaultPoolSize);
        if (uiObj == null)
            return null;

        return uiObj.GetComponent<T>();
    }

    /// <summary>
    /// Only the type-to-name entry is removed, so FindUI&lt;T&gt; stops resolving that type and a
    /// later object of it can register again; UISingleBase.OnDestroy calls this.
    /// </summary>
    public void DestroyUI(Type t)
    {
        if (dicSingleBaseUI.ContainsKey(t))
        {
            dicSingleBaseUI.Remove(t);
        }
    }

    public GameObject FindUI(string uiName)
    {
        GameObject foundUI = FindUI(canvasRoot, uiName, true);
        if (foundUI != null)
            return foundUI;

        return null;
    }

    /// <summary>
    /// Works only for types present in dicSingleBaseUI and casts the found UISingleBase to T, so a
    /// T outside UISingleBase's hierarchy yields null.
    /// </summary>
    public T FindUI<T>() where T : class
    {
        if (!dicSingleBaseUI.ContainsKey(typeof(T)))
            return null;

        GameObject foundUI = FindUI(canvasRoot, dicSingleBaseUI[typeof(T)], true);
        if (foundUI != null)
            return foundUI.GetComponent<UISingleBase>() as T;

        return null;
    }

    /// <summary>
    /// The first segment of name must equal obj's name, then each further segment is matched
    /// against direct children one level at a time. With root true a mismatch retries the full name
    /// on each direct child, so from the canvas "ShopUI/Popup" finds canvas child "ShopUI", then
    /// its direct child "Popup"; deeper descendants are not searched. Returns the first match, or
    /// null for a null object or empty name.
    /// </summary>
    private GameObject FindUI(GameObject obj, string name, bool root)
    {
        if (obj == null)
            return null;
        if (String.IsNullOrEmpty(name))
            return null;

        string[] names = name.Split('/');

        if (obj.name == names[0])
        {
            // Find child gameObject recursively.
            if (names.Length > 1)
            {
                // Rebuilds the path without its first segment, e.g. "A/B/C" becomes "B/C".
                StringBuilder sb = new StringBuilder();
                for (int i = 1; i < names.Length; i++)
                {
                    sb.Append(names[i]);
                    if (i != names.Length-1)
                        sb.Append("/");
                }

                Transform tr = obj.transform;
                for (int j = 0; j < tr.childCount; j++)
                {
                    GameObject findObj = FindUI(tr.GetChild(j).gameObject, sb.ToString(), false);
                    if (findObj)
                        return findObj;
                }
            }
            else //found end
            {
                return obj;
            }
        }
        else if (root)
        {
            Transform tr = obj.transform;
            for (int j = 0; j < tr.childCount; j++)
            {
                GameObject findObj = FindUI(tr.GetChild(j).gameObject, name, false);
                if (findObj)
                    return findObj;
            }
        }

        return null;
    }

    /// <summary>
    /// Closes every registered single-instance UI except the top category bar and the fade overlay.
    /// </summary>
    public void CloseAllUI()
    {
        foreach (UISingleBase ui in listSinglebaseUI)
        {
            if (ui.gameObject.name.Contains("MainMenu_TopCategoryUI") || ui.gameObject.name.Contains("FadeInOutUI"))
                continue;
            ui.GetComponent<UISingleBase>().CloseUI();
        }
    }

    /// <summary>
    /// The argument is not used; every UI goes under canvasRoot.
    /// </summary>
    private Transform FindRoot(GameObject objInst)
    {
        {
            return canvasRoot.transform;
        }
    }

    /// <summary>
    /// UI 필드에 GameObject FindChindprefab name으로 컴포넌트 찾아서 매칭하기.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="uiBase"></param>
    /// <param name="fieldName">prefab name</param>
    /// <param name="throwException"></param>
    /// <returns></returns>
    public static bool MatchingUIComponent<T>(Component uiBase, string fieldName, bool throwException = true) where T : Component
    {
        // The field name is the last path segment: "UserName/UserMilageContainer" sets the field
        // UserMilageContainer to the T found under the component found for "UserName".
        string[] prefabNames = fieldName.Split('/');
        fieldName = prefabNames[prefabNames.Length - 1];

        /** inspector의 FindChild 기능 구현..
         *  예) <UserMilageContainer, UserName/UserMilageContainer gameObject 안에 UserName gameObj>
         **/
        FieldInfo uiField = uiBase.GetType().GetField(fieldName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
        // The field is looked up on uiBase's runtime type with public and non-public instance
        // flags; when it is missing this throws or, with throwException false, logs a warning and
        // returns false.
        if (uiField == null)
        {
            string msg = string.Format("Can't Find UI FieldInfo. {0}/{1}", uiBase.GetType(), fieldName);
            if (throwException)
                throw new Exception(msg);
            else
                Debug.LogWarning(msg);
            return false;
        }

        Component component = null;
        GameObject go = uiBase.gameObject;
        // Each segment is looked up under the object found for the previous one, starting from
        // uiBase's own object; only the last segment must be a T, earlier ones accept any
        // Component.
        for (int i = 0; i < prefabNames.Length; i++)
        {
            string prefabName = prefabNames[i];
            /** 실제 필드와 이를 매칭 시키는 로직**/
            if (i == prefabNames.Length - 1)
            {
                component = SundriesFunc.GetComponentInChildren<T>(go, prefabName);
            }
            else
            {
                component = SundriesFunc.GetComponentInChildren<Component>(go, prefabName);
            }

            if (component == null)
            {
                // The message shows only the last segment, because fieldName was shortened above.
                string msg = string.Format("Can't Find UI prefab name. {0}/{1}", uiBase.GetType(), fieldName);
                if (throwException)
                    throw new Exception(msg);
                else
                    Debug.LogWarning(msg);
                return false;
            }
            go = component.gameObject;
        }
        // The field is set only after the whole path resolved, so a failure leaves it unchanged.
        uiField.SetValue(uiBase, component);

        return true;
    }

    /// <summary>
    /// UiBase내에 컴포넌트 찾기.
    /// 사용 방법
    /// <gameObjName, childName>를 찾을때, 아래와 같이 하면 됨.
    /// GetUIComponent<gameObjName>(uiBase, "childName");
    /// 중복되는 이름이 있을 수 있어 어려워 보이지만 . '.'자 '/'로 바꿔서 주면 됨.
    /// GetUIComponent<gameObjName>(uiBase, "parentName/childName")
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="uiBase"></param>
    /// <param name="fieldName"></param>
    /// <param name="throwException"></param>
    /// <returns></returns>
    public static T GetUIComponent<T>(Component uiBase, string fieldName, bool throwException = true) where T : Component
    {
        // Same path walk as MatchingUIComponent, but no field is needed and the component is
        // returned; failure throws or, with throwException false, warns and returns null.
        string[] prefabNames = fieldName.Split('/');

        Component component = null;
        GameObject go = uiBase.gameObject;
        for (int i = 0; i < prefabNames.Length; i++)
        {
            string prefabName = prefabNames[i];

            /** inspector의 FindChild 기능 구현..
             *  예) <UserMilageContainer, UserName/UserMilageContainer gameObject 안에 UserName gameObj>
             **/
            if (i == prefabNames.Length - 1)
            {
                component = SundriesFunc.GetComponentInChildren<T>(go, prefabName);
            }
            else
            {
                component = SundriesFunc.GetComponentInChildren<Component>(go, prefabName);
            }

            if (component == null)
            {
                string msg = string.Format("Can't Find UI prefab name. {0}/{1}", uiBase.GetType(), fieldName);
                if (throwException)
                    throw new Exception(msg);
                else
                    Debug.LogWarning(msg);
                return null;
            }
            go = component.gameObject;
        }

        return component as T;
    }
}
