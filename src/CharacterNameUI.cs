/*
 * Fades in the active ally's or enemy's name, holds it, fades it out, and then destroys this UI
 * object. The object is single-use, and each step hands over to the next coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CharacterNameUI : UIMultiBase
{
	private Text ally_text;

	private Text enamy_text;

	protected override void Awake()
	{
		base.Awake();
		base.MatchingUIComponent<Text>("ally_text", true);
		base.MatchingUIComponent<Text>("enamy_text", true);
	}

	public void OpenUI(bool showAlly)
	{
		base.OpenUI();
		this.ally_text.text = GameFrame.Instance.activeAlly.userName;
		this.enamy_text.text = GameFrame.Instance.activeEnemy.userName;
		this.ally_text.gameObject.SetActive(false);
		this.enamy_text.gameObject.SetActive(false);
		// Both labels are filled and hidden, but only the chosen one is animated.
		base.StartCoroutine("ShowName", (!showAlly) ? this.enamy_text : this.ally_text);
	}

	/// <summary>
	/// Alpha rises 0.05 per 0.05-second step, so it reaches full opacity after about 20 steps. The
	/// loop ends once time reaches 2, about 40 steps, and then HideName starts. The label needs an
	/// Outline component, because its colour fades along with the text.
	/// </summary>
	private IEnumerator ShowName(Text name)
	{
		float value = 0f;
		float time = 0f;
		float deltaTime = 0.05f;
		name.gameObject.SetActive(true);
		Outline outline = name.GetComponent<Outline>();
		while (true)
		{
			if (time >= 2f)
			{
				break;
			}
			if (value < 1f)
			{
				value += deltaTime;
			}
			time += deltaTime;
			name.color = new Color(1f, 1f, 1f, value);
			outline.effectColor = new Color(0f, 0f, 0f, value);
			yield return new WaitForSeconds(deltaTime);
		}
		base.StartCoroutine("HideName", name);
		yield break;
	}

	/// <summary>
	/// Fades from 1 toward 0 in 0.05 steps. Once it reaches zero, the whole GameObject is destroyed
	/// rather than just closed.
	/// </summary>
	private IEnumerator HideName(Text name)
	{
		float value = 1f;
		float deltaTime = 0.05f;
		Outline outline = name.GetComponent<Outline>();
		while (true)
		{
			if (value <= 0f)
			{
				SundriesFunc.DestroyImmediate(base.gameObject);
				yield break;
			}
			value -= deltaTime;
			name.color = new Color(1f, 1f, 1f, value);
			outline.effectColor = new Color(0f, 0f, 0f, value);
			yield return new WaitForSeconds(deltaTime);
		}
	}
}
