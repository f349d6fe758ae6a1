/*
 * One tap target. In Doing, its ring scales with the delta ratio over lifeTime. Tapping while the
 * ratio is below 0.5 gives Success, and a later tap or running out of time gives Fail. Either
 * result plays a 0.3 effect and then moves to None, which closes the target. Every tap also
 * reports 1 minus the ratio to the skill UI.
 */
using UnityEngine;
using UnityEngine.UI;

public class CircleTapUI : UIMultiBase
{
	private enum State
	{
		None,
		Doing,
		Success,
		Fail
	}

	private DeltaImp delta = DeltaImp.zero;

	private Image backImage;

	private Image circleImage;

	private CircleTapUI.State state;

	private float lifeTime;

	/// <summary>
	/// A tap succeeds only while the ratio is below 1 minus this value, so below 0.5.
	/// </summary>
	private float successAcceptableRatio = 0.5f;

	private float circleMaxScale = 2f;

	protected override void Awake()
	{
		base.Awake();
		base.MatchingUIComponent<Image>("backImage", true);
		base.MatchingUIComponent<Image>("circleImage", true);
	}

	public void OpenUI(float lifeTime)
	{
		this.OpenUI();
		this.lifeTime = lifeTime;
		this.ChangeState(CircleTapUI.State.Doing);
	}

	protected override void Update()
	{
		base.Update();
		switch (this.state)
		{
		case CircleTapUI.State.Doing:
			if (this.delta.Update())
			{
				// Ring scale is 0.9 plus 2 times the ratio, for example 1.9 at a ratio of 0.5.
				Vector3 localScale = Vector3.one * 0.9f + Vector3.one * this.circleMaxScale * this.delta.ratio;
				this.circleImage.transform.localScale = localScale;
			}
			else
			{
				this.ChangeState(CircleTapUI.State.Fail);
			}
			break;
		case CircleTapUI.State.Success:
			if (this.delta.Update())
			{
				Color color = this.backImage.color;
				color.a = this.delta.ratio;
				this.backImage.color = color;
				// The back image fades out with the ratio and grows toward scale 3.
				Vector3 localScale = Vector3.one + Vector3.one * this.circleMaxScale * (1f - this.delta.ratio);
				this.backImage.transform.localScale = localScale;
			}
			else
			{
				this.ChangeState(CircleTapUI.State.None);
			}
			break;
		case CircleTapUI.State.Fail:
			if (this.delta.Update())
			{
				Color color = Color.red;
				color.a = this.delta.ratio;
				this.backImage.color = color;
			}
			else
			{
				this.ChangeState(CircleTapUI.State.None);
			}
			break;
		}
	}

	public void OnPointerDown()
	{
		if (this.state != CircleTapUI.State.Doing)
		{
			return;
		}
		// The gauge gain is reported before success is judged, so failed taps still add to the
		// gauge. For example, a ratio of 0.3 adds 0.7 and succeeds.
		Singleton<UIMng>.Instance.FindUI<CircleTapToTimingSkillUI>().OnPointerDown(1f - this.delta.ratio);
		if (this.delta.ratio < 1f - this.successAcceptableRatio)
		{
			this.ChangeState(CircleTapUI.State.Success);
		}
		else
		{
			this.ChangeState(CircleTapUI.State.Fail);
		}
	}

	private void ChangeState(CircleTapUI.State state)
	{
		this.state = state;
		switch (state)
		{
		// Restores the scales and colours that Success and Fail change, so a target shown again
		// starts from the same look.
		case CircleTapUI.State.Doing:
			this.delta.Reset(this.lifeTime);
			this.circleImage.enabled = true;
			this.circleImage.transform.localScale = Vector3.one * (1f + this.circleMaxScale);
			this.backImage.transform.localScale = Vector3.one;
			this.circleImage.color = (this.backImage.color = Color.white);
			break;
		case CircleTapUI.State.Success:
			this.circleImage.enabled = false;
			this.delta.Reset(0.3f);
			break;
		case CircleTapUI.State.Fail:
			this.circleImage.enabled = false;
			this.delta.Reset(0.3f);
			break;
		case CircleTapUI.State.None:
			// A delay of 0 closes the target right away; the spawner sees it as inactive and frees
			// its point.
			this.CloseUI(0f);
			break;
		}
	}
}
