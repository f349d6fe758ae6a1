/*
 * Shows a ranked player's profile and the stones they have equipped. GetPlayerInfo stores the
 * chosen RankInfo and sends a request by its nId. OnRecvRankingInfo handles the AckGetPlayerInfo
 * reply. It brings the panel to the front and calls OpenUI with the returned stones. OpenUI copies
 * name, score, rank, percent and image from the stored RankInfo, so GetPlayerInfo must come first.
 * It then clears and refills five summary rows and the two special slots. SetStoneInfo merges
 * stones whose tableID matches modulo 100 into one row, counting them and summing their values.
 */
#define CLIENT_DEBUG

using UnityEngine;
using UnityEngine.UI;
using NetworkCommon;

//======================================================================================
//
//		랭킹 유저 상세 정보 확인 UI
//
//======================================================================================
public class MainMenu_VersusPhase_DetailUI : UISingleBase, NetworkCommon.IMessageListener
{
	public MessageListener Listener { get; private set; }


    /// <summary>
    /// Holds the title text and image for one of the two special slots, 99 and 100.
    /// </summary>
    private class IStoneInfo
    {
		public Text		stone_name;
		public RawImage stone_image;
	}

    // 유저 정보
	Image		backImage;
	Text		userName;
	Text		userScore;
	Text		userRank;
	Text		userPercent;


    // 보석 리스트 // 10
	public int[] stonePriority = new int[] {0, 3, 6, 9, 1, 4, 7, 2, 5, 8};	
    /// <summary>
    /// Bounds the walk over stonePriority. Slots are 1-based, so entry p matches slot p + 1, and
    /// the walk visits slots 1, 4, 7, 10, 2, 5, 8, 3, 6, 9. This order decides which stone group
    /// takes the first summary row.
    /// </summary>
    public static readonly int MAX_EQUIP_NSTONE_SLOT = 10;

	/// <summary>
	/// These arrays are sized with MAX_STONE_INFO_LIST (5). As a static field it is set before any
	/// instance initializer runs, so declaring it further down is harmless.
	/// </summary>
	RawImage[] stoneImage = new RawImage[MAX_STONE_INFO_LIST];
	Text[] stoneCount = new Text[MAX_STONE_INFO_LIST];
	Text[] stoneName = new Text[MAX_STONE_INFO_LIST];
    Text[] stoneInfo = new Text[MAX_STONE_INFO_LIST];
	float[] stoneValue = new float[MAX_STONE_INFO_LIST];
	/// <summary>
	/// -1 marks a free row. Otherwise the entry holds the tableID of the first stone placed in that
	/// row, and later stones are compared with it modulo 100.
	/// </summary>
	int[]	equipStoneID = new int[MAX_STONE_INFO_LIST];
	public static readonly int MAX_STONE_INFO_LIST = 5;

	IStoneInfo	leftIstoneInfo;
	IStoneInfo	rightIstoneInfo;
	/// <summary>
	/// Slots 99 and 100 fall outside the 1 to 10 range walked by the priority loop. Stones in them
	/// appear only in the left and right panels, never in the summary rows.
	/// </summary>
	public static readonly int LEFT_ISTONE_SLOT = 99;
	public static readonly int RIGHT_ISTONE_SLOT = 100;

	public MainMenu_VersusPhase_ReadyUI.RankInfo		playerInfo;

	public static readonly int MAX_RANKGIN_INFO = 7;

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

        Listener = new MessageListener(this);

		backImage = GetUIComponent<Image>("backImage");
		userName = GetUIComponent<Text>("name");
		userScore = GetUIComponent<Text>("score");
		userRank = GetUIComponent<Text>("rank");
		userPercent = GetUIComponent<Text>("ResultPercent");

		leftIstoneInfo = new IStoneInfo();
		leftIstoneInfo.stone_image = GetUIComponent<RawImage>("Left_Istone/Left_Istone_slot/stone_image");
		leftIstoneInfo.stone_name = GetUIComponent<Text>("Left_Istone/Left_Istone_title");

		rightIstoneInfo = new IStoneInfo();
		rightIstoneInfo.stone_image = GetUIComponent<RawImage>("Right_Istone/Right_Istone_slot/stone_image");
		rightIstoneInfo.stone_name = GetUIComponent<Text>("Right_Istone/Right_Istone_title");
		
		for (int index = 0; index < MAX_STONE_INFO_LIST; ++index)
		{
            stoneImage[index] = GetUIComponent<RawImage>("skill_info/skill_info" + (index + 1) + "/stone_image");
			stoneCount[index] = GetUIComponent<Text>("skill_info/skill_info" + (index + 1) + "/stone_count");
			stoneName[index] = GetUIComponent<Text>("skill_info/skill_info" + (index + 1) + "/stone_name");
            stoneInfo[index] = GetUIComponent<Text>("skill_info/skill_info" + (index + 1) + "/stone_skill");
			equipStoneID[index] = -1;
			stoneValue[index] = 0.0f;
		}
	}

	public void GetPlayerInfo(MainMenu_VersusPhase_ReadyUI.RankInfo playerInfo)
	{
		this.playerInfo = playerInfo;

		// The panel does not open here; it opens when the AckGetPlayerInfo reply reaches
		// OnRecvRankingInfo.
		NetworkFrame.Instance.SendGetPlayerInfo(playerInfo.nId);
	}

	public void OpenUI( NetworkCommon.StoneInfo[] stones )
	{
		base.OpenUI();

		// Reads the RankInfo stored by GetPlayerInfo. Opening without that call has no player data
		// to copy.
		userName.text = playerInfo.userName.text;
		userScore.text = playerInfo.score.text;
		userRank.text = playerInfo.rank.text;
		userPercent.text = playerInfo.userPecent.text;
		backImage.sprite = playerInfo.charThum.sprite;

//-------------------------------------------------------------------
//		보석 세팅
		leftIstoneInfo.stone_image.enabled = false;
		leftIstoneInfo.stone_name.text = string.Empty;
		rightIstoneInfo.stone_image.enabled = false;
		rightIstoneInfo.stone_name.text = string.Empty;

		// Rows are reset because SetStoneInfo reads the existing count text and adds to
		// stoneValue. Without this reset, a previously viewed player's counts and sums would carry
		// over.
		for (int index = 0; index < MAX_STONE_INFO_LIST; ++index)
		{
			equipStoneID[index] = -1;
			stoneImage[index].enabled = false;
			stoneName[index].text = string.Empty;
			stoneCount[index].text = string.Empty;
            stoneInfo[index].text = string.Empty;
			stoneValue[index] = 0f;
		}
		
        // The break leaves only the inner loop, so each slot contributes at most its first
        // matching stone.
        for (int priorityIndex = 0; priorityIndex < MAX_EQUIP_NSTONE_SLOT; priorityIndex++)
        {
			foreach (var item in stones)
			{
                if (stonePriority[priorityIndex] + 1 == item.slot)
				{
					// Example: slots 1 and 4 holding table IDs 1203 and 2203 both land in row 0.
					// The first call fills the free row with "(01)", and the second matches
					// because 1203 % 100 == 2203 % 100, making it "(02)" with both values summed.
					SetStoneInfo(item.tableID, item.slot);
					break;
				}
			}
		}

		//istone
        foreach (var item in stones)
        {            
            if (item.slot == LEFT_ISTONE_SLOT)
            {
                THStoneListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(item.tableID);
                if (table != null)
                {
                    leftIstoneInfo.stone_name.text = Singleton<StringMng>.Instance.GetString(table.name);
                    leftIstoneInfo.stone_image.enabled = true;                    
                    leftIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(table.backImageName);
                }
            }
            else if (item.slot == RIGHT_ISTONE_SLOT)
            {
                THStoneListTable table = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(item.tableID);
                if (table != null)
                {
                    rightIstoneInfo.stone_name.text = Singleton<StringMng>.Instance.GetString(table.name);
                    rightIstoneInfo.stone_image.enabled = true;                                       
                    rightIstoneInfo.stone_image.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(table.backImageName);
                }
            }
        }
    }

	/// <summary>
	/// Finds the first row that is free or that already holds the same tableID modulo 100. Rows
	/// fill from index 0 upward, so a free row only follows the occupied ones. A sixth distinct
	/// group finds no row and is not shown. Unknown table IDs are ignored.
	/// </summary>
	private void SetStoneInfo (int tableID, int slot)
	{
		THStoneListTable stoneTable = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(tableID);

		if (stoneTable == null)
            return;
		
		int stoneCountOld = 0;
		for (int index = 0; index < MAX_STONE_INFO_LIST; ++index)
		{
			if (equipStoneID[index] == -1)
			{
				stoneImage[index].enabled = true;
				stoneImage[index].texture = SundriesFunc.LoadResource<UnityEngine.Texture>(stoneTable.backImageName);
				equipStoneID[index] = tableID;
				stoneName[index].text = Singleton<StringMng>.Instance.GetString(stoneTable.name);
				// The count is kept as text in the form "(NN)". Substring(1, 2) reads back the two
				// digits, and an empty text after the reset counts as 0.
				if (stoneCount[index].text != string.Empty)
				{
                    stoneCountOld = int.Parse(stoneCount[index].text.Substring(1, 2));
                }
				else
				{
                    stoneCountOld = 0;
				}
				
                // The description is rebuilt from the latest stone's table format string with the
                // running sum. For example, values 1.5 and 2 in one row show 3.5.
                stoneValue[index] += stoneTable.value;
				stoneCount[index].text = "(" + string.Format("{0:00}", stoneCountOld + 1) + ")";
                stoneInfo[index].text = SetStoneUIInfomation(slot, stoneValue[index], stoneTable);
                break;
			}
			else if (equipStoneID[index] % 100 == tableID % 100)
			{
				if (stoneCount[index].text != string.Empty)
				{
                    stoneCountOld = int.Parse(stoneCount[index].text.Substring(1, 2));
				}
                else
				{
					stoneCountOld = 0;
				}
				
                stoneValue[index] += stoneTable.value;
				stoneCount[index].text = "(" + string.Format("{0:00}", stoneCountOld + 1) + ")";
                stoneInfo[index].text = SetStoneUIInfomation(slot, stoneValue[index], stoneTable);
                break;
			}
		}
	}

    private string SetStoneUIInfomation(int slot, float value, THStoneListTable tableItem)
    {
        // The localized string from stoneUIInfo is used as a format string, with the summed value
        // substituted for {0}.
        return string.Format(Singleton<StringMng>.Instance.GetString(tableItem.stoneUIInfo), value);
    }

	public void OnButtonClose()
	{
        CloseUI();
	}

	[ProtocolMethod(eCommand.AckGetPlayerInfo, eMethodSequence.First)]
	public void OnRecvRankingInfo(Pack_PlayerInfo playerInfo)
	{
        // Making the panel the last sibling draws it above the other UI under the same parent
        // before it opens.
        transform.SetAsLastSibling();
		OpenUI(playerInfo.stones);
	}
}
