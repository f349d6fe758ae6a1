using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// 로비 씬의 프레임. 씬의 UI 와 로비 캐릭터를 만들고, 게임 씬으로 넘긴다.
/// </summary>
public class LobbyFrame : MonoBehaviour
{
    public PlayMakerFSM pmFsm;
    public LobbySelectCharacter selectChatacter;

    // 로비 씬의 UI (씬 대신 여기서 만든다)
    private string[] lobbyUIs = new string[]
    {
        "MainMenu_CharPhase_ListUI", "MainMenu_CharPhase_DetailUI", "MainMenu_Char_GetUI",
        "MainMenu_StonePhase_ListUI", "MainMenu_StonePhase_DetailUI", "MainMenu_StonePhase_SellUI", "MainMenu_StonePhase_GetUI", "MainMenu_StonePhase_Change_trade",
        "MainMenu_GauntletPhase_ListUI", "MainMenu_GauntletPhase_UpgradeUI", "MainMenu_GauntletPhase_UpSuccesUI", "MainMenu_EquipStonePhase_ListUI",
        "Worldmap_Board", "MainMenu_ScenarioUI", "EndingScript",
        "MainMenu_VersusPhase_ReadyUI", "MainMenu_VersusPhase_DetailUI", "MainMenu_VersusPhase_WaitUI", "MainMenu_searchUI",
        "MainMenu_Option", "MainMenu_Language", "MainMenu_Staff", "Popup_CommonUI",
    };

    public static LobbyFrame Instance
    {
        get; protected set;
    }

    void Awake()
    {
        Instance = this;

        if (!Singleton<ItemManager>.isInitialized)
            Singleton<ItemManager>.Instance.Initialization();

        pmFsm = gameObject.AddComponent<PlayMakerFSM>();
        Singleton<UIMng>.Instance.Initialization();

        Singleton<UIMng>.Instance.CreateUI<MainMenu_TopCategoryUI>(true);
        foreach (string ui in lobbyUIs)
            Singleton<UIMng>.Instance.CreateUI(ui);

        selectChatacter = new GameObject("LobbySelectCharacter").AddComponent<LobbySelectCharacter>();

        // 로비 카메라와 시나리오 배경 카메라 (MainMenu_ScenarioUI 가 바꿔 켠다)
        CreateCamera("Main Camera", true);
        CreateCamera("Scene_Camera", false);
    }

    private void CreateCamera(string cameraName, bool on)
    {
        GameObject go = new GameObject(cameraName);
        go.AddComponent<Camera>().enabled = on;
        go.AddComponent<AudioListener>().enabled = on;
    }

    void Start()
    {
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().UpdateGold();
        FadeInOutUI.FadeIn();

        // 대전 결과에서 새 대전을 고르면 대전 준비로 (ReadyUI 가 바로 매칭을 요청한다)
        if (Singleton<TFMng>.Instance.GetTF<UserInfoTF>().lobbyUIStep == 2)
            Singleton<UIMng>.Instance.FindUI<MainMenu_VersusPhase_ReadyUI>().GetRanking();
    }

    void OnDestroy()
    {
        Singleton<UIMng>.Instance.Finalization();

        Instance = null;
    }

    // 시나리오 배경은 스테이지가 속한 장(chapter)의 스카이박스로 그린다
    public void SetRenderSetting(int stageTableID)
    {
        MatchingTF.StageSceneID scene = (MatchingTF.StageSceneID)(stageTableID / 100 - 1);
        RenderSettings.skybox = Resources.Load<Material>("Skybox/" + scene);
    }

    public IEnumerator StartGameScene()
    {
        FadeInOutUI.FadeOut();
        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene("GameScene");
    }
}
