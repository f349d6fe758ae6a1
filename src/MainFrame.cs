/*
 * Persistent frame that survives scene loads: its Awake initializes the object pool and TFMng
 * managers, and each Update pumps the network session first, then UIMng and TFMng once each
 * reports being initialized.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 씬이 바뀌어도 남는 프레임. 매니저들을 시작하고 매 프레임 UIMng, TFMng 를 돌린다.
/// </summary>
public class MainFrame : MonoBehaviour
{
    private static MainFrame instance = null;

    public bool isSinglePlay = false;

    public static MainFrame Instance
    {
        get
        {
            // With no live frame, a new GameObject gets the component; AddComponent runs Awake at
            // once, which sets instance, so the getter returns the new component.
            if (instance == null)
                new GameObject("MainFrame").AddComponent<MainFrame>();
            return instance;
        }
    }

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);

        Singleton<ObjectPoolMng>.Instance.Initialization();
        Singleton<TFMng>.Instance.Initialization();
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    void Update()
    {
        NetworkCommon.SessionManager.Instance.Update();

        if (Singleton<UIMng>.isInitialized)
            Singleton<UIMng>.Instance.Update();

        if (Singleton<TFMng>.isInitialized)
            Singleton<TFMng>.Instance.Update();
    }

    public static void LoadScene(string sceneName)
    {
        SceneManager.LoadScene(sceneName);
    }
}
