/*
 * Shows one gauntlet table row's image, name, attack, defence, HP and upgrade price in a detail
 * window, and requests an upgrade of the equipped gauntlet to the next table ID. Awake finds every
 * widget under one root path and creates the message listener, which OnDestroy finalizes and
 * clears. When the upgrade acknowledgement arrives, the equipped gauntlet and gold are updated
 * locally first. Then this window closes, and the top bar, gauntlet list and success popup are
 * refreshed, in that order.
 */
using UnityEngine;
using UnityEngine.UI;
using NetworkCommon;

public class MainMenu_GauntletPhase_UpgradeUI : UISingleBase, NetworkCommon.IMessageListener
{
    Image gauntletImage;
    Text name;
    Text attackValue;
    Text defenceValue;
    Text hpValue;
    Text upgradePrice;
    Button btnUpgrade;

    /// <summary>
    /// Prefix for every widget path in Awake, so it must match the child hierarchy of this window.
    /// </summary>
    string rootPath = "GauntletPhase_DetailUI/";
    
    public NetworkCommon.MessageListener Listener { get; private set; }

    // finalization
	void OnDestroy()
	{
		base.OnDestroy();

		if (Listener != null)
		{
			Listener.Finalization();
			Listener = null;
		}
	}

    /// <summary>
    /// initialization UI components
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // The listener is built around this object and lives until OnDestroy, which finalizes it.
        Listener = new NetworkCommon.MessageListener(this);


        gauntletImage = GetUIComponent<Image>(rootPath + "backImage", true);
        name = GetUIComponent<Text>(rootPath + "name", true);
        attackValue = GetUIComponent<Text>(rootPath + "atk_title/atk_stat_txt", true);
        defenceValue = GetUIComponent<Text>(rootPath + "def_title/def_stat_txt", true);
        hpValue = GetUIComponent<Text>(rootPath + "hp_title/hp_stat_txt", true);
        upgradePrice = GetUIComponent<Text>(rootPath + "goldinfo/text", true);
        btnUpgrade = GetUIComponent<Button>(rootPath + "upgradeButton", true);        
    }

    public void OpenUI(THGauntletListTable tableItem)
    {
        base.OpenUI();

        // All sprites of the atlas are loaded on every open and searched by name.
        Sprite[] sprites = Resources.LoadAll<Sprite>("-UITexture/guntlet_atlas");
        // Grade is zero based while sprite names start at 01: grade 0 gives "guntlet_image_01",
        // grade 9 gives "guntlet_image_10"; with no match the image keeps its previous sprite.
        string textureName = string.Format("guntlet_image_{0:D2}", tableItem.grade + 1);
        for (int i = 0; i < sprites.Length; ++i)
        {
            Sprite spr = sprites[i];
            if (spr.name == textureName)
            {
                gauntletImage.sprite = spr;
                break;
            }
        }
        
        // The table stores a string ID, resolved through the string manager.
        name.text = Singleton<StringMng>.Instance.GetString(tableItem.name);

        attackValue.text = tableItem.attackValue.ToString();
        defenceValue.text = tableItem.defenceValue.ToString();
        hpValue.text = tableItem.hpValue.ToString();

        upgradePrice.text = tableItem.upgradePrice.ToString();
    }

    // Window close
    public void OnButtonClose()
    {
        CloseUI(0f);
    }

    /// <summary>
    /// upgrade button
    /// </summary>
    public void OnButtonUpgrade()
    {
         // gauntlet upgrade data get
        THGauntletListTable upgradeData = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID + 1);
        // The target row is the equipped tableID plus one; when no such row exists the button does
        // nothing.
        if (null == upgradeData)
        {
            return;
        }

        // check gold amount against upgrade price
        if (!Singleton<TFMng>.Instance.GetTF<UserInfoTF>().CheckGold(upgradeData.upgradePrice))
        {
            // Not enough gold for the next row's price shows message 700044 and sends no request.
            Popup_CommonUI commonPopupUI = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
            commonPopupUI.OpenUI(Singleton<StringMng>.Instance.GetString(700044), false);
            return;
        }

        // Sends the equipped gauntlet's unique ID and the target table ID; nothing changes locally
        // until the acknowledgement handler below runs.
        Singleton<DivisionManager>.Instance.UpgradeGauntlet(this, Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.uniqueID, Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID + 1);

    }

    /// <summary>
    /// OnRecvUpgradeGauntlet
    /// </summary>
    /// <param name="upgradeGauntlet"></param>
    [NetworkCommon.ProtocolMethod(NetworkCommon.eCommand.AckUpgradeGauntlet, NetworkCommon.eMethodSequence.First)]
    public void OnRecvUpgradeGauntlet(NetworkCommon.Pack_UpgradeGauntlet upgradeGauntlet)
    {
        // Uses the table ID returned by the server, not the one requested.
        THGauntletListTable upData = Singleton<GTableMng>.Instance.Key2Item<int, THGauntletListTable>(upgradeGauntlet.gauntlet.tableID);
        // Without a matching row the gauntlet is left as is, but gold and the other windows are
        // still updated below.
        if (null != upData)
        {
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.UpgradeGauntlet(upData, upgradeGauntlet.gauntlet.tableID);
        }

      // update gold
        Singleton<TFMng>.Instance.GetTF<UserInfoTF>().UpdateGold(upgradeGauntlet.gold);

        // upgrade success: close upgrade UI
        CloseUI(0f);

        // TopCategoryUI gold update
        Singleton<UIMng>.Instance.FindUI<MainMenu_TopCategoryUI>().UpdateGold();

        // gauntlet list refresh
        Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_ListUI>().RefreshList();
        // Upgrade success popup open
        Singleton<UIMng>.Instance.FindUI<MainMenu_GauntletPhase_UpSuccesUI>().OpenUI(upData);
    }
}
