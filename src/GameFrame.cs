using UnityEngine;

/// <summary>
/// 게임(전투) 씬의 프레임.
/// </summary>
public class GameFrame : MonoBehaviour
{
    public enum EnamyCharacter
    {
    }

    public EnamyCharacter allyCharacter;
    public EnamyCharacter enamyCharacter;

    // 0 = Miss, 1 = Bad, 2 = Good, 3 = Perfect
    public int[] battleTimingClass = new int[4];

    public static GameFrame Instance
    {
        get; protected set;
    }

    void Awake()
    {
        Instance = this;

        MatchingTF matching = Singleton<TFMng>.Instance.GetTF<MatchingTF>();
        Debug.Log(string.Format("GameScene: stage {0}, enemy {1}, scenario {2}", matching.stageTableID, matching.actorTableID, NetworkCommon.SessionManager.Instance.IsScenario));

        Singleton<UIMng>.Instance.Initialization();
        Singleton<UIMng>.Instance.CreateUI<OrderDecisionUI>(false);
    }

    void Start()
    {
        // 대전: 양쪽이 씬에 들어오면 선공 결정
        if (Singleton<TFMng>.Instance.GetTF<MatchingTF>().matchingStatus == MatchingTF.MatchingStatus.StartMatching)
            Singleton<TFMng>.Instance.GetTF<MatchingTF>().RequestReadyEnter();
    }

    void OnDestroy()
    {
        Singleton<UIMng>.Instance.Finalization();
        Instance = null;
    }

    // 게임 중 시나리오(아웃트로)가 부른다. 전투 연출과 함께 전투 이슈에서 채운다.
    public void SetRenderSetting(int stageTableID)
    {
    }

    public void ShowBattleEndAction()
    {
    }

    // 타이밍 등급 평균에 따른 보상 배율 (Gameover_Single_HudUI.GetRank 와 같은 구간)
    public int GetRewardGold(int stageGold)
    {
        float sum = battleTimingClass[3] * 4 + battleTimingClass[2] * 3 + battleTimingClass[1] * 2 + battleTimingClass[0];
        int count = battleTimingClass[3] + battleTimingClass[2] + battleTimingClass[1] + battleTimingClass[0];
        float average = (count > 0) ? sum / count : 0f;

        float multiply = 1f;
        if (average > 3.6f) multiply = 4f;
        else if (average > 3.3f) multiply = 3f;
        else if (average >= 3.0f) multiply = 2.5f;
        else if (average >= 2.0f) multiply = 2f;
        else if (average >= 1.0f) multiply = 1.5f;

        return (int)(stageGold * multiply);
    }
}
