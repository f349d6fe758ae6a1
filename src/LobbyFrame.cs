/*
 * Builds the lobby scene in code. Awake initializes the item manager if needed, adds a
 * PlayMakerFSM, and initializes UIMng. It then creates the top category UI and every name in
 * lobbyUIs, followed by the lobby character object and two cameras. Start refreshes gold, fades in
 * and reopens the screen recorded in UserInfoTF.lobbyUIStep. OnDestroy finalizes UIMng.
 * StartGameScene is a coroutine that fades out, waits half a second and loads GameScene.
 */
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

        // The guard skips a second Initialization when the lobby is entered again.
        if (!Singleton<ItemManager>.isInitialized)
            Singleton<ItemManager>.Instance.Initialization();

        pmFsm = gameObject.AddComponent<PlayMakerFSM>();
        // Initialization comes before every CreateUI call below, and OnDestroy pairs it with
        // Finalization.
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
        // The camera and its AudioListener share one flag, so only the camera that is on has an
        // enabled listener.
        go.AddComponent<Camera>().enabled = on;
        go.AddComponent<AudioListener>().enabled = on;
    }

    void Start()
    {
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().UpdateGold();
        FadeInOutUI.FadeIn();
        OpenLobbyUIStep();
    }

    // 게임 씬의 결과 화면이 고른 로비 화면을 연다 (3 스토리, 4 건틀릿, 5 돌 장착, 6 캐릭터 변경)
    private void OpenLobbyUIStep()
    {
        UserInfoTF userInfoTF = Singleton<TFMng>.Instance.GetTF<UserInfoTF>();
        MainMenu_TopCategoryUI topCategory = Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>();
        switch (userInfoTF.lobbyUIStep)
        {
            // 대전 결과에서 새 대전: 대전 준비로 (ReadyUI 가 바로 매칭을 요청하고 단계를 지운다)
            case 2:
                Singleton<UIMng>.Instance.FindUI<MainMenu_VersusPhase_ReadyUI>().GetRanking();
                return;
            case 3:
                topCategory.OnButtonStory();
                Singleton<UIMng>.Instance.FindUI<Worldmap_Board>().ShowChapter(userInfoTF.lastOpenStage);
                break;
            case 4: topCategory.OnButtonGauntlet(); break;
            case 5: topCategory.OnButtonStoneEquip(); break;
            case 6: topCategory.OnButtonCharacterChange(); break;
            default: return;
        }
        // Only steps 3 to 6 reach this reset. Step 2 and unknown values return above, leaving the
        // step unchanged here.
        userInfoTF.lobbyUIStep = 0;
    }

    void OnDestroy()
    {
        // Pairs the UIMng Initialization in Awake. Instance is cleared so it does not point at a
        // destroyed frame.
        Singleton<UIMng>.Instance.Finalization();

        Instance = null;
    }

    // 시나리오 배경은 스테이지가 속한 장(chapter)의 스카이박스로 그린다
    public void SetRenderSetting(int stageTableID)
    {
        // Integer division maps a stage to its chapter. For example, stage 203 gives 203 / 100 - 1
        // = 1, and the name of StageSceneID 1 becomes the material path under Skybox/. Stages 100
        // to 199 give 0.
        MatchingTF.StageSceneID scene = (MatchingTF.StageSceneID)(stageTableID / 100 - 1);
        RenderSettings.skybox = Resources.Load<Material>("Skybox/" + scene);
    }

    public IEnumerator StartGameScene()
    {
        FadeInOutUI.FadeOut();
        // The wait lets the fade-out run for 0.5 s before the scene is replaced.
        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene("GameScene");
    }
}
