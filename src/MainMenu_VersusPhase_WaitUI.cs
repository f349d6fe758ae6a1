/*
 * Shows the matched-players panel for a one-on-one match, with the local player in the Team1 area
 * and the opponent in Team2. Awake binds both areas' widgets once. OpenUI draws Team1 from the
 * local user data and hides Team2, then Refresh draws Team2 for any matching entry whose nID is
 * not the local one. SetInfo draws one player's name, rank, score, win rate, character art,
 * Istones and stone summary using the stone table. BeginCountdown, called from MainMenu_searchUI,
 * starts a five-second count that Update shows.
 */
using UnityEngine;
using UnityEngine.UI;


public class MainMenu_VersusPhase_WaitUI : UISingleBase
{
    /// <summary>
    /// Number of gauntlet stone slots SetInfo walks through stonePriority.
    /// </summary>
    public static readonly int MAX_EQUIP_NSTONE_SLOT = 10;
    /// <summary>
    /// Summary rows per player; stone kinds that find no row are not shown.
    /// </summary>
    public static readonly int MAX_STONE_INFO_LIST = 5;

    private Text statusText;
    /// <summary>
    /// While true, Update counts countdownDelta down in seconds and shows it; OpenUI turns it off.
    /// </summary>
    private bool beginCountdown;
    private float countdownDelta;
    /// <summary>
    /// Team2 area, hidden by OpenUI until Refresh finds an opponent.
    /// </summary>
    private RectTransform enemyInfo;

    /// <summary>
    /// Widgets for one team area; equipStoneID holds, per summary row, the stone ID shown there or
    /// -1 when the row is free.
    /// </summary>
    private class PlayerInfo
    {
        public Text userName;
        public Text userRank;
        public Text userScore;
        public Text userPercent;
        public RawImage backImage;
        public RawImage[] stoneImage = new RawImage[MAX_STONE_INFO_LIST];
        public Text[] stoneCount = new Text[MAX_STONE_INFO_LIST];
        public Text[] stoneName = new Text[MAX_STONE_INFO_LIST];
        public RawImage leftIstoneInfo;
        public RawImage rightIstoneInfo;

        public int[] equipStoneID = new int[MAX_STONE_INFO_LIST];
    }

    /// <summary>
    /// Zero-based gauntlet slots in the order SetInfo visits them, which decides the row each stone
    /// kind lands in.
    /// </summary>
    public int[] stonePriority = new int[] { 0, 3, 6, 9, 1, 4, 7, 2, 5, 8 };

    /// <summary>
    /// Index 0 is the local player (Team1), index 1 the opponent (Team2).
    /// </summary>
    private PlayerInfo[] listPlayerInfo = new PlayerInfo[2];

    protected override void Awake ()
	{
		base.Awake ();

        MatchingUIComponent("statusText", out statusText, true);
        enemyInfo = GetUIComponent<RectTransform>("Team2", true);

        statusText.text = StringMng.Instance.GetString(700063);

        for( int teamIndex = 0; teamIndex < 2; ++teamIndex )
        {
            listPlayerInfo[teamIndex] = new PlayerInfo();

            // Team index 0 and 1 map to the one-based Team1 and Team2 paths.
            string root = string.Format("Team{0}/", teamIndex+1);
            listPlayerInfo[teamIndex].userName = GetUIComponent<Text>(root + "Player1/userName", true);
            listPlayerInfo[teamIndex].userScore = GetUIComponent<Text>(root + "Player1/score", true);
            listPlayerInfo[teamIndex].userRank = GetUIComponent<Text>(root + "Player1/rank", true);
            listPlayerInfo[teamIndex].userPercent = GetUIComponent<Text>(root + "Player1/ResultPercent", true);
            listPlayerInfo[teamIndex].backImage = GetUIComponent<RawImage>(root + "chr_frame/chr_sprite", true);
            listPlayerInfo[teamIndex].leftIstoneInfo = GetUIComponent<RawImage>(root + "Left_Istone/Left_Istone_slot/stone_image", true);
            listPlayerInfo[teamIndex].rightIstoneInfo = GetUIComponent<RawImage>(root + "Right_Istone/Right_Istone_slot/stone_image", true);
            for ( int loop = 0; loop < MAX_STONE_INFO_LIST; ++loop )
            {
                string stoneRoot = string.Format(root + "skill/skill_info/skill_info{0}/", loop+1);
                listPlayerInfo[teamIndex].stoneImage[loop] = GetUIComponent<RawImage>(stoneRoot + "stone_image", true);
                listPlayerInfo[teamIndex].stoneCount[loop] = GetUIComponent<Text>(stoneRoot + "stone_count", true);
                listPlayerInfo[teamIndex].stoneName[loop] = GetUIComponent<Text>(stoneRoot + "stone_name", true);
            }
        }
    }

    public override void OpenUI ()
    {
        base.OpenUI();

        enemyInfo.gameObject.SetActive(false);
        int team = 0;
        int index = 0;
        // Builds a matching entry from the local player's own data, so Team1 is drawn by the same
        // SetInfo path as the opponent.
        MatchingTF.UserInfo userInfo = new MatchingTF.UserInfo();
        userInfo.userName = TFMng.Instance.GetTF<UserInfoTF>().userInfo.name;
        userInfo.posIndex = 0;
        userInfo.actorTableID = TFMng.Instance.GetTF<UserInfoTF>().userInfo.actorTableID;
        userInfo.nID = NetworkFrame.Instance.nId;
        userInfo.rank = TFMng.Instance.GetTF<UserInfoTF>().rank;
        userInfo.battleGauntletInfo = TFMng.Instance.GetTF<UserInfoTF>().GetBattleGauntletInfo();
        userInfo.score = TFMng.Instance.GetTF<UserInfoTF>().score;
        userInfo.percent = TFMng.Instance.GetTF<UserInfoTF>().percent;
        SetInfo(team, index, userInfo);
        beginCountdown = false;
        countdownDelta = 0.0f;
		// Refresh shows Team2 again right away if the matching data already holds an opponent.
		Refresh();
	}

    protected override void Update()
    {
        base.Update();
        if (beginCountdown)
        {
            // Clamped at zero and shown rounded up: 4.2 seconds left displays 5, and the text
            // stays at 0 once time runs out; nothing else happens at zero.
            countdownDelta -= Time.deltaTime;
            countdownDelta = Mathf.Max(0.0f, countdownDelta);
            statusText.text = string.Format(StringMng.Instance.GetString(700064) + "{0}", Mathf.Ceil(countdownDelta));
        }
    }

	public void Refresh() {
		MatchingTF tf = TFMng.Instance.GetTF<MatchingTF>();
		// Every entry other than the local player goes to team slot 1, so if several are present,
		// the last one processed is what stays shown.
		foreach ( MatchingTF.UserInfo userInfo in tf.listUserInfo )
		{
			if ( userInfo.nID != NetworkFrame.Instance.nId )
			{
				enemyInfo.gameObject.SetActive(true);
				SetInfo(1, userInfo.posIndex, userInfo);
			}
		}
	}

	public void SetInfo(int team, int index, MatchingTF.UserInfo userInfo)
    {
        // team must be 0 or 1.
        PlayerInfo pi = listPlayerInfo[team];

        pi.userName.text = userInfo.userName;
        pi.userRank.text = userInfo.rank.ToString();
        pi.userScore.text = userInfo.score.ToString();
        pi.userPercent.text = userInfo.percent.ToString();

        // If no character row matches actorTableID, the background keeps its earlier texture.
        GTable table = GTableMng.Instance.GetTable<THCharacterListTable>();
        for (int loop = 0; loop < table.itemCount; ++loop)
        {
            THCharacterListTable item = GTableMng.Instance.Index2Item<THCharacterListTable>(loop);
            if (item.actorTableID == userInfo.actorTableID)
            {
                pi.backImage.texture = SundriesFunc.LoadResource<Texture>(item.backImageName);
                break;
            }
        }

        int stoneID = userInfo.battleGauntletInfo.leftIstone;
        // Istone images are hidden first and shown only when the ID is positive and found in the
        // stone table.
        pi.leftIstoneInfo.enabled = false;
        if(stoneID > 0)
        {
            THStoneListTable stoneTable = GTableMng.Instance.Key2Item<int, THStoneListTable>(stoneID);
            if (stoneTable != null)
            {
                pi.leftIstoneInfo.enabled = true;
                pi.leftIstoneInfo.texture = SundriesFunc.LoadResource<Texture>(stoneTable.backImageName);
            }
        }

        stoneID = userInfo.battleGauntletInfo.rightIstone;
        pi.rightIstoneInfo.enabled = false;
        if (stoneID > 0)
        {
            THStoneListTable stoneTable = GTableMng.Instance.Key2Item<int, THStoneListTable>(stoneID);
            if (stoneTable != null)
            {
                pi.rightIstoneInfo.enabled = true;
                pi.rightIstoneInfo.texture = SundriesFunc.LoadResource<Texture>(stoneTable.backImageName);
            }
        }

        // Rows are cleared before counting because the counts are read back from the label text
        // below.
        for (int stoneIndex = 0; stoneIndex < MAX_STONE_INFO_LIST; ++stoneIndex)
        {
            pi.equipStoneID[stoneIndex] = -1;
            pi.stoneImage[stoneIndex].enabled = false;
            pi.stoneName[stoneIndex].text = string.Empty;
            pi.stoneCount[stoneIndex].text = string.Empty;
        }

        for (int loop = 0; loop < MAX_EQUIP_NSTONE_SLOT; ++loop)
        {
            int slot = stonePriority[loop];
            // Slots holding 0 or less are empty; IDs missing from the stone table are skipped as
            // well.
            if ( userInfo.battleGauntletInfo.stoneIDs[slot] > 0 )
            {
                THStoneListTable stoneInfo = GTableMng.Instance.Key2Item<int, THStoneListTable>(userInfo.battleGauntletInfo.stoneIDs[slot]);
                if (stoneInfo == null)
                {
                    continue;
                }

                int count = 0;
                for (int stoneIndex = 0; stoneIndex < MAX_STONE_INFO_LIST; ++stoneIndex)
                {
                    // Rows fill in order, so reaching a free row means no earlier row held this
                    // ID.
                    if (pi.equipStoneID[stoneIndex] == -1)
                    {
                        pi.stoneImage[stoneIndex].enabled = true;
                        pi.stoneImage[stoneIndex].texture = SundriesFunc.LoadResource<Texture>(stoneInfo.backImageName);
                        pi.equipStoneID[stoneIndex] = userInfo.battleGauntletInfo.stoneIDs[slot];
                        pi.stoneName[stoneIndex].text = StringMng.Instance.GetString(stoneInfo.name);
                        if(pi.stoneCount[stoneIndex].text != string.Empty)
                        {
                            //최대 99개에 대해서 가정
                            count = int.Parse(pi.stoneCount[stoneIndex].text.Substring(1,2));
                        }
                        else
                        {
                            count = 0;
                        }
                        // The label is the only place the count is kept: (02) is parsed back to 2
                        // and rewritten as (03).
                        pi.stoneCount[stoneIndex].text = "(" + string.Format("{0:00}", (count + 1)) + ")";
                        break;
                    }
                    else if (pi.equipStoneID[stoneIndex] == userInfo.battleGauntletInfo.stoneIDs[slot])
                    {
                        if (pi.stoneCount[stoneIndex].text != string.Empty)
                        {
                            //최대 99개에 대해서 가정
                            count = int.Parse(pi.stoneCount[stoneIndex].text.Substring(1, 2));
                        }
                        else
                        {
                            count = 0;
                        }
                        pi.stoneCount[stoneIndex].text = "(" + string.Format("{0:00}", (count + 1)) + ")";
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Called once the searching screen's countdown reaches zero; Update then shows the five
    /// seconds ticking down.
    /// </summary>
    public void BeginCountdown()
    {
        this.beginCountdown = true;
        this.countdownDelta = 5.0f;
    }
}
