using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.ImageEffects;

/// <summary>
/// 게임(전투) 씬의 프레임.
/// </summary>
public class GameFrame : MonoBehaviour
{
    // 캐릭터 (값은 THActorTable id)
    public enum EnamyCharacter
    {
        Dovermann = 1,
        Zantino = 2,
        Festival_Wiseman = 3,
        /// <summary>
        /// Shares the value 3 with Festival_Wiseman, so both names select the same actor row, and
        /// ToString on 3 prints only one of the two names.
        /// </summary>
        New_Festival_Wizard = 3,
        Igrh = 4,
        Dog_AI = 101,
        Ravera_AI = 102,
        Wolf_AI = 103,
        Giant_AI = 104,
        Igrh_AI = 119,
    }

    public enum BattleState
    {
        None,
        Attack,
        Defence,
        WinResult,
        LoseResult,
        DrawResult,
    }

    // 전투 HUD (씬 대신 여기서 만든다)
    private string[] battleUIs = new string[]
    {
        "BattleMainHudUI", "SkillMainHudUI", "TimingResultUI", "BattleStateAlarmUI", "OrderDecisionUI", "SpeedTapSkillUI", "SkillStateAlarmUI",
    };

    // 대전에서만 쓰는 UI
    private string[] versusUIs = new string[] { "Popup_CommonUI", "Gameover_MultyWin_HudUI", "ChatIcon" };

    // 처음 페이즈 (대전은 선공 결정으로 정한다)
    private BattleState firstState = BattleState.Attack;

    public EnamyCharacter allyCharacter = EnamyCharacter.Dovermann;
    public EnamyCharacter enamyCharacter = EnamyCharacter.Dog_AI;

    // 0 = Miss, 1 = Bad, 2 = Good, 3 = Perfect
    public int[] battleTimingClass = new int[4];

    public PlayMakerFSM pmFsm;
    public SFActor activeAlly;
    public SFActor activeEnemy;
    public BattleState battleState { get; private set; }
    public float remainTime;

    public float maxAttackValue;
    public float maxDefenceValue;
    public float HitFreezeTime;
    public float FreezeColorRed;
    public float FreezeColorGreen;
    public float FreezeColorBlue;
    public int quality;

    public bool singlePlay;
    public bool defenceGuide;
    public bool tutorialClear;
    public bool tutorialInput;

    // 페이즈별로 발동할 수 있는 액티브 스킬 (MASkillBase.ActiveSkill)
    public List<int> listAttackSkill = new List<int>() { 1000, 1001, 1002, 1005, 1006, 1007 };
    public List<int> listDefenceSkill = new List<int>() { 1003, 1004, 1008 };

    public static GameFrame Instance
    {
        get; protected set;
    }

    void Awake()
    {
        // Set before the UI and fighters are created, so their setup can already read
        // GameFrame.Instance.
        Instance = this;

        MatchingTF matching = Singleton<TFMng>.Instance.GetTF<MatchingTF>();
        Debug.Log(string.Format("GameScene: stage {0}, enemy {1}, scenario {2}", matching.stageTableID, matching.actorTableID, NetworkCommon.SessionManager.Instance.IsScenario));

        pmFsm = gameObject.AddComponent<PlayMakerFSM>();
        // Timing counts start at zero each battle. GetRewardGold reads them, so no earlier battle
        // adds to the reward.
        battleTimingClass = new int[4];
        battleState = BattleState.None;

        // Anything but StartMatching counts as single play. Start uses the same test to pick
        // versus or StartBattle.
        singlePlay = matching.matchingStatus != MatchingTF.MatchingStatus.StartMatching;
        UserInfoTF userInfoTF = Singleton<TFMng>.Instance.GetTF<UserInfoTF>();
        defenceGuide = userInfoTF.showDefenceGuide;
        // 튜토리얼은 싱글 플레이에서만 (서버에는 튜토리얼 완료를 알리는 요청이 없고, 대전 상대는 튜토리얼을 따르지 않는다)
        tutorialClear = userInfoTF.userInfo.tutorialClear || !MainFrame.Instance.isSinglePlay;
        quality = QualitySettings.GetQualityLevel();

        // A missing setting reads as 0. Without a "battleTime" row, remainTime is 0 and the first
        // Attack or Defence frame ends the battle on time.
        remainTime = GetSetting("battleTime");
        maxAttackValue = GetSetting("maxAttackValue");
        maxDefenceValue = GetSetting("maxDefenceValue");
        HitFreezeTime = GetSetting("hitFreezeTime");
        FreezeColorRed = GetSetting("freezeColorRed");
        FreezeColorGreen = GetSetting("freezeColorGreen");
        FreezeColorBlue = GetSetting("freezeColorBlue");

        Singleton<UIMng>.Instance.Initialization();
        foreach (string ui in battleUIs)
            Singleton<UIMng>.Instance.CreateUI(ui);
        if (!tutorialClear)
            Singleton<UIMng>.Instance.CreateUI("TutorialGuide");
        CreateResultUI();

        // 싱글 플레이는 스테이지의 적과, 대전은 서버가 보낸 상대와 싸운다
        if (singlePlay)
            matching.Initialize(true);

        // The ally is always local. The enemy is local only in single play, so in versus Update
        // never lets it decide a turn change.
        foreach (MatchingTF.UserInfo info in matching.listUserInfo)
        {
            if (info.team == MatchingTF.Team.Ally)
                activeAlly = CreateFighter(info, true);
            else
                activeEnemy = CreateFighter(info, singlePlay);
        }

        // Runs only after both fighters exist, because each one's targetActor points at the other.
        Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().inputController = SundriesFunc.GetComponent<MAInputController>(activeAlly.gameObject);
        activeAlly.targetActor = activeEnemy;
        activeEnemy.targetActor = activeAlly;

        // Created after the fighters, since GBattleCamera attaches to activeAlly.
        CreateCamera();

        // The fighters were built inactive, so their Awake runs here, after targets, input
        // controller and camera are already set.
        activeAlly.gameObject.SetActive(true);
        activeEnemy.gameObject.SetActive(true);
    }

    void Start()
    {
        GCamera.main.SetActive<GBattleCamera>(GCamera.ActiveCameraEffect.None, 0f);
        Singleton<UIMng>.Instance.FindUI<BattleMainHudUI>().OpenUI();
        Singleton<UIMng>.Instance.FindUI<SkillMainHudUI>().OpenUI();
        FadeInOutUI.FadeIn();

        // 대전: 양쪽이 씬에 들어오면 선공 결정
        if (Singleton<TFMng>.Instance.GetTF<MatchingTF>().matchingStatus == MatchingTF.MatchingStatus.StartMatching)
            StartVersus();
        else
            StartCoroutine("StartBattle");
    }

    void OnDestroy()
    {
        // Clears Instance so nothing keeps using a destroyed frame after the scene unloads.
        Singleton<UIMng>.Instance.Finalization();
        Instance = null;
    }

    void Update()
    {
        if (battleState != BattleState.Attack && battleState != BattleState.Defence)
            return;

        // Knockouts are checked before the clock, and the enemy first. If both reach 0 hp in the
        // same frame, the ally wins.
        if (activeEnemy.stateBase.hp <= 0f)
        {
            ChangeBattleState(BattleState.WinResult);
            return;
        }
        if (activeAlly.stateBase.hp <= 0f)
        {
            ChangeBattleState(BattleState.LoseResult);
            return;
        }

        // 튜토리얼 중에는 시간이 흐르지 않는다
        if (tutorialClear)
            remainTime = Mathf.Max(0f, remainTime - Time.deltaTime);
        // On time-out the winner is decided by hp ratio, not raw hp. Ally 50/100 against enemy
        // 30/60 is 0.5 to 0.5, which is a draw.
        if (remainTime <= 0f)
        {
            // 시간이 다 되면 남은 체력 비율로 가린다
            float ally = activeAlly.stateBase.hp / activeAlly.stateBase.maxHp;
            float enemy = activeEnemy.stateBase.hp / activeEnemy.stateBase.maxHp;
            ChangeBattleState(ally > enemy ? BattleState.WinResult : (ally < enemy ? BattleState.LoseResult : BattleState.DrawResult));
            return;
        }

        // 공격하는 쪽이 기력이 떨어지고 두 캐릭터의 행동이 끝나면 공수 교대
        SFActor attacker = (battleState == BattleState.Attack) ? activeAlly : activeEnemy;
        // Only the local attacker may switch turns. The switch needs stamina below 20, both
        // fighters in "Idle", and the phase alarm closed, so a just-started phase is not switched
        // again while its banner shows.
        if (attacker.isLocalActor && attacker.stateBase.stamina < 20f && activeAlly.GetCurrentAction() == "Idle" && activeEnemy.GetCurrentAction() == "Idle"
            && !Singleton<UIMng>.Instance.FindUI<BattleStateAlarmUI>().isActiveAndEnabled)
        {
            ChangeTurn(battleState == BattleState.Attack ? BattleState.Defence : BattleState.Attack);
        }
    }

    private float GetSetting(string key)
    {
        THGlobalSettingTable setting = Singleton<GTableMng>.Instance.Key2Item<string, THGlobalSettingTable>(key);
        // A missing row gives 0 rather than an error.
        return (setting == null) ? 0f : setting.value;
    }

    private SFActor CreateFighter(MatchingTF.UserInfo info, bool local)
    {
        bool ally = (info.team == MatchingTF.Team.Ally);

        // 컴포넌트를 다 붙인 뒤 켜야 Awake 에서 서로를 찾는다
        GameObject go = new GameObject(ally ? "Ally" : "Enemy");
        go.SetActive(false);
        go.AddComponent<TraceLine>();
        go.AddComponent<MBActionBase>();
        go.AddComponent<MBAniBase>();
        go.AddComponent<RootMotionBase>();
        go.AddComponent<MAState>();
        go.AddComponent<MABipedalism>().traceDirection = ally ? MAMovementBase.TraceDirection.Forward : MAMovementBase.TraceDirection.Backward;

        SFActor actor;
        if (ally)
        {
            go.AddComponent<MAInputController>();
            actor = go.AddComponent<SFLocalActor>();
        }
        else
        {
            go.AddComponent<MAAIController>();
            actor = go.AddComponent<SFActor>();
        }

        actor.actorTableID = info.actorTableID;
        actor.battleGauntletInfo = info.battleGauntletInfo;
        actor.isAlly = ally;
        // Decides whether this client drives the fighter. The ally passes true; the enemy passes
        // singlePlay.
        actor.isLocalActor = local;
        actor.nId = info.nID;
        actor.userName = info.userName;
        actor.inputTouchValueRatio = 1f;
        actor.SkillCamera = Resources.Load<GameObject>("Camera/ActionCamera");
        actor.CreateActor(info.actorTableID, ally);

        // The fighters stand 2 units apart on the x axis, ally at -1 facing +x and enemy at +1
        // facing -x, so they face each other.
        go.transform.position = new Vector3(ally ? -1f : 1f, 0f, 0f);
        go.transform.forward = ally ? Vector3.right : Vector3.left;
        return actor;
    }

    private void CreateCamera()
    {
        GameObject go = new GameObject("Main Camera");
        go.SetActive(false);
        go.AddComponent<Camera>();
        go.AddComponent<AudioListener>();
        go.AddComponent<MotionBlur>().enabled = false;

        GCamera camera = go.AddComponent<GCamera>();
        camera.curves = go.AddComponent<ColorCorrectionCurves>();
        camera.grayScale = go.AddComponent<Grayscale>();
        camera.grayScale.enabled = false;
        camera.finishPosition = new List<Vector3>();
        camera.finishRotation = new List<Vector3>();

        // The battle camera follows the ally. activeAlly must already be set when this runs.
        go.AddComponent<GBattleCamera>().attachActor = activeAlly;
        go.SetActive(true);
    }

    IEnumerator StartBattle()
    {
        ShowAllyIntro();
        yield return new WaitForSeconds(1f);

        ShowEnemyIntro();
        yield return new WaitForSeconds(1f);

        ChangeBattleState(firstState);
        if (!tutorialClear)
            Singleton<UIMng>.Instance.FindUI<TutorialGuide>().OpenUI();
    }

    // 대전: 양쪽이 씬에 들어오면 선공 결정. 결과 화면도 함께 만든다.
    private void StartVersus()
    {
        foreach (string ui in versusUIs)
            Singleton<UIMng>.Instance.CreateUI(ui);
        Singleton<UIMng>.Instance.FindUI<ChatIcon>().OpenUI();
        Singleton<TFMng>.Instance.GetTF<MatchingTF>().RequestReadyEnter();
    }

    // 선공 결정이 끝나면 (MatchingTF) 결정 화면을 잠시 보여 주고 전투를 시작한다
    public void BeginVersusBattle(bool allyFirst)
    {
        // Read by StartBattle after the decision screen closes. Defence means the enemy attacks
        // first.
        firstState = allyFirst ? BattleState.Attack : BattleState.Defence;
        StartCoroutine(CloseOrderDecision());
    }

    IEnumerator CloseOrderDecision()
    {
        // Keeps the order decision screen visible for 3 seconds before the intros start.
        yield return new WaitForSeconds(3f);

        Singleton<UIMng>.Instance.FindUI<OrderDecisionUI>().CloseUI();
        // Started by name, so renaming StartBattle breaks this call without a compile error.
        StartCoroutine("StartBattle");
    }

    // 대전 결과: 결과 화면을 열고 서버에 알린다 (비기면 이기지 못한 것)
    private void ShowVersusResult(bool win)
    {
        // A draw passes false here, so it is reported the same as a loss.
        Singleton<UIMng>.Instance.FindUI<Gameover_MultyWin_HudUI>().OpenUI(win, activeEnemy.nId);
        Singleton<TFMng>.Instance.GetTF<MatchingTF>().RequestGameResult(win);
    }

    // 공수 교대. 대전에서는 공격하던 쪽이 정하고 상대에게 알린다 (MatchingTF.OnRecvChangeTurn).
    private void ChangeTurn(BattleState state)
    {
        // The local state changes first. The other side is told afterwards, and only in versus.
        ChangeBattleState(state);
        if (!singlePlay)
            NetworkCommon.SessionManager.Instance.SendPacket(NetworkCommon.eCommand.RelayPacketChangeTurn, false);
    }

    public void ShowAllyIntro()
    {
        Singleton<UIMng>.Instance.CreateUI<CharacterNameUI>(true).OpenUI(true);
    }

    public void ShowEnemyIntro()
    {
        Singleton<UIMng>.Instance.CreateUI<CharacterNameUI>(true).OpenUI(false);
    }

    /// <summary>
    /// 전투 상태 변경. 공격/방어는 두 캐릭터의 상태를 바꾸고 페이즈 알림을 띄운다 (delay 초 뒤).
    /// </summary>
    public void ChangeBattleState(BattleState state, bool showAlarm = true, float delay = 0f)
    {
        // Set at once, even with a delay. Update therefore stops judging hp and time as soon as a
        // result is chosen, so a result is applied only once.
        battleState = state;

        // The three-argument overload is the iterator. It does nothing unless passed to
        // StartCoroutine; the two-argument overload applies immediately.
        if (delay > 0f)
            StartCoroutine(ApplyBattleState(state, showAlarm, delay));
        else
            ApplyBattleState(state, showAlarm);
    }

    IEnumerator ApplyBattleState(BattleState state, bool showAlarm, float delay)
    {
        yield return new WaitForSeconds(delay);

        // 기다리는 동안 Update에서 공수가 바뀌었어도 두 캐릭터의 상태와 맞춘다
        battleState = state;
        ApplyBattleState(state, showAlarm);
    }

    private void ApplyBattleState(BattleState state, bool showAlarm)
    {
        switch (state)
        {
            case BattleState.Attack:
            case BattleState.Defence:
                bool allyAttack = (state == BattleState.Attack);
                activeAlly.ChangeBattleState(allyAttack ? SFActor.BattleState.Attack : SFActor.BattleState.Defence);
                activeEnemy.ChangeBattleState(allyAttack ? SFActor.BattleState.Defence : SFActor.BattleState.Attack);
                // The ChangeTurn path passes showAlarm as its default of true, so every turn
                // change opens the alarm, which Update then waits on.
                if (showAlarm)
                    Singleton<UIMng>.Instance.FindUI<BattleStateAlarmUI>().OpenUI(state.ToString());
                break;

            default:
                activeAlly.ChangeBattleState(SFActor.BattleState.Wait);
                activeEnemy.ChangeBattleState(SFActor.BattleState.Wait);
                // Stops the enemy AI so nothing acts after the result.
                activeEnemy.EnableAI(false);
                Debug.Log(string.Format("GameScene: {0}, hp {1:0} / {2:0}", state, activeAlly.stateBase.hp, activeEnemy.stateBase.hp));
                // FinishStage returns early in versus, so single-play clear and versus reporting
                // never both run.
                FinishStage(state);
                if (!singlePlay)
                    ShowVersusResult(state == BattleState.WinResult);
                break;
        }
    }

    public void TutorialClear()
    {
        tutorialClear = true;

        UserInfoTF userInfoTF = Singleton<TFMng>.Instance.GetTF<UserInfoTF>();
        userInfoTF.userInfo.tutorialClear = true;
        // Saves locally. The tutorial flag is not sent to the server.
        Singleton<ItemManager>.Instance.SaveUserData();
    }

    public IEnumerator StartLoadScene(string sceneName)
    {
        FadeInOutUI.FadeOut();
        yield return new WaitForSeconds(0.5f);

        SceneManager.LoadScene(sceneName);
    }

    // 게임 중 시나리오(아웃트로)가 부른다. 전투 연출과 함께 전투 이슈에서 채운다.
    public void SetRenderSetting(int stageTableID)
    {
    }

    #region 전투 결과 (스테이지 클리어, 아웃트로, 결과 화면)
    private string[] resultUIs = new string[]
    {
        "Gameover_Single_HudUI", "PauseUI", "Popup_CommonUI", "MainMenu_ScenarioUI", "EndingScript",
    };

    private int preClearMap;
    private bool resultScenario;

    private void CreateResultUI()
    {
        foreach (string ui in resultUIs)
            Singleton<UIMng>.Instance.CreateUI(ui);
        Singleton<UIMng>.Instance.FindUI<PauseUI>().OpenUI();
    }

    // 싱글 플레이 스테이지의 승패: 이기면 클리어를 보내고(골드, 첫 클리어면 다음 스테이지와 보상 돌) 결과 연출로. 시간이 다 되어 비기면 진 것으로 (그만두기의 무승부는 결과 없이 로비로)
    private void FinishStage(BattleState state)
    {
        // Versus always returns here. In single play a draw goes on only when remainTime is 0; a
        // draw with time left, such as quitting, shows no result.
        if (!singlePlay || (state != BattleState.WinResult && state != BattleState.LoseResult && remainTime > 0f))
            return;

        Singleton<UIMng>.Instance.FindUI<PauseUI>().CloseUI(0f);
        UserInfoTF userInfoTF = Singleton<TFMng>.Instance.GetTF<UserInfoTF>();
        // Read before SendClearStage is sent, so it holds the value from before this win's
        // request.
        preClearMap = userInfoTF.userInfo.lastClearMap;
        if (state == BattleState.WinResult)
            userInfoTF.SendClearStage(Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID);

        // Started by name with one argument, so the method name and its single bool parameter must
        // stay as they are.
        StartCoroutine("ShowResultScenario", state == BattleState.WinResult);
    }

    // 이긴 스테이지에 아웃트로가 있으면 시나리오(마지막 스테이지는 엔딩까지)를, 끝나면 결과 화면을 연다
    IEnumerator ShowResultScenario(bool isWin)
    {
        yield return new WaitForSeconds(1f);

        int stageTableID = Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID;
        if (isWin && !resultScenario && Singleton<TFMng>.Instance.GetTF<MatchingTF>().GetScenarioOutro(stageTableID) != null)
        {
            // Set so the outro plays only once. A later run of this coroutine goes straight to the
            // result screen.
            resultScenario = true;
            Singleton<UIMng>.Instance.FindUI<MainMenu_ScenarioUI>().OpenUI(stageTableID, true, preClearMap);
        }
        else
            ShowBattleEndAction();
    }

    public void ShowBattleEndAction()
    {
        THStageTable stage = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID);
        int gold = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold;
        // Only WinResult counts as a win here, so a time-out draw opens the result screen as a
        // loss.
        Singleton<UIMng>.Instance.FindUI<Gameover_Single_HudUI>().OpenUI(stage.rewardGold, battleState == BattleState.WinResult, false, gold);
    }
    #endregion

    // 타이밍 등급 평균에 따른 보상 배율 (Gameover_Single_HudUI.GetRank 와 같은 구간)
    public int GetRewardGold(int stageGold)
    {
        // Weights are Perfect 4, Good 3, Bad 2, Miss 1. A Miss still weighs 1, so any recorded
        // timing gives an average of at least 1.0.
        float sum = battleTimingClass[3] * 4 + battleTimingClass[2] * 3 + battleTimingClass[1] * 2 + battleTimingClass[0];
        int count = battleTimingClass[3] + battleTimingClass[2] + battleTimingClass[1] + battleTimingClass[0];
        // With no timings recorded the average is 0 and the multiplier stays 1.
        float average = (count > 0) ? sum / count : 0f;

        float multiply = 1f;
        // Example: 3 Perfect and 1 Good give 15 / 4 = 3.75, so ×4. Only Misses give 1.0, so ×1.5.
        if (average > 3.6f) multiply = 4f;
        else if (average > 3.3f) multiply = 3f;
        else if (average >= 3.0f) multiply = 2.5f;
        else if (average >= 2.0f) multiply = 2f;
        else if (average >= 1.0f) multiply = 1.5f;

        // The cast truncates. 15 gold at ×2.5 is 37.5, which becomes 37.
        return (int)(stageGold * multiply);
    }
}
