/*
 * Drives the login screen and sends device analytics logs. Start restores the saved server choice
 * and user name from PlayerPrefs, picks the log stage from the firstInstall preference, and opens
 * the policy popup until both policy keys are set. SendPostMongoDBLog builds a JSON form for one
 * stage and SendCommonFirst posts it. Each successful post moves LogType on by one and sends the
 * next stage, so install leads to register and register leads to login. Login parses the server
 * from the dropdown text and hands it to LoginFrame. Single play checks for the expansion file,
 * signs in through the social API and loads the lobby with a progress bar.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using NetworkCommon;

using System.Text;
using LitJson;

using GooglePlayGames;


/// <summary>
/// Payload of the install log. JsonUtility writes its public fields as JSON keys under these exact
/// names.
/// </summary>
public class LogInstall
{
    public string uuid;
    public string os;
    public string lang;
    public string v;
    public string iv;
    public string rf;
    public string sk;
    public string country;
}

/// <summary>
/// Payload of the register log. ADID is filled in only inside the advertising-ID callback.
/// </summary>
public class LogRegister
{
    public string nid;
    public string os;
    public string osv;
    public string dm;
    public string lang;
    public string v;
    public string iv;
    public string rf;
    public string sk;
    public string uuid;
    public string country;
    public string ADID;
    public string IDFA;
}

/// <summary>
/// Payload of the login log.
/// </summary>
public class LogLogin
{
    public string nid;
    public string os;
    public string osv;
    public string dm;
    public string lang;
    public string v;
    public string iv;
    public string sk;
    public int pl;
    public string country;
}

public class LoginUI : UISingleBase
{
    private Dropdown serverDropdown;

    private InputField userNameInput;

    private InputField passwordInput;

    private Button loginButton;

    private Text statusLabel;

    private commonLog LogType;
    /// <summary>
    /// A value of 1 or more in this preference means a login log has been sent before. The login
    /// case writes 100.
    /// </summary>
    private int firstInstall;

    /// <summary>
    /// Sent as the version in every log and used to build the expansion file name.
    /// </summary>
    public int VersionCode;

    public string VersionScript;

    Button singlePlayButton;
    Image progress;
    Image value;

    string referrer;

    private string API_URL_Login_Dev = "http://dev-api.example/api/api_nid/v2/login";
    private string API_URL_Login_QA = "http://qa-api.example/api/api_nid/v2/login";
    private string API_URL_Login_Real = "http://api.example/api/api_nid/v2/login";
    private string API_PostURL_Log_Dev = "http://dev-bridge-api.example/bridge/api/mongo/saveCommonLog";
    private string API_PostURL_Log_QA = "http://qa-api.example/bridge/api/mongo/saveCommonLog";
    private string API_PostURL_Log_Real = "http://bridge-api.example/bridge/api/mongo/saveCommonLog";

    private string URL_PolicyTerms_QA = "https://qa-cs.example/policy/terms?companyCd=FENVALIO&gameCd=STARFALL";
    private string URL_PolicyTerms_Real = "https://cs.example/policy/terms?companyCd=FENVALIO&gameCd=STARFALL";

    private string URL_PolicyPrivacy_QA = "https://qa-cs.example/policy/privacy?companyCd=FENVALIO&langCd=ko&gameCd=STARFALL";
    private string URL_PolicyPrivacy_Real = "https://cs.example/policy/privacy?companyCd=FENVALIO&langCd=ko&gameCd=STARFALL";

    /// <summary>
    /// These PlayerPrefs keys must both be nonzero, or Start opens the policy popup.
    /// </summary>
    string TERMS = "terms";
    string PRIVACY = "privacy";

    private enum commonLog
    {
        common_installed, common_register, common_login
    }


    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<Dropdown>("serverDropdown");

        MatchingUIComponent<InputField>("userNameInput");
        MatchingUIComponent<InputField>("passwordInput");

        MatchingUIComponent<Button>("loginButton");

        MatchingUIComponent<Text>("statusLabel");


        MatchingUIComponent<Button>("singlePlayButton");

        MatchingUIComponent<Image>("progress");
        MatchingUIComponent<Image>("value");

        AchievementsMng.Instance.Initialization();

        UIMng.Instance.CreateUI<Clause_PopupUI>(false);
    }

    protected override void Start()
    {
        base.Start();

        // Restores the last dropdown index and user name. The password key is deleted after each
        // login, so that field comes back empty.
        serverDropdown.value = PlayerPrefs.GetInt("serverIP");
        userNameInput.text = PlayerPrefs.GetString("userName");
        passwordInput.text = PlayerPrefs.GetString("password");

        RefreshLoginButton();

        LogType = commonLog.common_installed;

        firstInstall = PlayerPrefs.GetInt("firstInstall", 0);

        if (firstInstall >= 1)
            LogType = commonLog.common_login;
        else
            LogType = commonLog.common_installed;

        GooglePlayGames.PlayGamesPlatform.Activate();

        int termsClicked = PlayerPrefs.GetInt(TERMS, 0);
        int privacyClicked = PlayerPrefs.GetInt(PRIVACY, 0);

        if (termsClicked == 0 || privacyClicked == 0)
        {
            Policy_Popup ppUI = UIMng.Instance.FindUI<Policy_Popup>();
            ppUI.OpenUI();
        }
    }
    /// <summary>
    /// Polls the request once per frame until it finishes. On success, if the stage is below login,
    /// it sends the next stage, so the chain stops after the login log or at the first error.
    /// </summary>
    IEnumerator SendCommonFirst(WWWForm form)
    {
        WWW web = new WWW(API_PostURL_Log_Real, form);


        do
        {
            yield return null;
        } while (!web.isDone);

        if (web.error != null)
        {
            print(web.error);
        }
        else
        {
            // Adding 1 to the enum moves to the next member in declaration order, so the members'
            // order defines the chain.
            if (LogType < commonLog.common_login)
            {
                LogType += 1;
                SendPostMongoDBLog(LogType);
            }
        }
    }

    private void SendPostMongoDBLog(commonLog common)
    {
        WWWForm form = new WWWForm();

        string str = string.Empty;

        // This is the numeric value of the SystemLanguage enum, not a country code, and it is sent
        // as the country field.
        int country = (int)Application.systemLanguage;

        switch (common)
        {
            case commonLog.common_installed:
                LogInstall logInstall = new LogInstall();

                logInstall.uuid = SystemInfo.deviceUniqueIdentifier;
                logInstall.os = "ANDROID";
                logInstall.lang = Application.systemLanguage.ToString();
                logInstall.v = VersionCode.ToString();
                logInstall.iv = VersionScript;
                logInstall.sk = "GOOGLE_PLAY";
                logInstall.country = country.ToString();

                str = JsonUtility.ToJson(logInstall);
                form.AddField("gameCd", "STARFALL");
                form.AddField("collection", commonLog.common_installed.ToString());
                form.AddField("log", str);
                break;

            case commonLog.common_register:

                // The register case has to wait for the advertising ID, so the form is completed
                // and posted inside the callback. The return below skips the shared post at the
                // end, which would otherwise send the form before its fields exist.
                LogType = commonLog.common_register;

                LogRegister logRegister = new LogRegister();

                logRegister.nid = SystemInfo.deviceUniqueIdentifier;
                logRegister.os = "ANDROID";
                logRegister.osv = SystemInfo.operatingSystem;
                logRegister.dm = SystemInfo.deviceModel;
                logRegister.lang = Application.systemLanguage.ToString();
                logRegister.v = VersionCode.ToString();
                logRegister.iv = VersionScript;
                logRegister.sk = "GOOGLE_PLAY";
                logRegister.uuid = SystemInfo.deviceUniqueIdentifier;
                logRegister.country = country.ToString();

                Application.RequestAdvertisingIdentifierAsync((advertisingId, trackingEnabled, error) =>
                {
                    Debug.Log("advertisingId " + advertisingId + " " + trackingEnabled + " " + error);
                    logRegister.ADID = advertisingId;

                    str = JsonUtility.ToJson(logRegister);
                    form.AddField("gameCd", "STARFALL");
                    form.AddField("collection", commonLog.common_register.ToString());
                    form.AddField("log", str);
                    StartCoroutine(SendCommonFirst(form));
                });
                return;

            case commonLog.common_login:
                LogType = commonLog.common_login;

                // Writing this marks the device so that later runs of Start choose the login stage
                // directly.
                PlayerPrefs.SetInt("firstInstall", 100);

                LogLogin logLogin = new LogLogin();
                logLogin.nid = SystemInfo.deviceUniqueIdentifier;
                logLogin.os = "ANDROID";
                logLogin.osv = SystemInfo.operatingSystem;
                logLogin.dm = SystemInfo.deviceModel;
                logLogin.lang = Application.systemLanguage.ToString();
                logLogin.v = VersionCode.ToString();
                logLogin.iv = VersionScript;
                logLogin.sk = "GOOGLE_PLAY";
                logLogin.pl = 0;
                logLogin.country = country.ToString();

                str = JsonUtility.ToJson(logLogin);
                form.AddField("gameCd", "STARFALL");
                form.AddField("collection", commonLog.common_login.ToString());
                form.AddField("log", str);
                break;
        }
       
        StartCoroutine(SendCommonFirst(form));
    }


    private void GetReferrer()
    {
    }

    public void SetReferrer(string str)
    {
        referrer = str;
    }

    protected override void Update()
    {
        base.Update();

        statusLabel.text = SessionManager.Instance.sessionStatue.ToString();
    }

    public void OnValueChangeEditUserName()
    {
        RefreshLoginButton();
    }

    public void OnValueChangePassword()
    {
        RefreshLoginButton();
    }

    /// <summary>
    /// Expects option text of the form "Name(protocol host:port)". For example, "Dev(tcp
    /// server1:9000)" splits at '(' into "tcp server1:9000)". With ')' removed and a split at the
    /// space, that gives protocol "tcp", host "server1" and port 9000. Text without '(', the space
    /// or ':' throws an index error, and a non-numeric port throws a format error.
    /// </summary>
    public void OnClickLogin()
    {
        string fullIP = serverDropdown.options[serverDropdown.value].text;

        string[] splitIP = fullIP.Split(new char[] { '(' });
        string[] ipInfo = splitIP[1].Replace(")", string.Empty).Split(new char[] { ' ' });
        string[] hostInfo = ipInfo[1].Split(new char[] { ':' });

        string protocol = ipInfo[0];
        string host = hostInfo[0];
        int port = Convert.ToInt32(hostInfo[1]);

        string userName = userNameInput.text;
        string password = passwordInput.text;
        Debug.Log("result : " + protocol + ", " + host + ", " + port + ", " + userName);

        LoginFrame.Instance.RequestLogin(protocol, host, port, userName, password);



        // Only the server index and user name are kept. Any stored password is removed.
        PlayerPrefs.SetInt("serverIP", serverDropdown.value);
        PlayerPrefs.SetString("userName", userName);
        PlayerPrefs.DeleteKey("password");
    }

    /// <summary>
    /// Returns true only when the expansion file named from VersionCode is in the downloader's
    /// expansion directory.
    /// </summary>
    public bool GetCheckOBBFile()
    {
        string fileDir = GooglePlayDownloader.GetExpansionFilePath();
        string fileName = "/main." + VersionCode.ToString() + ".com.FenvaLio.starfall.obb";

        System.IO.FileInfo obbFileInfo = new System.IO.FileInfo(fileDir + fileName);

        if (obbFileInfo.Exists)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    public void OnClickSinglePlay()
    {
        // The button is hidden to block repeat clicks. It is shown again only when the file is
        // missing. On a non-Android device it stays hidden after the early return.
        singlePlayButton.gameObject.SetActive(false);

        if (GetCheckOBBFile())
        {


            if (!GooglePlayDownloader.RunningOnAndroid())
            {
                Debug.Log("Check Running On Android");
                return;
            }


            // The success flag is not read. Either authentication result marks single play and
            // loads the lobby.
            Social.localUser.Authenticate((bool success) =>
            {
                MainFrame.Instance.isSinglePlay = true;
                StartCoroutine("StartLobbyScene");
            });
        }
        else
        {
            singlePlayButton.gameObject.SetActive(true);

            OBBDownloadUI ui = UIMng.Instance.FindUI<OBBDownloadUI>();
            ui.OpenUI();
        }
    }

    /// <summary>
    /// Waits, shows the progress bar, waits again, then loads the lobby asynchronously and copies
    /// its progress into the fill image every frame until the load completes.
    /// </summary>
    public IEnumerator StartLobbyScene()
    {
        yield return new WaitForSeconds(0.5f);

        progress.gameObject.SetActive(true);

        yield return new WaitForSeconds(0.5f);

        AsyncOperation async = SceneManager.LoadSceneAsync("LobbyScene");
        SoundManager.Instance.ResetSound();

        while (async.isDone != true)
        {
            value.fillAmount = async.progress;

            yield return new WaitForEndOfFrame();
        }
    }

    /// <summary>
    /// Login is enabled whenever the user name is non-empty. The password is not checked.
    /// </summary>
    private void RefreshLoginButton()
    {
        bool hasUserName = true;
        if (userNameInput.text == string.Empty)
        {
            hasUserName = false;
        }
        loginButton.interactable = hasUserName;
    }
}
