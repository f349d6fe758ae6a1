/*
 * Drives the battle HUD for two fighters, with index 0 for the active ally and index 1 for the
 * active enemy. Awake binds every widget by child path. Each frame, Update re-reads both active
 * actors from GameFrame and refreshes the gauges, stat bars and status labels through UpdateInfo.
 * On the first frame only, it also sets the names and portraits. The public Show/Reset methods are
 * triggered from outside to play one-off effects: defence guides, combo slot highlights, the HP
 * shake and the guard-break warning with its heartbeat sound.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class BattleMainHudUI : UISingleBase
{
	/// <summary>
	/// Widget handles and smoothing state for one side of the HUD, so both players share the same
	/// update path.
	/// </summary>
	private class PlayerInfo
	{
		public Scrollbar hpGauge;

		public Scrollbar staminaGauge;

		public Text userName;

		public Text staminaRecovery;

		public SFActor actorBase;

		public Image charThum;

		public Image hpGaugeImage;

		public Image staminaGaugeImage;

		public Image hpGaugeGrid;

		public float origStaminaTextHeight;

		public Text stoneEffect;

		public Text stoneEffectDuration;

		public Text stoneEffectDuration2;

		public Text hpText;

		public Image attackGauge;

		public Image defenceGauge;

		public Text attack;

		public Text defence;

		public Animation quakeHp;

		/// <summary>
		/// Tracks the displayed HP ratio, so the gauge follows the value returned by Update instead
		/// of jumping straight to each new ratio.
		/// </summary>
		public VarianceDeltaImp hpDelta = new VarianceDeltaImp(0f, 0.4f, DeltaImp.VariationType.Decrease, true);

		public VarianceDeltaImp staminaDelta = new VarianceDeltaImp(0f, 0.5f, DeltaImp.VariationType.Decrease, true);

		/// <summary>
		/// Timer for the floating "Stamina +x" text; it is restarted in UpdateInfo whenever a
		/// defending actor's stamina is rising.
		/// </summary>
		public DeltaImp staminaRecovertDelta = DeltaImp.zero;
	}

	/// <summary>
	/// Combo slot indices: left 0, right 1, middle 2.
	/// </summary>
	private int ATTACK_LEFT;

	private int ATTACK_RIGHT = 1;

	private int ATTACK_MIDDLE = 2;

	private bool showingAniLeft;

	private bool showingAniRight;

	public Animator guardBreakAniLeft;

	public Animator guardBreakAniRight;

	/// <summary>
	/// Fixed at two entries; Update overwrites actorBase each frame, so these never have to be
	/// rebuilt when the active fighters change.
	/// </summary>
	private BattleMainHudUI.PlayerInfo[] playerInfo = new BattleMainHudUI.PlayerInfo[2];

	private Image[] comboSlot01 = new Image[3];

	private Image[] comboSlot02 = new Image[2];

	private Image[] comboSlot03 = new Image[2];

	private Animation[] comboAni = new Animation[3];

	/// <summary>
	/// Child object names for the left, right and middle combo marks, indexed by the ATTACK_*
	/// values.
	/// </summary>
	private string[] comboName = new string[]
	{
		"combo_left",
		"combo_right",
		"combo_mid"
	};

	private AudioSource audioHeatb;

	/// <summary>
	/// Stays false until the end of the first Update, so both UpdateInfo calls in that frame run
	/// the one-time name and portrait setup.
	/// </summary>
	private bool firstSet;

	public GameObject[] defenceGuide;

	protected override void Awake()
	{
		base.Awake();
		for (int i = 0; i < 2; i++)
		{
			this.playerInfo[i] = new BattleMainHudUI.PlayerInfo();
			// Player1/ holds the ally widgets and Player2/ the enemy ones, matching the playerInfo
			// indices.
			string playerPath = string.Format("Player{0}/", i + 1);
			this.playerInfo[i].hpGauge = base.GetUIComponent<Scrollbar>(playerPath + "hpGauge", true);
			this.playerInfo[i].staminaGauge = base.GetUIComponent<Scrollbar>(playerPath + "staminaGauge", true);
			this.playerInfo[i].userName = base.GetUIComponent<Text>(playerPath + "userName", true);
			this.playerInfo[i].charThum = base.GetUIComponent<Image>(playerPath + "chr_thum/chr_icon", true);
			this.playerInfo[i].staminaRecovery = base.GetUIComponent<Text>(playerPath + "staminaRecovery", true);
			// Saves the popup's resting height so the rise animation in UpdateInfo can offset from
			// it every time.
			this.playerInfo[i].origStaminaTextHeight = this.playerInfo[i].staminaRecovery.rectTransform.localPosition.y;
			this.playerInfo[i].staminaRecovery.gameObject.SetActive(false);
			this.playerInfo[i].hpGaugeImage = base.GetUIComponent<Image>(playerPath + "hpGauge/Mask", true);
			this.playerInfo[i].staminaGaugeImage = base.GetUIComponent<Image>(playerPath + "staminaGauge/Mask", true);
			this.playerInfo[i].hpGaugeGrid = base.GetUIComponent<Image>(playerPath + "hpGauge_red/Mask", true);
			this.playerInfo[i].stoneEffect = base.GetUIComponent<Text>(playerPath + "stoneEffect", true);
			this.playerInfo[i].stoneEffectDuration = base.GetUIComponent<Text>(playerPath + "stoneEffectDuration", true);
			this.playerInfo[i].stoneEffectDuration2 = base.GetUIComponent<Text>(playerPath + "stoneEffectDuration2", true);
			this.playerInfo[i].hpText = base.GetUIComponent<Text>(playerPath + "hpText", true);
			this.playerInfo[i].attackGauge = base.GetUIComponent<Image>(playerPath + "Player_status/Player_AtkStatus/status_back/bar", true);
			this.playerInfo[i].defenceGauge = base.GetUIComponent<Image>(playerPath + "Player_status/Player_DefStatus/status_back/bar", true);
			this.playerInfo[i].attack = base.GetUIComponent<Text>(playerPath + "Player_status/Player_AtkStatus/status_back/Text", true);
			this.playerInfo[i].defence = base.GetUIComponent<Text>(playerPath + "Player_status/Player_DefStatus/status_back/Text", true);
			// The whole player panel's Animation is what ShowQuakeHp plays.
			this.playerInfo[i].quakeHp = base.GetUIComponent<Animation>(string.Format("Player{0}", i + 1), true);
			this.comboSlot01[i] = base.GetUIComponent<Image>("combo/combo_normal_1slot/" + this.comboName[i], true);
			this.comboSlot02[i] = base.GetUIComponent<Image>("combo/combo_normal_2slot/" + this.comboName[i], true);
			this.comboSlot03[i] = base.GetUIComponent<Image>("combo/combo_normal_3slot/" + this.comboName[i], true);
			// The loop fills comboAni[0] and [1] from the 1-slot and 2-slot groups; the 3-slot
			// light and the middle 1-slot mark are bound after the loop.
			string comboPath = string.Format("combo/combo_normal_{0}slot/", i + 1);
			this.comboAni[i] = base.GetUIComponent<Animation>(comboPath + "circle_light", true);
		}
		this.comboSlot01[2] = base.GetUIComponent<Image>("combo/combo_normal_1slot/" + this.comboName[2], true);
		this.comboAni[2] = base.GetUIComponent<Animation>("combo/combo_normal_3slot/circle_light", true);
		this.audioHeatb = base.GetUIComponent<AudioSource>("guard_break_noti/guardbreak_sound/UI_GdBrk_Heatb", true);
	}

	protected override void Start()
	{
		base.Start();
	}

	/// <summary>
	/// The checks run in order "M", then "L", then anything else, so an action string containing
	/// both M and L shows guide 0.
	/// </summary>
	public void ShowDefenceGuide(string action)
	{
		if (action.Contains("M"))
		{
			this.defenceGuide[0].SetActive(true);
			this.defenceGuide[0].GetComponent<Animator>().SetTrigger("showGuide");
		}
		else if (action.Contains("L"))
		{
			this.defenceGuide[1].SetActive(true);
			this.defenceGuide[1].GetComponent<Animator>().SetTrigger("showGuide");
		}
		else
		{
			this.defenceGuide[2].SetActive(true);
			this.defenceGuide[2].GetComponent<Animator>().SetTrigger("showGuide");
		}
	}

	/// <summary>
	/// data[0] must be a string and data[1] a boxed float, or the casts throw. All three guides are
	/// hidden first, then the matching one appears once the countdown drops to 1. For example, a
	/// time of 3 shows the guide after about 2 seconds, and a time of 1 or less shows it on the
	/// first pass.
	/// </summary>
	public IEnumerator ShowGuide(object[] data)
	{
		for (int i = 0; i < 3; i++)
		{
			this.defenceGuide[i].GetComponent<Animator>().ResetTrigger("showGuide");
			this.defenceGuide[i].SetActive(false);
		}
		string action = (string)data[0];
		float time = (float)data[1];
		while (true)
		{
			time -= Time.deltaTime;
			if (time <= 1f)
			{
				break;
			}
			yield return new WaitForEndOfFrame();
		}
		this.ShowDefenceGuide(action);
		yield break;
	}

	public void ShowQuakeHp(bool ally)
	{
		int index;
		if (ally)
		{
			index = 0;
		}
		else
		{
			index = 1;
		}
		this.playerInfo[index].quakeHp.Play();
	}

	/// <summary>
	/// Reads the side letter from actionName. For "Far" actions it is the character five places
	/// from the end; otherwise it is the last character. Ally actions swap left and right. A middle
	/// hit clears earlier marks first. combo 0, 1 or 2 lights a mark in the 1-, 2- or 3-slot group.
	/// Any other value lights nothing, and the third hit clears every mark one second later through
	/// ResetCombo.
	/// </summary>
	public void ShowComboUI(int combo, string actionName, bool ally = false)
	{
		int slot = this.ATTACK_LEFT;
		string side;
		if (actionName.Contains("Far"))
		{
			side = actionName.Substring(actionName.Length - 5, 1);
		}
		else
		{
			side = actionName.Substring(actionName.Length - 1);
		}
		if (side.Contains("L"))
		{
			slot = this.ATTACK_LEFT;
			if (ally)
			{
				slot = this.ATTACK_RIGHT;
			}
		}
		else if (side.Contains("R"))
		{
			slot = this.ATTACK_RIGHT;
			if (ally)
			{
				slot = this.ATTACK_LEFT;
			}
		}
		else if (side.Contains("M"))
		{
			slot = this.ATTACK_MIDDLE;
			this.ResetComboUI();
		}
		switch (combo)
		{
		case 0:
			this.comboSlot01[slot].enabled = true;
			this.comboAni[0].Play();
			break;
		case 1:
			this.comboSlot02[slot].enabled = true;
			this.comboAni[1].Play();
			break;
		case 2:
			this.comboSlot03[slot].enabled = true;
			this.comboAni[2].Play();
			// Started by name, so the coroutine is looked up by its method name ResetCombo.
			base.StartCoroutine("ResetCombo");
			break;
		}
	}

	private IEnumerator ResetCombo()
	{
		yield return new WaitForSeconds(1f);
		this.ResetComboUI();
		yield break;
	}

	public void ResetComboUI()
	{
		for (int i = 0; i < this.comboSlot01.Length; i++)
		{
			this.comboSlot01[i].enabled = false;
		}
		for (int j = 0; j < this.comboSlot02.Length; j++)
		{
			this.comboSlot02[j].enabled = false;
		}
		for (int k = 0; k < this.comboSlot03.Length; k++)
		{
			this.comboSlot03[k].enabled = false;
		}
	}

	protected override void Update()
	{
		base.Update();
		// Re-read every frame so the HUD follows whichever actors GameFrame currently marks as
		// active.
		this.playerInfo[0].actorBase = GameFrame.Instance.activeAlly;
		this.playerInfo[1].actorBase = GameFrame.Instance.activeEnemy;
		for (int i = 0; i < this.playerInfo.Length; i++)
		{
			this.UpdateInfo(this.playerInfo[i]);
		}
		if (!this.firstSet)
		{
			this.firstSet = true;
		}
	}

	public void StopGuardBreakAni()
	{
		this.guardBreakAniLeft.SetTrigger("stop");
		this.guardBreakAniRight.SetTrigger("stop");
	}

	/// <summary>
	/// Does nothing while the ally is in the Attack state. The left animator is driven by right and
	/// the right animator by left: a value of 0 or less plays that side's guard-break trigger, and
	/// otherwise it stops. The heartbeat sound runs while either value is 0 or less.
	/// </summary>
	public void ShowGuardBreakAni(int left, int right)
	{
		if (!(this.playerInfo[0].actorBase.battleState == SFActor.BattleState.Attack))
		{
			if (right <= 0)
			{
				this.guardBreakAniLeft.SetTrigger("guardBreakL");
			}
			else
			{
				this.guardBreakAniLeft.SetTrigger("stop");
			}
			if (left <= 0)
			{
				this.guardBreakAniRight.SetTrigger("guardBreakR");
			}
			else
			{
				this.guardBreakAniRight.SetTrigger("stop");
			}
			if (left <= 0 || right <= 0)
			{
				this.audioHeatb.enabled = true;
			}
			else
			{
				this.audioHeatb.enabled = false;
			}
		}
	}

	/// <summary>
	/// Some actor state IDs reuse another ID's portrait, for example 112 becomes 7, which gives
	/// "chr_thum_07". Unlisted IDs pass through unchanged.
	/// </summary>
	private int GetThumID(int id)
	{
		switch (id)
		{
		case 104:
		case 112:
			id = 7;
			break;
		case 113:
		case 117:
			id = 5;
			break;
		case 116:
			id = 2;
			break;
		case 119:
			id = 4;
			break;
		}
		return id;
	}

	private void UpdateInfo(BattleMainHudUI.PlayerInfo info)
	{
		if (!this.firstSet)
		{
			THStageTable thstageTable = Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID);
			if (info.actorBase.isAlly)
			{
				string text = Singleton<StringMng>.Instance.GetString(Singleton<GTableMng>.Instance.Key2Item<int, THActorStateTable>(info.actorBase.actorTableID).stringName);
				// PlayerPrefs.GetInt returns 0 when the key is missing, so actor 1 shows "???"
				// until that key holds a nonzero value.
				if (info.actorBase.actorTableID == 1 && PlayerPrefs.GetInt("DovermannName") == 0)
				{
					text = "???";
				}
				info.userName.text = text;
			}
			else
			{
				info.userName.text = Singleton<StringMng>.Instance.GetString(Singleton<GTableMng>.Instance.Key2Item<int, THStageTable>(Singleton<TFMng>.Instance.GetTF<MatchingTF>().stageTableID).name);
			}
			// The ally portrait is found by the formatted "chr_thum_NN" name and the enemy one by
			// the stage table's charThum. When nothing matches, the sprite is left as it was.
			Sprite[] sprites = Resources.LoadAll<Sprite>("-UITexture/starfall_ui_atlas");
			int thumID = this.GetThumID(info.actorBase.stateBase.actorStateTableID);
			string thumName = string.Format("chr_thum_{0:D2}", thumID);
			foreach (Sprite sprite in sprites)
			{
				if (info.actorBase.isAlly)
				{
					if (sprite.name == thumName)
					{
						info.charThum.sprite = sprite;
						break;
					}
				}
				else if (sprite.name == thstageTable.charThum)
				{
					info.charThum.sprite = sprite;
					break;
				}
			}
		}
		info.hpText.text = info.actorBase.stateBase.hp.ToString();
		float ratio = info.actorBase.stateBase.hp / info.actorBase.stateBase.maxHp;
		// The displayed value comes from hpDelta rather than the raw ratio, clamped to 0..1. For
		// example, hp 30 of maxHp 120 feeds 0.25.
		info.hpGauge.size = Mathf.Clamp01(info.hpDelta.Update(ratio));
		info.hpGaugeGrid.fillAmount = info.actorBase.stateBase.hpGrid / info.actorBase.stateBase.maxHp;
		ratio = info.actorBase.stateBase.stamina / info.actorBase.stateBase.maxStamina;
		info.staminaGauge.size = Mathf.Clamp01(info.staminaDelta.Update(ratio));
		info.attack.text = info.actorBase.stateBase.attack.ToString();
		info.defence.text = info.actorBase.stateBase.defence.ToString();
		info.attackGauge.fillAmount = info.actorBase.stateBase.attack / GameFrame.Instance.maxAttackValue;
		info.defenceGauge.fillAmount = info.actorBase.stateBase.defence / GameFrame.Instance.maxDefenceValue;
		// Shown only while defending with stamina rising. The amount shown is the delta's
		// diffValue scaled back to stamina units.
		if (info.actorBase.battleState == SFActor.BattleState.Defence && info.staminaDelta.isIncrease)
		{
			info.staminaRecovertDelta.Reset(2f);
			info.staminaRecovery.gameObject.SetActive(true);
			info.staminaRecovery.text = string.Format("Stamina +{0:0.0}", info.staminaDelta.diffValue * info.actorBase.stateBase.maxStamina);
		}
		if (info.staminaRecovertDelta.Update())
		{
			Vector3 localPosition = info.staminaRecovery.rectTransform.localPosition;
			// Floats the text up to 50 units below its saved height and fades it out, then hides
			// it once the timer ratio reaches 0.
			localPosition.y = info.origStaminaTextHeight + -50f * info.staminaRecovertDelta.CustomRatio(0.5f, DeltaImp.CustomRatioDir.Forward);
			info.staminaRecovery.rectTransform.localPosition = localPosition;
			info.staminaRecovery.color = SundriesFunc.ChangeAlpha(info.staminaRecovery.color, 1f - info.staminaRecovertDelta.CustomRatio(0.3f, DeltaImp.CustomRatioDir.Forward));
			if (info.staminaRecovertDelta.ratio == 0f)
			{
				info.staminaRecovery.gameObject.SetActive(false);
			}
		}
		if (info.actorBase.showStoneEffect)
		{
			// The flag and message are consumed here, so each effect message is shown once.
			info.actorBase.showStoneEffect = false;
			info.stoneEffect.gameObject.SetActive(true);
			info.stoneEffect.text = info.actorBase.effectMessage;
			info.actorBase.effectMessage = string.Empty;
		}
		// The low-HP stone labels appear at 30% of max HP or less, for example hp 60 or less when
		// maxHp is 200. The activeSelf checks keep the text from being set again every frame.
		if (info.actorBase.stateBase.hp <= info.actorBase.stateBase.maxHp * 0.3f)
		{
			if (info.actorBase.stoneWarningHpAttackPowerUp > 0f && !info.stoneEffectDuration.gameObject.activeSelf)
			{
				info.stoneEffectDuration.gameObject.SetActive(true);
				info.stoneEffectDuration.text = Singleton<StringMng>.Instance.GetString(800059);
			}
			if (info.actorBase.stoneWarningHpDefencePowerUp > 0f && !info.stoneEffectDuration2.gameObject.activeSelf)
			{
				info.stoneEffectDuration2.gameObject.SetActive(true);
				info.stoneEffectDuration2.text = Singleton<StringMng>.Instance.GetString(800060);
			}
		}
		else
		{
			if (info.stoneEffectDuration.gameObject.activeSelf)
			{
				info.stoneEffectDuration.gameObject.SetActive(false);
			}
			if (info.stoneEffectDuration2.gameObject.activeSelf)
			{
				info.stoneEffectDuration2.gameObject.SetActive(false);
			}
		}
	}
}
