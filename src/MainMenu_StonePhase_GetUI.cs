/*
 * Announces a newly obtained stone, identified by its table row rather than by an owned instance.
 * OpenUI fills name, description, script and background from that row, then picks a rank frame and
 * a category marker with its label. It unlocks an achievement for rank 3 and plays an effect when
 * a PlayAudioSound child exists. EquipStone has two paths. When a GameFrame instance exists, it
 * loads the lobby scene and stores the table ID and a lobby step in the player's data. Otherwise
 * it opens the equip screen directly for the owned stone.
 */
using UnityEngine.UI;

public class MainMenu_StonePhase_GetUI : UISingleBase
{
    private int stoneListTableID;
    private RawImage backImage;
    private Text stoneName;
    private Text stonExplain;
    private Text stonScript;
    private Image backImageNstone;
    private Image backImageNstone_rare;
    private Image backImageNstone_epic;
    private Image backImageIstone;
    private Image Cate_Atk;
    private Image Cate_Def;
    private Image Cate_Util;
    private Image Cate_Igh;
    private Text stoneCateText;
    private int getStone;

    protected override void Awake()
    {
        base.Awake();

        MatchingUIComponent<RawImage>("backImage");

        stoneName = GetUIComponent<Text>("name");
        stonExplain = GetUIComponent<Text>("explain");
        stonScript = GetUIComponent<Text>("script");

        backImageNstone = GetUIComponent<Image>("ImageBackNstone");
        backImageNstone_rare = GetUIComponent<Image>("ImageBackNstone_rare");
        backImageNstone_epic = GetUIComponent<Image>("ImageBackNstone_epic");
        backImageIstone = GetUIComponent<Image>("ImageBackIstone");
        Cate_Atk = GetUIComponent<Image>("StoneCate/Cate_Atk");
        Cate_Def = GetUIComponent<Image>("StoneCate/Cate_Def");
        Cate_Util = GetUIComponent<Image>("StoneCate/Cate_Util");
        Cate_Igh = GetUIComponent<Image>("StoneCate/Cate_Igh");
        stoneCateText = GetUIComponent<Text>("StoneCateText/text");
    }

    public void OpenUI(int stoneListTableID)
    {
        // Markers are hidden before opening so that only the one chosen below stays visible.
        Cate_Atk.gameObject.SetActive(false);
        Cate_Def.gameObject.SetActive(false);
        Cate_Util.gameObject.SetActive(false);
        Cate_Igh.gameObject.SetActive(false);

        base.OpenUI();

        this.stoneListTableID = stoneListTableID;
        // No owned-stone lookup happens here; the row for stoneListTableID is used directly, so
        // the ID must exist in the table.
        THStoneListTable stoneListTable = Singleton<GTableMng>.Instance.Key2Item<int, THStoneListTable>(stoneListTableID);

        backImage.texture = SundriesFunc.LoadResource<UnityEngine.Texture>(stoneListTable.backImageName);
        stoneName.text = Singleton<StringMng>.Instance.GetString(stoneListTable.name);
        stonExplain.text = Singleton<StringMng>.Instance.GetString(stoneListTable.skillDesc);
        stonScript.text = Singleton<StringMng>.Instance.GetString(stoneListTable.skillScript);

        if (stoneListTable.type != 4)
        {
            backImageNstone.enabled = false;
            backImageNstone_rare.enabled = false;
            backImageNstone_epic.enabled = false;
            backImageIstone.enabled = false;
            // A rank outside 1–3 leaves every frame off. Rank 3 also calls UnlockAchievement each
            // time this screen opens for such a stone.
            if (stoneListTable.rank == 1)
            {
                backImageNstone.enabled = true;
            }
            else if (stoneListTable.rank == 2)
            {
                backImageNstone_rare.enabled = true;
            }
            else if (stoneListTable.rank == 3)
            {
                backImageNstone_epic.enabled = true;
                Singleton<AchievementsMng>.Instance.UnlockAchievement(Singleton<AchievementsMng>.Instance.GetStone);
            }

            // Each of types 1–3 sets its marker and a label string: 100023, 100024 or 100025.
            if (stoneListTable.type == 1)
            {
                Cate_Atk.gameObject.SetActive(true);
                stoneCateText.text = Singleton<StringMng>.Instance.GetString(100023);
            }
            else if (stoneListTable.type == 2)
            {
                Cate_Def.gameObject.SetActive(true);
                stoneCateText.text = Singleton<StringMng>.Instance.GetString(100024);
            }

            else if (stoneListTable.type == 3)
            {
                Cate_Util.gameObject.SetActive(true);
                stoneCateText.text = Singleton<StringMng>.Instance.GetString(100025);
            }
        }
        else
        {
            backImageNstone.enabled = false;
            backImageNstone_rare.enabled = false;
            backImageNstone_epic.enabled = false;
            backImageIstone.enabled = true;
            Cate_Igh.gameObject.SetActive(true);
            stoneCateText.text = Singleton<StringMng>.Instance.GetString(100026);
        }

        // The effect is optional; without a PlayAudioSound child the screen opens silently.
        PlayAudioSound play = GetComponentInChildren<PlayAudioSound>();
        if( play )
            play.ShowEffect();
    }

    public void EquipStone()
    {
        if (GameFrame.Instance != null)
        {
            // This path resets the matching user list and the sound, then starts the
            // "StartLoadScene" coroutine for "LobbyScene". It records the stage, lobbyUIStep 5 and
            // the stone's table ID in UserInfoTF.
            Singleton<TFMng>.Instance.GetTF<MatchingTF>().InitListUserInfo();
            SoundManager.Instance.ResetSound();
            GameFrame.Instance.StartCoroutine("StartLoadScene", "LobbyScene");
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().lastOpenStage = Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID;
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().lobbyUIStep = 5;
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().getStoneTemp = stoneListTableID;

        }
        else
        {
            // The owned stone is found by table ID. Its unique ID goes to the equip screen along
            // with the equipped gauntlet's table ID, and then the stone list and this screen
            // close.
            Stone stone = Singleton<TFMng>.Instance.GetTF<UserInfoTF>().GetStoneByTableID(stoneListTableID);
            Singleton<UIMng>.Instance.FindUI<MainMenu_EquipStonePhase_ListUI>().OpenUI(
            Singleton<TFMng>.Instance.GetTF<UserInfoTF>().equipGauntlet.tableID, stone.uniqueID, 1);
            Singleton<UIMng>.Instance.FindUI<MainMenu_StonePhase_ListUI>().CloseUI();
            CloseUI();
        }
    }

    public void OnButtonClose()
    {
        CloseUI();
    }
}
