/*
 * Runs a tap-timing skill contest. Awake collects the spawn points from the TapPosition children.
 * While the skill has at least 0.6 remaining, Update spawns CircleTapUI targets at free points on
 * a random timer of 0.5 to 0.6. Each tap reported back through OnPointerDown raises the ally
 * gauge. A smoothed scrollbar shows the ally-versus-enemy balance.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CircleTapToTimingSkillUI : SkillUIBase
{
	/// <summary>
	/// One spawn point: the target currently on it, and the cooldown left before it can be used
	/// again.
	/// </summary>
	private class GenPosInfo
	{
		public CircleTapUI tapUI;

		public float delay;

		public Vector3 pos = Vector3.zero;
	}

	private VarianceDeltaImp scrollDelta = new VarianceDeltaImp(0.5f, 0.3f, DeltaImp.VariationType.Decrease, false);

	private Text remainTime;

	private Scrollbar scrollBar;

	private List<CircleTapUI> listTap = new List<CircleTapUI>();

	private List<CircleTapToTimingSkillUI.GenPosInfo> listGenInfo = new List<CircleTapToTimingSkillUI.GenPosInfo>();

	private DeltaImp genDelta = DeltaImp.zero;

	protected override void Awake()
	{
		base.Awake();
		base.MatchingUIComponent<Text>("remainTime", true);
		base.MatchingUIComponent<Scrollbar>("scrollBar", true);
		GameObject tapPosition = SundriesFunc.FindChildObject(base.gameObject, "TapPosition");
		for (int i = 0; i < tapPosition.transform.childCount; i++)
		{
			RectTransform rectTransform = tapPosition.transform.GetChild(i) as RectTransform;
			CircleTapToTimingSkillUI.GenPosInfo genPosInfo = new CircleTapToTimingSkillUI.GenPosInfo();
			genPosInfo.pos = rectTransform.localPosition;
			this.listGenInfo.Add(genPosInfo);
		}
		Singleton<UIMng>.Instance.CreateUI<CircleTapUI>(false, 10);
	}

	public override void OpenUI()
	{
		base.OpenUI();
		// The first target appears 0.5 to 1 after the UI opens.
		this.genDelta.Reset(UnityEngine.Random.Range(0.5f, 1f));
	}

	protected override void Update()
	{
		base.Update();
		SFActor activeAlly = GameFrame.Instance.activeAlly;
		SFActor activeEnemy = GameFrame.Instance.activeEnemy;
		float value = this.currentSkill.remainCompete.value;
		// Rounded to a whole number, for example 3.6 shows "4".
		this.remainTime.text = string.Format("{0:0}", value);
		if (value >= 0.6f && !this.genDelta.Update())
		{
			this.genDelta.Reset(UnityEngine.Random.Range(0.5f, 0.6f));
			this.CreateCircleTap();
		}
		using (List<CircleTapToTimingSkillUI.GenPosInfo>.Enumerator enumerator = this.listGenInfo.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				CircleTapToTimingSkillUI.GenPosInfo current = enumerator.Current;
				// A point's delay only counts down after its target is gone. Clamping to 0 lets
				// GetGenPos test it with an exact equality.
				if (current.tapUI == null)
				{
					if (current.delay > 0f)
					{
						current.delay -= Time.deltaTime;
						current.delay = Mathf.Max(current.delay, 0f);
					}
				}
				else if (!current.tapUI.gameObject.activeInHierarchy)
				{
					// A closed target frees its point for the next spawn.
					current.tapUI = null;
				}
			}
		}
		// Maps the difference between the two gauges onto 0..1 with 0.5 as even. For example, ally
		// 0.8 and enemy 0.2 give 0.8.
		float gaugeRatio = 0.5f + (this.currentSkill.allyGaugeRatio - this.currentSkill.enemyGaugeRatio) * 0.5f;
		gaugeRatio = this.scrollDelta.Update(gaugeRatio);
		this.scrollBar.value = gaugeRatio;
	}

	private void CreateCircleTap()
	{
		CircleTapUI tapUI = null;
		if (!this.GetGenPos(ref tapUI))
		{
			return;
		}
		tapUI.OpenUI(0.7f);
	}

	/// <summary>
	/// Chooses at random among the points with no target and no cooldown, then occupies the chosen
	/// one with a 1-unit cooldown. It returns false when every point is busy, so that spawn is
	/// skipped.
	/// </summary>
	private bool GetGenPos(ref CircleTapUI tapUI)
	{
		List<CircleTapToTimingSkillUI.GenPosInfo> freePositions = this.listGenInfo.FindAll((CircleTapToTimingSkillUI.GenPosInfo p) => p.tapUI == null && p.delay == 0f);
		if (freePositions.Count == 0)
		{
			return false;
		}
		int index = UnityEngine.Random.Range(0, freePositions.Count);
		tapUI = Singleton<UIMng>.Instance.CreateUI<CircleTapUI>(false, 0);
		tapUI.trans.localPosition = freePositions[index].pos;
		freePositions[index].tapUI = tapUI;
		freePositions[index].delay = 1f;
		return true;
	}

	/// <summary>
	/// Ignored unless this client's network id matches one of the two active fighters.
	/// </summary>
	public void OnPointerDown(float ratio)
	{
		if (NetworkFrame.Instance.nId != GameFrame.Instance.activeAlly.nId && NetworkFrame.Instance.nId != GameFrame.Instance.activeEnemy.nId)
		{
			return;
		}
		this.currentSkill.IncreaseAllyGauge(ratio);
	}
}
