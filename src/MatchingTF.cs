/*
 * Tracks one player-versus-player match on the client: the matching request and cancel round trip,
 * the two-entry roster of local player and opponent, a ready-to-enter exchange, a relayed order
 * value that decides who attacks first, turn changes and the final result. Request methods send
 * through SessionManager.SendPacket and move matchingStatus at once. The ProtocolMethod handlers
 * then advance the status, fill listUserInfo and hand off to LobbyFrame, GameFrame or the UI.
 * Every relay handler finds its player through GetUserInfo, so listUserInfo must be filled by
 * OnRecvGameInUser or Initialize before relayed packets arrive. The scenario helpers read intro
 * and outro lines from the stage table.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using NetworkCommon;

public class MatchingTF : MonoBehaviour, ITFBase<MatchingTF>, IMessageListener
{
    /// <summary>
    /// Along the request path in this class the status moves None, RequestMatching, WaitMatching,
    /// StartMatching, MatchResult. A cancel goes RequestCancelMatching then back to None.
    /// </summary>
    public enum MatchingStatus
    {
        //매칭 상태가 아님. 
        None,
        //매칭 요청 시도, 서버로 부터 상태 확인 대기
        RequestMatching,
        //매칭을 실제로 대기 중
        WaitMatching,
        //상대방이 발견되어 로드 완료 대기.
        CompleteMatching,
        //매칭 취소 요청
        RequestCancelMatching,
        //매칭이 완료됨.
        StartMatching,
        // 매칭 결과
        MatchResult,
    }

    public enum StageSceneID
    {
        Forest,
        Catacomb,
        WorldsEnd,
        Bridge
    }

    /// <summary>
    /// Team is relative to this client: the local player is always added as Ally and the opponent
    /// as Enemy, so the two peers label the same players the opposite way.
    /// </summary>
    public enum Team
    {
        Ally,
        Enemy,
    }


    public MessageListener Listener { get; private set; }

    // 현재의 매칭 상태
    public MatchingStatus matchingStatus { get; protected set; }

    // 현재 매칭에 넘어온 유저 정보들.
    public List<UserInfo> listUserInfo { get; protected set; }

    // 싱글 플레이의 타겟 스테이지
    public int stageTableID { get; protected set; }
    public int actorTableID { get; set; }
    /// <summary>
    /// Roster entry per player. nID is the key GetUserInfo matches relayed packets against, and
    /// readyEnter and resultOrderValue are the per-match flags the ready and order steps wait on.
    /// </summary>
    public class UserInfo
    {
        public string userName;
        public int actorTableID;
        public long nID;
        public Team team;
        public int posIndex;
        public int sizeType;
        public int rank;
        public int score;
        public int percent;
        public BattleGauntletInfo battleGauntletInfo;

        public bool readyEnter;
        public float beginOrderValue;
        public bool connect = true;
        /// <summary>
        /// float.MinValue means no order value has arrived yet; OnRecvOrderDecision and
        /// OnRecvGameOutUser both test for it.
        /// </summary>
        public float resultOrderValue = float.MinValue;

        /// <summary>
        /// Resets only the per-match flags; identity fields and connect keep their values.
        /// </summary>
        public void init()
        {
            readyEnter = false;
            beginOrderValue = 0;
            resultOrderValue = float.MinValue;
        }
    }

    void Awake()
    {
        Listener = new MessageListener(this);
        listUserInfo = new List<UserInfo>();

        // 테스트 스테이지 설정
        stageTableID = 201;
    }

    void Start()
    {
        matchingStatus = MatchingStatus.None;
    }

    void OnDestroy()
    {
        Listener.Finalization();
        Listener = null;
    }

	[ProtocolMethod(eCommand.GameInUser, eMethodSequence.First)]
	void OnRecvGameInUser(Pack_GameInUserInfo InUserInfo)
	{
        // Turns the server's map number into the first stage of that map: map 3 gives 3 * 100 + 1
        // = 301.
        stageTableID = InUserInfo.map * 100 + 1;
        // The roster is rebuilt for each match, so flags from an earlier match do not carry over;
        // the local player goes first, then the opponent.
        listUserInfo.Clear();

        // 나 자신
        listUserInfo.Add(new UserInfo()
        {
            userName = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.name,
            team = Team.Ally,
            posIndex = 0,
            sizeType = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID).sizeType,
            actorTableID = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID,
            nID = NetworkFrame.Instance.nId,
            rank = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().rank,
            score = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().score,
            percent = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().percent,
            battleGauntletInfo = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetBattleGauntletInfo()
        });

        // The opponent's nId arrives as a string and is parsed to the long that GetUserInfo
        // compares.
        listUserInfo.Add(new UserInfo()
        {
            userName = InUserInfo.userName,
            team = Team.Enemy,
            posIndex = 0,
            sizeType = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(InUserInfo.actorTableID).sizeType,
            actorTableID = InUserInfo.actorTableID,
            nID = long.Parse(InUserInfo.nId),
            rank = InUserInfo.rank,
            score = InUserInfo.point,
            percent = InUserInfo.percent,
            battleGauntletInfo = InUserInfo.battleGauntletInfo
        });

        // 결과 화면의 재대결은 게임 씬에서 받는다 (찾기 UI 가 없다)
        if (LobbyFrame.Instance != null)
            UIMng.Instance.FindUI<MainMenu_searchUI>().BeginCountdown();
	}
    //Test
    public void InitListUserInfo()
    {
        listUserInfo.Clear();
    }
    // 싱글 플레이 준비
    public void Initialize(bool singleTest = false)
    {
        // For single play the local character falls back to GameFrame.allyCharacter when the
        // user's actorTableID is 0, and sizeType follows the same choice.
        matchingStatus = MatchingStatus.None;

        listUserInfo.Clear();

        // 나 자신
        listUserInfo.Add(new UserInfo()
        {
            userName = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.name,
            team = Team.Ally,
            posIndex = 0,
            sizeType = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID == 0 ? Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>((int)GameFrame.Instance.allyCharacter).sizeType
            : Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID).sizeType,
            actorTableID = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID == 0 ? (int)GameFrame.Instance.allyCharacter
            : Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID,
            nID = NetworkFrame.Instance.nId,
            battleGauntletInfo = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetBattleGauntletInfo()
        });

        // 타인
        if (singleTest)
        {
            // With singleTest, an opponent "Enemy 1" with nID 1000 is added. It uses the
            // actorTableID set through SetScenarioStage when that is positive, otherwise
            // GameFrame.enamyCharacter.
            if (actorTableID > 0)
            {
                listUserInfo.Add(new UserInfo()
                {
                    userName = "Enemy 1",
                    team = Team.Enemy,
                    posIndex = 0,
                    sizeType = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>(actorTableID).sizeType,
                    actorTableID = actorTableID,
                    nID = 1000
                });
            }
            else
            {
                listUserInfo.Add(new UserInfo()
                {
                    userName = "Enemy 1",
                    team = Team.Enemy,
                    posIndex = 0,
                    actorTableID = (int)GameFrame.Instance.enamyCharacter,
                    sizeType = Singleton<GTableMng>.Instance.Key2Item<int, THActorTable>((int)GameFrame.Instance.enamyCharacter).sizeType,
                    nID = 1000
                });
            }
            
        }
    }

    public void SetScenarioStage(int actorTableID, int stageTableID)
    {
        this.actorTableID = actorTableID;
        this.stageTableID = stageTableID;
    }

    // 시나리오 진입시에 대사가 있을 경우 받기
    public string GetScenarioIntro(int stageTableID)
    {
        // Returns null both for a missing stage row and for empty intro text, so callers need only
        // a null check.
        THStageTable tableStage = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>( stageTableID );

        if ( tableStage == null )
            return null;

        if ( tableStage.intro == String.Empty )
            return null;

        return tableStage.intro;
    }

    // 시나리오 종료시에 대사가 있을 경우 받기
    public string GetScenarioOutro(int stageTableID)
    {
        // Same rules as GetScenarioIntro, applied to the outro text.
        THStageTable tableStage = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>( stageTableID );

        if ( tableStage == null )
            return null;

        if ( tableStage.outro == String.Empty )
            return null;

        return tableStage.outro;
    }

    public UserInfo GetUserInfo(long nID)
    {
        // Returns the first entry with this nID, or null. Relay handlers use that null to drop
        // packets for players not in the roster.
        return listUserInfo.Find((p) =>
        {
            return p.nID == nID;
        });
    }

    public void RequestMatching()
    {
        // 서버에 상대방 찾아줘!
        Pack_ReqReadyGame pack = new Pack_ReqReadyGame();
		pack.actorTableID = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.actorTableID;
        pack.battleGauntletInfo = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetBattleGauntletInfo();
        pack.rank = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().rank;
        pack.point = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().score;
        pack.percent = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().percent;

        SessionManager.Instance.SendPacket( eCommand.ReqReadyGame, false, ePackableLayer.None, pack );
        // Set on send, before any reply; OnRecvReadyGame then moves it to WaitMatching, and
        // OnRecvCancelReadyGame returns a cancel to None.
        matchingStatus = MatchingStatus.RequestMatching;
    }

    public void RequestCancelMatching()
    {
        // 서버에 상대방 찾기 취소!
        SessionManager.Instance.SendPacket( eCommand.ReqReadyCancel, false, ePackableLayer.None );
        matchingStatus = MatchingStatus.RequestCancelMatching;
    }

    [ProtocolMethod(eCommand.AckReadyGame, eMethodSequence.First)]
    void OnRecvReadyGame()
    {
        matchingStatus = MatchingStatus.WaitMatching;
    }

    [ProtocolMethod(eCommand.AckReadyCancel, eMethodSequence.First)]
    void OnRecvCancelReadyGame()
    {
        matchingStatus = MatchingStatus.None;
    }

    [ProtocolMethod(eCommand.BattleStart, eMethodSequence.First)]
    void OnRecvBattleStart()
    {
        matchingStatus = MatchingStatus.StartMatching;
        if (LobbyFrame.Instance != null)
            LobbyFrame.Instance.StartCoroutine("StartGameScene");
        else
            GameFrame.Instance.StartCoroutine("StartLoadScene", "GameScene");
    }

    public void RequestReadyEnter()
    {
        // Relays this client's nId with a random value in [0, 2), which the receiver stores as
        // beginOrderValue.
        SessionManager.Instance.SendPacket( eCommand.RelayPacketEnterGame, true, NetworkFrame.Instance.nId, UnityEngine.Random.Range( 0f, 2f ) );
    }

    [ProtocolMethod(eCommand.RelayPacketEnterGame, eMethodSequence.First)]
    void OnRecvReadyEnter(long recvnId,float beginOrderValue)
    {
        UserInfo user = GetUserInfo( recvnId );
        if(user == null)
        {
            return;
        }

        user.beginOrderValue = beginOrderValue;
        user.readyEnter = true;

        // The order-decision UI opens only once every roster entry is ready, so with two players
        // it waits for both flags.
        if (listUserInfo.TrueForAll((p) => p.readyEnter))
            UIMng.Instance.FindUI<OrderDecisionUI>().OpenUI();
    }

    public void RequestOrderDecision(float value)
    {
        SessionManager.Instance.SendPacket( eCommand.RelayPacketOrderDecision, true, NetworkFrame.Instance.nId, value );
    }

    [ProtocolMethod(eCommand.RelayPacketOrderDecision, eMethodSequence.First)]
    void OnRecvOrderDecision(long recvId,float resultOrderValue)
    {
        UserInfo user = GetUserInfo( recvId );
        if(user == null)
        {
            return;
        }

        user.resultOrderValue = resultOrderValue;

        // The battle begins once no entry still holds the float.MinValue marker, that is once both
        // players' values are in.
        if (listUserInfo.TrueForAll((p) => p.resultOrderValue != float.MinValue))
            GameFrame.Instance.BeginVersusBattle(IsAllyFirst());
    }

    // 선공: 결정 점수가 높은 쪽 (OrderDecisionUI 와 같은 계산), 같으면 nID 가 작은 쪽
    bool IsAllyFirst()
    {
        UserInfo ally = listUserInfo.Find((p) => p.team == Team.Ally);
        UserInfo enemy = listUserInfo.Find((p) => p.team == Team.Enemy);
        // Each peer sees itself as Ally and compares the same two scores and nIDs the other way
        // round, so both clients agree on which player goes first.
        int allyPoint = OrderPoint(ally.resultOrderValue), enemyPoint = OrderPoint(enemy.resultOrderValue);
        // Example: ally value 0.5 scores 100 and enemy value 0.25 scores 50, so the ally goes
        // first. On equal scores the smaller nID wins.
        return allyPoint != enemyPoint ? allyPoint > enemyPoint : ally.nID < enemy.nID;
    }

    public static int OrderPoint(float value)
    {
        // Scores how close the fractional part is to .5, from 1 to 100. 0.5 gives (1 - |0|) * 100
        // = 100, 0.25 gives (1 - |-0.5|) * 100 = 50, and 0.0 gives 0, which Mathf.Max lifts to 1.
        // A negative value keeps its sign through %, so -0.25 gives -50 and also becomes 1.
        return Mathf.Max(1, (int)((1.0f - Mathf.Abs((value % 1.0f) * 2.0f - 1.0f)) * 100.0f));
    }

    // 상대가 공격을 마치면 내가 공격한다 (GameFrame.ChangeTurn)
    [ProtocolMethod(eCommand.RelayPacketChangeTurn, eMethodSequence.First)]
    void OnRecvChangeTurn()
    {
        // Only a client in Defence switches to Attack; any other state, or no GameFrame, ignores
        // the packet.
        if (GameFrame.Instance != null && GameFrame.Instance.battleState == GameFrame.BattleState.Defence)
            GameFrame.Instance.ChangeBattleState(GameFrame.BattleState.Attack);
    }

    public void RequestGameResult(bool win)
    {
        SessionManager.Instance.SendPacket( eCommand.ReqGameResult, false, win );
    }

    [ProtocolMethod(eCommand.AckGameResult, eMethodSequence.First)]
    void OnRecvGameResult(int gold, int point)
    {
        matchingStatus = MatchingStatus.MatchResult;
        // Gold and score are overwritten with the server's values, not added to.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().userInfo.gold = gold;
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().score = point;
    }

    [ProtocolMethod(eCommand.GameOutUser, eMethodSequence.First)]
	void OnRecvGameOutUser(Pack_GameOutUserInfo OutUserInfo)
	{
        long nID = long.Parse( OutUserInfo.nId );
        UserInfo user = GetUserInfo( nID );

        if(user == null) {
		    return;
        }

		// A player who leaves before the ready packet is marked ready, so the remaining client
		// does not wait forever to open the order-decision UI.
		if(!user.readyEnter)
		{
			user.readyEnter = true;
			if (listUserInfo.TrueForAll((p) => p.readyEnter))
				UIMng.Instance.FindUI<OrderDecisionUI>().OpenUI();
		}

		// A missing order value becomes 0, which OrderPoint scores as 1, the lowest. The departed
		// player therefore goes second unless the other score is also 1, when nID decides.
		if(user.resultOrderValue == float.MinValue)
		{
			user.resultOrderValue = 0.0f;
			if (listUserInfo.TrueForAll((p) => p.resultOrderValue != float.MinValue))
				GameFrame.Instance.BeginVersusBattle(IsAllyFirst());
		}

		user.connect = false;
	}
}
