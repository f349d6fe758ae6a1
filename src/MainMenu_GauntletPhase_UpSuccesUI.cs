/*
 * Shows an upgraded gauntlet's image, name, and attack, defence and HP values from its table row.
 * When opened, it also plays a sound effect from a child component.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenu_GauntletPhase_UpSuccesUI : UISingleBase
{
    private Image gauntletImage;
    private Text name;
    private Text attackValue;
    private Text defenceValue;
    private Text hpValue;

    private string rootPath = "GauntletPhase_DetailUI/";

    protected override void Awake()
    {
        base.Awake();
        gauntletImage = this.GetUIComponent<Image>(rootPath + "backImage");
        name = this.GetUIComponent<Text>(rootPath + "name");
        attackValue = this.GetUIComponent<Text>(rootPath + "atk_title/atk_stat_txt");
        defenceValue = this.GetUIComponent<Text>(rootPath + "def_title/def_stat_txt");
        hpValue = this.GetUIComponent<Text>(rootPath + "hp_title/hp_stat_txt");
    }

    public void OpenUI(THGauntletListTable tableItem)
    {
        base.OpenUI();
		
        // The image is picked by name from the gauntlet atlas using grade + 1 in two digits, e.g.
        // grade 0 gives "guntlet_image_01". Without a match, the previous sprite remains.
        Sprite[] sprites = Resources.LoadAll<Sprite>("-UITexture/guntlet_atlas");
        string imageName = string.Format("guntlet_image_{0:D2}", tableItem.grade + 1);

        foreach (Sprite sprite in sprites)
        {
            if (sprite.name == imageName)
            {
                this.gauntletImage.sprite = sprite;
                break;
            }
        }

        this.name.text = Singleton<StringMng>.Instance.GetString(tableItem.name);
        this.attackValue.text = tableItem.attackValue.ToString();
        this.defenceValue.text = tableItem.defenceValue.ToString();
        this.hpValue.text = tableItem.hpValue.ToString();
        
        {
            // The effect plays only if a PlayAudioSound exists on this object or under it.
            PlayAudioSound sound = GetComponentInChildren<PlayAudioSound>();
            if( sound )
            {
                sound.ShowEffect();
            }
        }
    }

    public void OnButtonClose()
    {
        this.CloseUI(0.0f);
    }
}
