/*
 * Drives login. RequestLogin stores the credentials, sets a flag and connects, and Update sends
 * ReqLogin once the session reports connected. The ProtocolMethod handlers carry the chain on:
 * AckLogin stores the user id in NetworkFrame and requests the total info. AckGetTotalInfo then
 * starts the lobby-scene coroutine on LoginUI.
 */
using UnityEngine;
using NetworkCommon;

/// <summary>
/// 로그인 씬의 프레임. 씬의 UI 를 만들고 서버 로그인을 요청한다.
/// 접속 -> ReqLogin -> AckLogin -> ReqGetTotalInfo -> AckGetTotalInfo -> 로비
/// </summary>
public class LoginFrame : MonoBehaviour, IMessageListener
{
    private string userName;
    private string password;
    private bool requestLogin = false;

    public MessageListener Listener { get; private set; }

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

        Listener = new MessageListener(this);
    }

    void OnDestroy()
    {
        // Finalizes the listener created in Awake before UIMng is finalized.
        Listener.Finalization();
        Singleton<UIMng>.Instance.Finalization();

        Instance = null;
    }

    void Update()
    {
        if (requestLogin && SessionManager.Instance.IsConnected())
        {
            // The flag is cleared before sending, so each RequestLogin sends ReqLogin at most
            // once, on the first frame the session reports connected.
            requestLogin = false;
            SessionManager.Instance.SendPacket(eCommand.ReqLogin, false, userName, password);
        }
    }

    public void RequestLogin(string protocol, string host, int port, string userName, string password)
    {
        this.userName = userName;
        this.password = password;
        requestLogin = true;

        SessionManager.Instance.Connect(host, port);
    }

    [ProtocolMethod(eCommand.AckLogin, eMethodSequence.First)]
    private void OnRecvLogin(Pack_Login login)
    {
        NetworkFrame.Instance.nId = login.userinfo.nId;
        SessionManager.Instance.SendPacket(eCommand.ReqGetTotalInfo, false, NetworkFrame.Instance.nId);
    }

    [ProtocolMethod(eCommand.AckGetTotalInfo, eMethodSequence.First)]
    private void OnRecvGetTotalInfo(Pack_GetTotalInfo totalInfo)
    {
        MainFrame.Instance.isSinglePlay = false;
        Singleton<UIMng>.Instance.FindUI<LoginUI>().StartCoroutine("StartLobbyScene");
    }
}
