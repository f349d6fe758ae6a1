/*
 * Shows the versus-mode ready screen: the local player's name, character art, the two Istones on
 * the equipped gauntlet, a five-row summary of equipped stones, and a seven-row ranking board.
 * Awake binds every widget once and creates a MessageListener so the server's AckRankInfo reply
 * reaches OnRecvRankingInfo. GetRanking sends the request. The reply fills the board and the
 * player's score, rank and win rate, then calls OpenUI, which refreshes the player data and
 * rebuilds the stone summary. OnButtonReady starts matchmaking and hands over to
 * MainMenu_searchUI.
 */
using System.Text;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using NetworkCommon;

public class MainMenu_VersusPhase_ReadyUI : UISingleBase, NetworkCommon.IMessageListener
{
    /// <summary>
    /// Number of regular gauntlet slots SetStoneInfo walks; it must not exceed the length of
    /// stonePriority.
    /// </summary>
    public static readonly int MAX_EQUIP_NSTONE_SLOT = 10;
    /// <summary>
    /// Rows in the stone summary; a stone kind that finds neither a matching row nor a free one
    /// among these is not shown.
    /// </summary>
    public static readonly int MAX_STONE_INFO_LIST = 5;
    /// <summary>
    /// Rows on the ranking board; server entries whose rn is outside 1 to this value are ignored.
    /// </summary>
    public static readonly int MAX_RANKGIN_INFO = 7;

    private Button readyButton;
    private RawImage backImage;
    private Text userName;
    private Text userScore;
    private Text userRank;
    private Text userPercent;

    private RawImage[] stoneImage = new RawImage[MAX_STONE_INFO_LIST];
    private Text[] stoneCount = new Text[MAX_STONE_INFO_LIST];
    private Text[] stoneName = new Text[MAX_STONE_INFO_LIST];
    private Text[] stoneInfo = new Text[MAX_STONE_INFO_LIST];

    private IStoneInfo leftIstoneInfo;
    private IStoneInfo rightIstoneInfo;

    /// <summary>
    /// Per summary row, the sum of the values of every stone grouped into it; it fills the row's
    /// description format.
    /// </summary>
    private float[] stoneValue = new float[MAX_STONE_INFO_LIST];
    /// <summary>
    /// Per summary row, the table ID of the first stone placed there, or -1 when the row is free;
    /// rows fill from index 0 upward, so the first -1 marks the end of the used rows.
    /// </summary>
    private int[] equipStoneID = new int[MAX_STONE_INFO_LIST];
    /// <summary>
    /// Zero-based gauntlet slots in the order SetStoneInfo visits them (0, 3, 6, 9 before 1, 4, 7
    /// and so on), which decides the row each stone kind lands in.
    /// </summary>
    public int[] stonePriority = new int[] { 0, 3, 6, 9, 1, 4, 7, 2, 5, 8 };

    private class IStoneInfo
    {
        public Text stone_name;
        public RawImage stone_image;
    }

    /// <summary>
    /// Widgets for one ranking board row plus the nId of the player shown there, which
    /// OnClickPlayerInfo passes on to the detail UI.
    /// </summary>
    public class RankInfo
    {
        public long nId;
        public Image main;
        public Text rank;
        public Text score;
        public Text userName;
        public Text userPecent;
        public Image charThum;
    }

    private RankInfo[] rankingInfo = new RankInfo[MAX_RANKGIN_INFO];

    /// <summary>
    /// Routes incoming protocol messages to this object's ProtocolMethod handlers; created in Awake
    /// and finalised and released in OnDestroy.
    /// </summary>
    public NetworkCommon.MessageListener Listener { get; private set; }

    void OnDestroy()
    {
        base.OnDestroy();

        if (Listener != null)
        {
            Listener.Finalization();
            Listener = null;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Registers this object as the target of its ProtocolMethod handlers, such as
        // OnRecvRankingInfo.
        Listener = new NetworkCommon.MessageListener(this);
        MatchingUIComponent("readyButton",	out readyButton, true);

        backImage = GetUIComponent<RawImage>("player_chr/chr_sprite", true);
        userName = GetUIComponent<Text>("player_score/player_id", true);
        userScore = GetUIComponent<Text>("player_score/score", true);
        userRank = GetUIComponent<Text>("player_score/rank", true);
        userPercent = GetUIComponent<Text>("player_score/winPercent", true);
        leftIstoneInfo = new IStoneInfo();
        leftIstoneInfo.stone_image = GetUIComponent<RawImage>("Left_Istone/Left_Istone_slot/stone_image", true);
        leftIstoneInfo.stone_name = GetUIComponent<Text>("Left_Istone/Left_Istone_title", true);
        rightIstoneInfo = new IStoneInfo();
        rightIstoneInfo.stone_image = GetUIComponent<RawImage>("Right_Istone/Right_Istone_slot/stone_image", true);
        rightIstoneInfo.stone_name = GetUIComponent<Text>("Right_Istone/Right_Istone_title", true);

        // Widget paths are one-based, so row 0 binds skill_info/skill_info1; every row starts
        // free, with ID -1 and value 0.
        for ( int loop = 0; loop < MAX_STONE_INFO_LIST; ++loop )
        {
            stoneImage[loop] = GetUIComponent<RawImage>("skill_info/skill_info" + (loop + 1).ToString() + "/stone_image", true);
            stoneCount[loop] = GetUIComponent<Text>("skill_info/skill_info" + (loop + 1).ToString() + "/stone_count", true);
            stoneName[loop] = GetUIComponent<Text>("skill_info/skill_info" + (loop + 1).ToString() + "/stone_name", true);
            stoneInfo[loop] = GetUIComponent<Text>("skill_info/skill_info" + (loop + 1).ToString() + "/stone_skill", true);
            equipStoneID[loop] = -1;
            stoneValue[loop] = 0.0f;
        }

        // Board rows are hidden here and shown only when SetRankingInfo receives an entry for that
        // rank.
        for (int loop = 0; loop < MAX_RANKGIN_INFO; ++loop)
		{
            rankingInfo[loop] = new RankInfo();
            string path = string.Format("rankboard/rankboard_{0}", loop + 1);
			rankingInfo[loop].main = GetUIComponent<Image>(path, true);
			rankingInfo[loop].rank = GetUIComponent<Text>(path + "/rank", true);
			rankingInfo[loop].score = GetUIComponent<Text>(path + "/score", true);
			rankingInfo[loop].userName = GetUIComponent<Text>(path + "/user_id", true);
            rankingInfo[loop].charThum = GetUIComponent<Image>(path + "/chr_icon/chr_thum_01", true);
            rankingInfo[loop].userPecent = GetUIComponent<Text>(path + "/winPercent", true);
            rankingInfo[loop].main.gameObject.SetActive(false);
        }
    }

    public void GetRanking()
    {
        // Only sends the request; the reply arrives later in OnRecvRankingInfo, which then opens
        // this UI.
        NetworkFrame.Instance.SendGetRankingInfo();
    }

    public override void OpenUI ()
    {
        base.OpenUI();

        userName.text = TFMng.Instance.GetTF<UserInfoTF>().userInfo.name;

        // Linear search of the character table for the player's actorTableID; if none matches, the
        // background keeps its previous texture.
        GTable table = GTableMng.Instance.GetTable<THCharacterListTable>();
        for (int loop = 0; loop < table.itemCount; ++loop)
        {
            THCharacterListTable item = GTableMng.Instance.Index2Item<THCharacterListTable>(loop);
            if (item.actorTableID == TFMng.Instance.GetTF<UserInfoTF>().userInfo.actorTableID)
            {
                backImage.texture = SundriesFunc.LoadResource<Texture>(item.backImageName);
                break;
            }
        }

        // A stone ID of 0 or less means the Istone slot is empty, so the image is hidden and the
        // name cleared.
        long currentStoneID = TFMng.Instance.GetTF<UserInfoTF>().equipGauntlet.leftIstone;
        if (currentStoneID > 0)
        {
            Stone currentStone = TFMng.Instance.GetTF<UserInfoTF>().GetStone(currentStoneID);
            leftIstoneInfo.stone_name.text = StringMng.Instance.GetString(currentStone.name);
            leftIstoneInfo.stone_image.enabled = true;
            leftIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<Texture>(currentStone.backImageName);
        }
        else
        {
            leftIstoneInfo.stone_image.enabled = false;
            leftIstoneInfo.stone_name.text = string.Empty;
        }

        currentStoneID = TFMng.Instance.GetTF<UserInfoTF>().equipGauntlet.rightIstone;
        if (currentStoneID > 0)
        {
            Stone currentStone = TFMng.Instance.GetTF<UserInfoTF>().GetStone(currentStoneID);
            rightIstoneInfo.stone_name.text = StringMng.Instance.GetString(currentStone.name);
            rightIstoneInfo.stone_image.enabled = true;
            rightIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<Texture>(currentStone.backImageName);
        }
        else
        {
            rightIstoneInfo.stone_image.enabled = false;
            rightIstoneInfo.stone_name.text = string.Empty;
        }
        // Every summary row is cleared before SetStoneInfo, because SetStoneInfo adds to the
        // existing counts and values; without this reset, reopening the UI would stack them on the
        // old ones.
        for (int loop = 0; loop < MAX_STONE_INFO_LIST; ++loop)
        {
            equipStoneID[loop] = -1;
            stoneImage[loop].enabled = false;
            stoneName[loop].text = string.Empty;
            stoneCount[loop].text = string.Empty;
            stoneInfo[loop].text = string.Empty;
            stoneValue[loop] = 0.0f;
        }
        SetStoneInfo();
        // lobbyUIStep 2 makes the screen start matchmaking right after it opens; the step is then
        // reset to 0 so later opens do not repeat it.
        if (TFMng.Instance.GetTF<UserInfoTF>().lobbyUIStep == 2)
        {
            OnButtonReady();
            TFMng.Instance.GetTF<UserInfoTF>().lobbyUIStep = 0;
        }
    }
    /// <summary>
    /// Walks the slots in stonePriority order and puts each equipped stone either into the first
    /// free row or into the first row whose stored ID has the same value modulo 100, raising that
    /// row's count and adding the stone's value. For example, stones 101 (value 5) and 201 (value
    /// 3) both give 1 modulo 100, so they share one row showing (02) with value 8.
    /// </summary>
    private void SetStoneInfo()
    {
        for (int loop = 0; loop < MAX_EQUIP_NSTONE_SLOT; ++loop)
        {
            int slot = stonePriority[loop];
            // GetEquipStoneInfo takes a one-based slot number, hence slot+1; an empty slot returns
            // null and is skipped.
            if( TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot+1) != null )
            {
                int count = 0;
                for (int index = 0; index < MAX_STONE_INFO_LIST; ++index)
                {
                    // Rows fill in order, so reaching a free row means no earlier row matched and
                    // the new kind takes it.
                    if( equipStoneID[index] == -1 )
                    {
                        stoneImage[index].enabled = true;
                        stoneImage[index].texture = SundriesFunc.LoadResource<Texture>(TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot+1).backImageName);
                        equipStoneID[index] = TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot+1).tableID;
                        stoneName[index].text = StringMng.Instance.GetString(TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot+1).name);
                        if(stoneCount[index].text != string.Empty)
                        {
                            //최대 99개에 대해서 가정
                            count = int.Parse(stoneCount[index].text.Substring(1,2));
                        }
                        else
                        {
                            count = 0;
                        }
                        stoneValue[index] += TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot + 1).value;
                        // The label is the only place the count is kept: a row showing (07) is
                        // parsed back to 7 above and rewritten as (08).
                        stoneCount[index].text = "(" + string.Format("{0:00}", (count + 1)) + ")";
                        // The description uses the format string of the slot just added with the
                        // row's running total, so when grouped stones come from different slots,
                        // the last one's format is shown.
                        stoneInfo[index].text = SetStoneUIInfomation(slot,stoneValue[index]);
                        break;
                    }
                    else if( equipStoneID[index]%100 == TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot+1).tableID%100 )
                    {
                        if(stoneCount[index].text != string.Empty)
                        {
                            //최대 99개에 대해서 가정
                            count = int.Parse(stoneCount[index].text.Substring(1,2));
                        }
                        else
                        {
                            count = 0;
                        }
                        stoneValue[index] += TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneInfo(slot + 1).value;
                        stoneCount[index].text = "(" + string.Format("{0:00}", (count + 1)) + ")";
                        stoneInfo[index].text = SetStoneUIInfomation(slot ,stoneValue[index]);
                        break;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Fills the slot's format string, looked up by one-based slot number, with the value as
    /// argument {0}.
    /// </summary>
    private string SetStoneUIInfomation(int slot, float value)
    {
        return string.Format(TFMng.Instance.GetTF<UserInfoTF>().GetEquipStoneUIInfomation(slot + 1), value);
    }
	
	protected override void Update ()
	{
        base.Update();

        // The ready button is usable only while the session is connected; the property is written
        // only when its state differs.
        if (readyButton.interactable != Singleton<SessionManager>.Instance.IsConnected())
        {
            readyButton.interactable = Singleton<SessionManager>.Instance.IsConnected();
        }
    }

    public void OnButtonReady()
    {
        // Starts matchmaking and shows the searching screen; this UI is not closed here.
        TFMng.Instance.GetTF<MatchingTF>().RequestMatching();
        UIMng.Instance.FindUI<MainMenu_searchUI>().OpenUI();
    }

	public void OnButtonClose()
	{
		// Refreshes the top category buttons before this screen closes.
		UIMng.Instance.FindUI<MainMenu_TopCategoryUI>().RefreshButtonState ();
		CloseUI();
    }

    /// <summary>
    /// Reached through Listener when the server answers SendGetRankingInfo.
    /// </summary>
    [ProtocolMethod(eCommand.AckRankInfo, eMethodSequence.First)]
    public void OnRecvRankingInfo(Pack_RankingInfo rankingInfo)
    {
        SetRankingInfo(rankingInfo.ranklist);
        
        userScore.text = rankingInfo.myPoint.ToString();
        userRank.text = rankingInfo.myRank.ToString();
        // Win rate in percent, with a guard for no games played: 3 wins and 1 loss give 3 / 4 *
        // 100 = 75, and 0 and 0 give 0. The cast below truncates, so 2 wins out of 3 shows 66.
        float myPercent = (rankingInfo.myWin + rankingInfo.myLose != 0) ? (((float)rankingInfo.myWin / ((float)rankingInfo.myWin + (float)rankingInfo.myLose)) * 100.0f) : (0);
        userPercent.text = ((int)myPercent).ToString();
        // Opening afterwards also refreshes the name, Istones and stone summary along with the
        // ranking just written.
        this.OpenUI();
    }
    public void SetRankingInfo(NetworkCommon.RankingInfo[] rankingInfo)
    {
        // A null list leaves the board as it was.
        if (rankingInfo == null)
        {
            return;
        }

        // 이미지 리소스 불러오기
        Sprite[] icons = Resources.LoadAll<Sprite>("-UITexture/starfall_ui_atlas");

        for (int loop = 0; loop < rankingInfo.Length; ++loop)
        {
            // rn is the one-based board position; entries outside 1 to MAX_RANKGIN_INFO are
            // dropped, and rows with no entry keep whatever they showed before.
            if (rankingInfo[loop].rn > 0 && rankingInfo[loop].rn <= MAX_RANKGIN_INFO)
            {
                this.rankingInfo[rankingInfo[loop].rn - 1].nId = rankingInfo[loop].nId;
                this.rankingInfo[rankingInfo[loop].rn - 1].main.gameObject.SetActive(true);
                this.rankingInfo[rankingInfo[loop].rn - 1].score.text = rankingInfo[loop].point.ToString();
                this.rankingInfo[rankingInfo[loop].rn - 1].userName.text = rankingInfo[loop].name;
                this.rankingInfo[rankingInfo[loop].rn - 1].rank.text = rankingInfo[loop].rank.ToString();
                float percent = (rankingInfo[loop].win + rankingInfo[loop].lose != 0) ? ((rankingInfo[loop].win) / (float)(rankingInfo[loop].win + rankingInfo[loop].lose) * 100.0f) : (0);
                this.rankingInfo[rankingInfo[loop].rn - 1].userPecent.text = ((int)percent).ToString();
				// Thumbnails are found by name with a two-digit actor ID, so actorTableID 3 looks
				// for chr_thum_03; if no sprite in the atlas matches, the row keeps its previous
				// thumbnail.
				string iconName = string.Format("chr_thum_{0:D2}", rankingInfo[loop].actorTableID);
				foreach ( Sprite sp in icons )
				{
					if ( sp.name == iconName )
					{
						this.rankingInfo[rankingInfo[loop].rn - 1].charThum.sprite = sp;
						break;
					}
				}
            }
        }
    }

    public void OnClickPlayerInfo(int rank)
    {
        // rank is one-based and must be 1 to 7. The row's RankInfo carries the nId set by
        // SetRankingInfo.
        UIMng.Instance.FindUI<MainMenu_VersusPhase_DetailUI>().GetPlayerInfo(rankingInfo[rank-1]);
    }


}
