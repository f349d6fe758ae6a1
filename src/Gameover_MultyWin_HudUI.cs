/*
 * Shows a PvP match result. OpenUI fills in the win or lose text, the rank point change, and the
 * reward and total gold, and it sets which buttons are usable from the revengeMatch value. It then
 * starts a coroutine that counts up the S/A/B/D timing tallies, cycles the animation objects and
 * shows a letter grade from their weighted mean. Update runs the ten-second countdown that keeps
 * the home and next-match buttons disabled. The button handlers either ask for a rematch through a
 * confirmation popup or leave the game and load the lobby at a given lobby step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class Gameover_MultyWin_HudUI : UISingleBase 
{
	Text 				rewardGold;
	Text				totalGold;
	Text 				rematchGold;
	Text 				winLoseText;
	Button				reMatchButton;
	Button				homeButton;
    Button              matchButton;
    RectTransform       bonusGold = null;
	long 				revengeNid;
	Text				statusText;

	Image				arrowUp;
	Image				arrowDown;
	Text                AddPoint;
	Text                TotalPoint;

	bool				beginCountdown;
	float				countdownDelta = 0f;

	Text				countS;
	Text				countA;
	Text				countB;
	Text				countD;
	Text				average;

	public GameObject[] resultAni;
	public GameObject resultGrade;

	protected override void Awake()
	{
		base.Awake();

		rewardGold = GetUIComponent<Text> ("Result_Gold/Text");
		totalGold = GetUIComponent<Text> ("goldList/goldList/Text");
		rematchGold = GetUIComponent<Text> ("Result_BunusGold/Text");
		winLoseText = GetUIComponent<Text> ("WinNLose_text");
		reMatchButton = GetUIComponent<Button> ("Button_Continue");
		homeButton = GetUIComponent<Button> ("Button_Lobby");
        matchButton = GetUIComponent<Button>("Button_Nextstage");
        bonusGold = GetUIComponent<RectTransform>("Result_BunusGold");

		arrowUp = GetUIComponent<Image> ("RankPoint/arrow/up");
		arrowDown = GetUIComponent<Image> ("RankPoint/arrow/down");
		AddPoint = GetUIComponent<Text> ("RankPoint/AddPoint");
		TotalPoint = GetUIComponent <Text> ("RankPoint/ColletcPoint");

		MatchingUIComponent<Text> ("statusText");
		// MatchingUIComponent above fills statusText, so this line has to come after that call.
		statusText.text = string.Empty;

		countS = GetUIComponent<Text> ("window/class/S/count");
		countA = GetUIComponent<Text> ("window/class/A/count");
		countB = GetUIComponent<Text> ("window/class/B/count");
		countD = GetUIComponent<Text> ("window/class/D/count");
		average = GetUIComponent<Text> ("window/class/Sum");
	}

	public void OpenUI (bool IsWin, long enemyNid)
	{
		base.OpenUI ();

		revengeNid = enemyNid;

		int 	userGold 		= 0;

        bonusGold.gameObject.SetActive(false);

		// The rematch button stays disabled unless a first match (revengeMatch 0) was lost.
		reMatchButton.enabled = false;

		int 	rankPoint 		= Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().score;

		// A stored score of 0 is shown as 500 before the change, so a loss then shows 495 and a
		// win 510; the result is only displayed here.
		if(rankPoint == 0)
		{
			rankPoint = 500;
		}
		if (!IsWin) {
			userGold 		= (int)TableEnum.PvPRewardGold.Lose;
			AddPoint.text 	= "5";
			rankPoint       -= 5;
			TotalPoint.text = rankPoint.ToString();

			arrowUp.gameObject.SetActive (false);
			arrowDown.gameObject.SetActive (true);

		} else {
			userGold 		= (int)TableEnum.PvPRewardGold.Win;
			AddPoint.text 	= "10";
			rankPoint       += 10;
			TotalPoint.text = rankPoint.ToString();

			arrowUp.gameObject.SetActive (true);
			arrowDown.gameObject.SetActive (false);
		}		

		// revengeMatch 0 means a loss enables rematch and a win starts the countdown; 1 means a
		// win shows the bonus gold panel; 2 means a loss earns no gold.
		if( Singleton<TFMng>.Instance.GetTF<UserInfoTF>().revengeMatch == 0 ) {

			if(!IsWin) { 
				reMatchButton.enabled = true;
			}
			else {
				BeginCountdown();
			}
		}
		else if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().revengeMatch == 1 ) {

			if( IsWin ) {
				bonusGold.gameObject.SetActive (true);
                rematchGold.text = TableEnum.PvPRewardGold.Lose.ToString();
			}
		}

		else if(Singleton<TFMng>.Instance.GetTF<UserInfoTF>().revengeMatch == 2 ) {

			if( !IsWin ) {
				userGold = 0;
			}
		}

		if( IsWin ) {
			winLoseText.text = Singleton<StringMng>.Instance.GetString (100021);
		} else {
			winLoseText.text = Singleton<StringMng>.Instance.GetString (100022);
		}

		rewardGold.text = userGold.ToString ();
		// Total gold is shown as the user's current gold plus this reward.
		totalGold.text = (userGold + Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().userInfo.gold).ToString ();
		SetClassCount ();
	}

	void SetClassCount ()
	{
		countS.text = countA.text = countB.text = countD.text = "0";
		average.text = string.Empty;
		StartCoroutine ("SetAverage");
	}

	IEnumerator SetAverage ()
	{
		int aniIndex = 0;
		float time = 0f;
		bool showRank = false;

		// battleTimingClass is indexed 3 = S, 2 = A, 1 = B and 0 = D; each count ticks up one at a
		// time every 0.05 s, starting with S.
		for (int i=3; i>=0; i--) {
			for (int j=0; j < GameFrame.Instance.battleTimingClass [i]; j++) {
				if (i == 3) countS.text = (j + 1).ToString ();
				else if (i == 2) countA.text = (j + 1).ToString ();
				else if (i == 1) countB.text = (j + 1).ToString ();
				else countD.text = (j + 1).ToString ();

				yield return new WaitForSeconds (0.05f);
			}
		}

		showRank = true;
		while (showRank) {
			// time grows by 0.1 per 0.05 s wait, so it reaches 2 after 20 steps, roughly one
			// second, with the four resultAni objects lit in turn.
			if (time >= 2f) {
				int t;
				for (t=0; t<4; t++) {
					resultAni [t].SetActive (false);
				}

				// This is a weighted mean with S = 4, A = 3, B = 2 and D = 1, e.g. 3 S and 1 B
				// give (12 + 2) / 4 = 3.5, which ranks SS. With no tallies the mean is NaN, every
				// comparison fails and the rank is D.
				float total = GameFrame.Instance.battleTimingClass [3] * 4
					+ GameFrame.Instance.battleTimingClass [2] * 3
					+ GameFrame.Instance.battleTimingClass [1] * 2
					+ GameFrame.Instance.battleTimingClass [0];

				float count = (float)GameFrame.Instance.battleTimingClass [3]
					+ (float)GameFrame.Instance.battleTimingClass [2]
					+ (float)GameFrame.Instance.battleTimingClass [1]
					+ (float)GameFrame.Instance.battleTimingClass [0];
				float mean = total / count;

				string rank = string.Empty;

				if (mean > 3.6f)
					rank = "SSS";
				else if (mean > 3.3f)
					rank = "SS";
				else if (mean >= 3f)
					rank = "S";
				else if (mean >= 2f)
					rank = "A";
				else if (mean >= 1f)
					rank = "B";
				else rank = "D";
				
				resultGrade.SetActive (true);
				// resultGrade needs a child named exactly like the rank string.
				resultGrade.transform.Find (rank).gameObject.SetActive (true);

				yield break;
			} else {

				for (int l=0; l<4; l++) {

					if (aniIndex == l) {
						resultAni [l].SetActive (true);
					} else {
						resultAni [l].SetActive (false);
					}
				}

				aniIndex++;
				if (aniIndex == 4)
					aniIndex = 0;

				time += 0.1f;
				yield return new WaitForSeconds (0.05f);


			}
		}
	}

	protected override void Update ()
	{
		base.Update ();

		if (beginCountdown) {
			countdownDelta -= Time.deltaTime;
			countdownDelta = Mathf.Max (0f, countdownDelta);
			// The remaining seconds are rounded up, so 9.2 shows as 10.
			statusText.text = string.Format (Singleton<StringMng>.Instance.GetString (700068) + "{0}", Mathf.Ceil (countdownDelta));

			// Clamping to 0 above is what lets this exact comparison end the countdown.
			if (countdownDelta == 0f) {
				homeButton.enabled = true;
				matchButton.enabled = true;
				beginCountdown = false;
				statusText.text = string.Empty;
			}
		}
	}

	public void ReqReMatching ()
	{
		// The popup is moved last among its siblings so it draws on top; its OK button sends the
		// rematch request.
		Popup_CommonUI popupCommon = Singleton<UIMng>.Instance.FindUI<Popup_CommonUI>();
        popupCommon.transform.SetAsLastSibling();
		popupCommon.OpenUI( Singleton<StringMng>.Instance.GetString(700065),
															true, 
															Singleton<StringMng>.Instance.GetString (6),
															Singleton<StringMng>.Instance.GetString (2) );
		popupCommon.OnOK = this.OnSendReqReMatching;
	}

	public void OnSendReqReMatching ()
	{
		NetworkFrame.Instance.SendReqRevengeMatch (revengeNid);
		reMatchButton.enabled = false;
	}

	public void MoveNewMatching ()
	{
		// Both exits leave the game, reset matching data and revengeMatch, and load the lobby;
		// they differ only in lobbyUIStep, 2 here and 1 for home.
		NetworkFrame.Instance.SendReqLeaverGame ();
		Singleton<TFMng>.Instance.GetTF<MatchingTF> ().InitListUserInfo ();
		Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().lobbyUIStep = 2;
		Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().revengeMatch = 0;
		GameFrame.Instance.StartCoroutine ("StartLoadScene", "LobbyScene");
	}

	public void MoveLobbyHome ()
	{
		NetworkFrame.Instance.SendReqLeaverGame ();
		Singleton<TFMng>.Instance.GetTF<MatchingTF> ().InitListUserInfo ();
		Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().lobbyUIStep = 1;
		Singleton<TFMng>.Instance.GetTF<UserInfoTF> ().revengeMatch = 0;
		GameFrame.Instance.StartCoroutine ("StartLoadScene", "LobbyScene");
	}

	/// <summary>
	/// Disables home and next-match for 10 seconds; Update turns them back on when the count
	/// reaches 0.
	/// </summary>
	public void BeginCountdown ()
	{
		beginCountdown = true;
        homeButton.enabled = false;
        matchButton.enabled = false;
        countdownDelta = 10f;
	}


}
