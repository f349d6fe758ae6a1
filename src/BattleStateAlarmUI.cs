/*
 * Shows a short phase banner: the attack or defence sprite and its localized label, or a
 * mission-clear banner in tutorial mode. It then hands the auto-close delay to CloseUI.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleStateAlarmUI : UISingleBase
{
	private Text phaseLabel;

	private Image phaseImage;

	private Image phaseImage2;

	public Sprite attackSprite;

	public Sprite defenceSprite;

	public Sprite missionClear;

	protected override void Awake()
	{
		base.Awake();
		base.MatchingUIComponent<Text>("phaseLabel", true);
		base.MatchingUIComponent<Image>("phaseImage", true);
		base.MatchingUIComponent<Image>("phaseImage2", true);
	}

	public void OpenUI(string phaseString, float autoCloseDelta = 1.5f, bool tutorial = false)
	{
		base.OpenUI();
		// Sibling index 0 makes this the first child under its parent, so later siblings draw over
		// it.
		base.transform.SetSiblingIndex(0);
		if (!tutorial)
		{
			Sprite sprite;
			// Any phase string without "Attack" is treated as defence.
			if (phaseString.Contains("Attack"))
			{
				sprite = this.attackSprite;
			}
			else
			{
				sprite = this.defenceSprite;
			}
			this.phaseImage2.sprite = sprite;
			this.phaseImage.sprite = sprite;
			if (phaseString.Contains("Attack"))
			{
				this.phaseLabel.text = Singleton<StringMng>.Instance.GetString(100064);
			}
			else
			{
				this.phaseLabel.text = Singleton<StringMng>.Instance.GetString(100065);
			}
		}
		else
		{
			this.phaseImage2.sprite = this.missionClear;
			this.phaseImage.sprite = this.missionClear;
			this.phaseLabel.text = Singleton<StringMng>.Instance.GetString(100066);
		}
		// The delay defaults to 1.5 unless the caller passes another value.
		CloseUI(autoCloseDelta);
	}
}
