using UnityEngine;

/// <summary>
/// 로그인 씬의 프레임. 씬의 UI 를 만들고 서버 로그인을 요청한다.
/// </summary>
public class LoginFrame : MonoBehaviour
{
    public static LoginFrame Instance
    {
        get; protected set;
    }

    void Awake()
    {
        Instance = this;

        MainFrame.Instance.isSinglePlay = false;
        Singleton<UIMng>.Instance.Initialization();

        Singleton<UIMng>.Instance.CreateUI<LoginUI>(true);
        Singleton<UIMng>.Instance.CreateUI<Policy_Popup>(false);
        Singleton<UIMng>.Instance.CreateUI<OBBDownloadUI>(false);
    }

    void OnDestroy()
    {
        Singleton<UIMng>.Instance.Finalization();

        Instance = null;
    }

    public void RequestLogin(string protocol, string host, int port, string userName, string password)
    {
        Debug.Log(string.Format("RequestLogin {0}://{1}:{2} {3}", protocol, host, port, userName));
    }
}
