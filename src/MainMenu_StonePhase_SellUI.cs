/*
 * Shows a sell confirmation panel for one of the user's stones, sends the sell request and applies
 * the server's reply. OpenUI records the stone's unique ID, then reads the stone and its table row
 * to show the background texture, the sell price and one of three rank frames. OnButtonSell passes
 * the recorded ID to DivisionManager. OnRecvSellStone handles the AckSellStone reply through the
 * Listener built in Awake: it removes the stone from local user data, updates gold, closes this
 * panel and the detail panel, and refreshes the stone list.
 */
#define CLIENT_DEBUG

//======================================================================================
//
//		돌 판매 UI
//
//======================================================================================
using NetworkCommon;
public class MainMenu_StonePhase_SellUI : UISingleBase, IMessageListener
{
    public MessageListener Listener { get; private set; }

    /// <summary>
    /// Set by OpenUI and read by OnButtonSell, so OpenUI must run before a sell is sent; until then
    /// it holds 0.
    /// </summary>
    private long stoneUniqueID;

	private UnityEngine.UI.RawImage		backImage;
    private UnityEngine.UI.Image backImageNstone;
    private UnityEngine.UI.Image backImageNstone_rare;
    private UnityEngine.UI.Image backImageNstone_epic;
    private UnityEngine.UI.Text			stonePrice;

    protected override void Awake()
    {
        base.Awake();

        // The listener is made with this object so the ProtocolMethod handler below can be
        // reached; OnDestroy finalizes it and clears the reference.
        Listener = new MessageListener(this);

        MatchingUIComponent<UnityEngine.UI.RawImage>("backImage");
        stonePrice = GetUIComponent<UnityEngine.UI.Text>("stone_price/text");

        backImageNstone = GetUIComponent<UnityEngine.UI.Image>("ImageBackNstone");
        backImageNstone_rare = GetUIComponent<UnityEngine.UI.Image>("ImageBackNstone_rare");
        backImageNstone_epic = GetUIComponent<UnityEngine.UI.Image>("ImageBackNstone_epic");
    }

    void OnDestroy()
    {
        base.OnDestroy();

        if (Listener != null)
        {
            Listener.Finalization();
            Listener = null;
        }
    }

    public void OpenUI(long stoneUniqueID)
    {
        base.OpenUI();

        this.stoneUniqueID = stoneUniqueID;
        // If the stone is not in user data, the panel still opens but keeps the texture, price and
        // frame from its last use.
        Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(stoneUniqueID);
        if (stone != null)
        {
            THStoneListTable tableItem = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(stone.tableID);

            backImage.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(tableItem.backImageName);

            stonePrice.text = tableItem.sellPrice.ToString();

            // Nstone 설정
            backImageNstone.enabled = false;
            backImageNstone_rare.enabled = false;
            backImageNstone_epic.enabled = false;

            // All three frames were just hidden, so rank 1, 2 or 3 shows exactly one frame and any
            // other rank shows none.
            if (stone.rank == 1)
            {
                backImageNstone.enabled = true;
            }
            else if (stone.rank == 2)
            {
                backImageNstone_rare.enabled = true;
            }
            else if (stone.rank == 3)
            {
                backImageNstone_epic.enabled = true;
            }
        }
    }

    public void OnButtonSell()
    {
        Singleton<DivisionManager>.Instance.SellStone(this, stoneUniqueID);
    }

    public void OnButtonClose()
    {
        CloseUI();
    }

    [ProtocolMethod(eCommand.AckSellStone, eMethodSequence.First)]
    public void OnRecvSellStone( Pack_SellStone sellStone )
    {
        // The stone is deleted only while it is still in local data, so an ack for an already
        // removed stone skips the delete.
        Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStone(sellStone.deleteUniqueID);
        if (stone != null)
        {
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().DeleteStone(sellStone.deleteUniqueID);
        }

        // Gold is updated from the packet whether or not the stone was found locally.
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().UpdateGold(sellStone.gold);
		
		CloseUI();

		// The detail panel for the sold stone closes too, and the list is rebuilt so the sold
		// stone no longer appears.
		Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_DetailUI>().CloseUI();
		Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().RefreshList();
    }
}
