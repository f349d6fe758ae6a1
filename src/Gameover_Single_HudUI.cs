/*
 * Shows the single-player result screen and animates it in stages. OpenUI sets the win flag and
 * the gold baseline, fills the fixed texts, unlocks a stage achievement on a win, and ends with
 * SetClassCount, which starts the SetAverage coroutine. SetAverage counts up the four timing-class
 * totals from GameFrame.Instance.battleTimingClass, cycles the resultAni objects for a while,
 * reveals the grade object and, on a win, starts ShowRewardAction, which rolls the reward and
 * total gold texts upward. Continue, MoveLobby and MoveGauntlet leave the screen by loading
 * another scene through GameFrame, and each one either clears or keeps shared state in UserInfoTF
 * and MatchingTF.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using NetworkCommon;
using UnityEngine;
using UnityEngine.UI;



public class Gameover_Single_HudUI : UISingleBase
{
    private class OrbInfo
    {
        public Image icon;
        public Text text;

        public VarianceDeltaImp delta = new VarianceDeltaImp(-1.0f, 1.0f, DeltaImp.VariationType.Decrease, false);
    }

    Text rewardGold;
    Text totalGold;
    Text winLoseText;

    Text countS;
    Text countA;
    Text countB;
    Text countD;
    Text average;
    Button continueButton;

    Text Stage_Gold;
    Text multyfly;

    public GameObject[] resultAni;
    public GameObject resultGrade;

    Text hunting_Gold;
    public GameObject skillGoldUI;


    /// <summary>
    /// These are the start points of the gold roll in ShowRewardAction. OpenUI sets both on a win,
    /// but only userGold on a loss, so stageGold keeps its earlier value after a defeat.
    /// </summary>
    int stageGold;
    int userGold;

    bool isWin = false;

    OrbInfo[] orbInfo = new OrbInfo[2];



    protected override void Awake()
    {
        base.Awake();

        rewardGold = GetUIComponent<Text>("Result_Gold/Text");

        totalGold = GetUIComponent<Text>("goldList/goldList/Text");

        winLoseText = GetUIComponent<Text>("WinNLose_text");

        countS = GetUIComponent<Text>("window/class/S/count");
        countA = GetUIComponent<Text>("window/class/A/count");
        countB = GetUIComponent<Text>("window/class/B/count");
        countD = GetUIComponent<Text>("window/class/D/count");
        continueButton = GetUIComponent<Button>("Button_Continue");
        average = GetUIComponent<Text>("window/class/Sum");

        MatchingUIComponent<Text>("Stage_Gold");
        MatchingUIComponent<Text>("multyfly");

        MatchingUIComponent<Text>("hunting_Gold");
    }

    /// <summary>
    /// The rewardGold and totalGold parameters hide the Text fields of the same names, so the
    /// fields must be reached through this. The method has to run before the coroutines it starts,
    /// because they read isWin, stageGold and userGold.
    /// </summary>
    public void OpenUI(int rewardGold, bool IsWin, bool IsNextForce, int totalGold)
    {
        base.OpenUI();

        isWin = IsWin;

        if (isWin)
        {
            stageGold = rewardGold;
            // The total the caller passes already includes this stage's bonus and the hunting
            // gold, so both are taken off to get the pre-reward baseline. For example, total 1000,
            // bonus 150 and hunting 50 give userGold 800, which ShowRewardAction then rolls up to
            // 950.
            userGold = totalGold - GameFrame.Instance.GetRewardGold(stageGold) - TFMng.Instance.GetTF<UserInfoTF>().huntingGold;
        }
        else
        {
            userGold = totalGold;
        }

        if (isWin)
        {
            winLoseText.text = StringMng.Instance.GetString(100021);

        }
        else
        {
            winLoseText.text = StringMng.Instance.GetString(100022);
        }

        // Stage_Gold always shows the amount that was passed in. The reward text below shows 0 on
        // a loss.
        Stage_Gold.text = rewardGold.ToString();

        if (isWin)
        {
            this.rewardGold.text = rewardGold.ToString();
        }
        else
        {
            this.rewardGold.text = "0";
        }
        this.totalGold.text = userGold.ToString();



        // A forced next step hides the continue button, so only the other exit handlers stay
        // reachable.
        if (IsNextForce)
        {
			continueButton.gameObject.SetActive (false);
        }
        else
        {
            continueButton.gameObject.SetActive(true);
        }



        if (IsWin)
        {
            CheckAchievements();
        }


        // This call comes last because it starts the animation chain, which reads the gold fields
        // set above.
        SetClassCount();
    }

    /// <summary>
    /// Unlocks an achievement keyed by the current stage table ID. Only the listed IDs unlock
    /// anything; any other stage falls through the switch and does nothing.
    /// </summary>
    private void CheckAchievements()
    {
        switch (TFMng.Instance.GetTF<MatchingTF>().stageTableID)
        {
            case 203:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinWolf);
                break;
            case 403:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinZantino);
                break;
            case 503:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinGiant);
                break;
            case 603:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinFiwi);
                break;
            case 803:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinAxelian);
                break;
            case 903:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinQuestian);
                break;
            case 1001:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinDrachrom);
                break;
            case 1101:
                AchievementsMng.Instance.UnlockAchievement(AchievementsMng.Instance.WinIgrh);
                break;
        }
    }

    private void SetClassCount()
    {
        // Resets every class counter to 0 before SetAverage counts them up again. This keeps
        // values from an earlier opening of the screen from showing.
        countD.text = countS.text = countA.text = countB.text = "0";

        average.text = multyfly.text = string.Empty;


        // On a win, ShowRewardAction later fills multyfly with the rank. A loss never starts that
        // coroutine, so "0" is shown here instead.
        if (isWin == false)
        {
            multyfly.text = "0";
        }


        // The skill gold panel appears only when hunting gold is positive. A zero or negative
        // value hides it.
        if (TFMng.Instance.GetTF<UserInfoTF>().huntingGold > 0)
        {
            skillGoldUI.SetActive(true);
            hunting_Gold.text = TFMng.Instance.GetTF<UserInfoTF>().huntingGold.ToString();
        }
        else
        {
            skillGoldUI.SetActive(false);
        }

        // The coroutine is started by its name as a string, so renaming SetAverage breaks this
        // call without any compile error.
        StartCoroutine("SetAverage");

    }

    /// <summary>
    /// Returns the rank text with rich-text colour tags. It weights class 3 by 4, class 2 by 3,
    /// class 1 by 2 and class 0 by 1, then divides by the hit count. For example, counts of 2, 1, 1
    /// and 0 give (8+3+2)/4 = 3.25, which is not above 3.3 but is at least 3.0, so the result is
    /// the "S" string. These thresholds have to match the ones in SetAverage.
    /// </summary>
    public string GetRank()
    {
        float scoreSum = GameFrame.Instance.battleTimingClass[3] * 4 +
                    GameFrame.Instance.battleTimingClass[2] * 3 +
                    GameFrame.Instance.battleTimingClass[1] * 2 +
                    GameFrame.Instance.battleTimingClass[0] * 1;
        float timingCount =
        GameFrame.Instance.battleTimingClass[3] +
        GameFrame.Instance.battleTimingClass[2] +
        GameFrame.Instance.battleTimingClass[1] +
        GameFrame.Instance.battleTimingClass[0];
        // When every count is zero this is 0/0, which gives NaN in float. Every comparison below
        // is then false, so the result is the lowest (D) string.
        float averageScore = scoreSum / timingCount;

        if (averageScore > 3.6f)
        {

            return "<color=#FEA700ff>4</color><color=#D0D0D0ff>(SSS)</color>";
        }
        else if (averageScore > 3.3f)
        {

            return "<color=#FEA700ff>3</color><color=#D0D0D0ff>(SS)</color>";
        }
        else if (averageScore >= 3.0f)
        {
            return "<color=#FEA700ff>2.5</color><color=#D0D0D0ff>(S)</color>";
        }
        else if (averageScore >= 2.0f)
        {
            return "<color=#FEA700ff>2</color><color=#D0D0D0ff>(A)</color>";
        }
        else if (averageScore >= 1.0f)
        {
            return "<color=#FEA700ff>1.5</color><color=#D0D0D0ff>(B)</color>";
        }
        else
        {
            return "<color=#FEA700ff>1</color><color=#D0D0D0ff>(D)</color>";
        }

    }

    /// <summary>
    /// Runs as a coroutine in two phases. First it counts each class text up from 0. Then it
    /// flashes one resultAni element at a time until time reaches 2.0, and then shows the grade.
    /// </summary>
    IEnumerator SetAverage()
    {
        int aniIndex = 0;

        float time = 0.0f;
        bool countEnd = false;

        for (int i = 3; i >= 0; --i)
        {
            // The bound is inclusive, so a count of 3 shows 0, 1, 2 and 3, taking four 0.05-second
            // steps. A count of 0 shows 0 once.
            for (int j = 0; j <= GameFrame.Instance.battleTimingClass[i]; ++j)
            {
                if (i == 3)
                {
                    countS.text = j.ToString();
                }
                else if (i == 2)
                {
                    countA.text = j.ToString();
                }
                else if (i == 1)
                {
                    countB.text = j.ToString();
                }
                else
                {
                    countD.text = j.ToString();
                }
                yield return new WaitForSeconds(0.05f);
            }
        }
        countEnd = true;

        // countEnd is never reset, so this loop ends only through the yield break once time
        // reaches 2.0.
        while (countEnd)
        {
            if (time >= 2.0f)
            {
                // This loop and the one below index resultAni 0 to 3, so the array needs at least
                // four elements.
                for (int i = 0; i < 4; ++i)
                {
                    resultAni[i].SetActive(false);
                }

                // This repeats the score and thresholds of GetRank, so a change to one must be
                // made in both. With zero counts, the NaN result again gives D.
                float scoreSum = GameFrame.Instance.battleTimingClass[3] * 4 +
                            GameFrame.Instance.battleTimingClass[2] * 3 +
                            GameFrame.Instance.battleTimingClass[1] * 2 +
                            GameFrame.Instance.battleTimingClass[0] * 1;
                float timingCount =
                GameFrame.Instance.battleTimingClass[3] +
                GameFrame.Instance.battleTimingClass[2] +
                GameFrame.Instance.battleTimingClass[1] +
                GameFrame.Instance.battleTimingClass[0];
                float averageScore = scoreSum / timingCount;


                string rank;

                if (averageScore > 3.6f)
                {
                    rank = "SSS";
                }
                else if (averageScore > 3.3f)
                {
                    rank = "SS";
                }
                else if (averageScore >= 3.0f)
                {
                    rank = "S";
                }
                else if (averageScore >= 2.0f)
                {
                    rank = "A";
                }
                else if (averageScore >= 1.0f)
                {
                    rank = "B";
                }
                else
                {
                    rank = "D";
                }

                resultGrade.SetActive(true);
                // The grade object needs a child named exactly as the rank string ("SSS" down to
                // "D"). Otherwise Find returns null and this line throws.
                resultGrade.transform.Find(rank).gameObject.SetActive(true);

                if (isWin)
                {
                    StartCoroutine("ShowRewardAction");
                }
                yield break;
            }
            else
            {
                for (int i = 0; i < 4; ++i)
                {
                    if (aniIndex == i)
                    {
                        resultAni[i].SetActive(true);
                    }
                    else
                    {
                        resultAni[i].SetActive(false);
                    }
                }
            }

            ++aniIndex;
            if (aniIndex == 4)
            {
                aniIndex = 0;
            }

            // time goes up by 0.1 for each 0.05-second wait, so it reaches 2.0 after about 20
            // frames. That is roughly one second of flashing, not two.
            time += 0.1f;


            yield return new WaitForSeconds(0.05f);
        }
    }

    /// <summary>
    /// Shows the rank, then rolls the reward text from stageGold to the bonus from GameFrame. After
    /// that it rolls the total from userGold to userGold plus that bonus, in steps of 0.1 every
    /// 0.04 seconds.
    /// </summary>
    IEnumerator ShowRewardAction()
    {
        multyfly.text = GetRank();

        yield return new WaitForSeconds(0.5f);

        int reward = GameFrame.Instance.GetRewardGold(stageGold);

        float progress = 0.0f;


        while (true)
        {
            // For example, with stageGold 100 and a bonus of 150, this shows 100, 105, 110 and so
            // on up to 150. Lerp clamps progress, so any float overshoot past 1.0 still lands on
            // the end value.
            rewardGold.text = ((int)Mathf.Lerp(stageGold, reward, progress)).ToString();

            yield return new WaitForSeconds(0.04f);

            // The end value is drawn before this check. progress is reset so the second loop
            // starts again from 0.
            if (progress >= 1.0f)
            {
                progress = 0.0f;
                break;
            }
            progress += 0.1f;
        }

        while (true)
        {
            // This ends at userGold plus the bonus, which equals the passed total minus hunting
            // gold.
            totalGold.text = ((int)Mathf.Lerp(userGold, userGold + reward, progress)).ToString();

            yield return new WaitForSeconds(0.04f);

            if (progress >= 1.0f)
            {
                progress = 0.0f;
                break;
            }
            progress += 0.1f;
        }

        yield break;
    }

    /// <summary>
    /// Either charges the stage's guide fee or blocks with a popup, then reloads the game scene.
    /// The fee applies only when showDefenceGuide is set.
    /// </summary>
    public void Continue()
    {
        if (TFMng.Instance.GetTF<UserInfoTF>().showDefenceGuide)
        {
            THStageTable stage = GTableMng.Instance.Key2Item<int, THStageTable>(TFMng.Instance.GetTF<MatchingTF>().stageTableID);

            // If gold is short, it moves this UI to sibling index 1 in its parent, opens the
            // message popup and returns without loading a scene.
            if (TFMng.Instance.GetTF<UserInfoTF>().userInfo.gold < stage.guideGold)
            {
                transform.SetSiblingIndex(1);
                Popup_CommonUI popupUI = UIMng.Instance.FindUI<Popup_CommonUI>();
                popupUI.OpenUI(StringMng.Instance.GetString(700044));
                return;
            }
            else
            {
                // Gold is reduced first and then saved, so the deduction is stored before the
                // scene load starts.
                TFMng.Instance.GetTF<UserInfoTF>().UpdateGold(TFMng.Instance.GetTF<UserInfoTF>().userInfo.gold - stage.guideGold);
                ItemManager.Instance.SaveUserData();
            }
        }

        // Hunting gold is cleared so the next result screen does not subtract or display it again.
        TFMng.Instance.GetTF<UserInfoTF>().huntingGold = 0;

        SoundManager.Instance.ResetSound();
        GameFrame.Instance.StartCoroutine("StartLoadScene", "GameScene");

        System.GC.Collect();
    }
    /// <summary>
    /// Returns to the lobby at UI step 3. It clears hunting gold and the matching user list, and
    /// records the current stage as the last one opened.
    /// </summary>
    public void MoveLobby()
    {
        TFMng.Instance.GetTF<UserInfoTF>().huntingGold = 0;
        TFMng.Instance.GetTF<MatchingTF>().InitListUserInfo();

        SoundManager.Instance.ResetSound();

        GameFrame.Instance.StartCoroutine("StartLoadScene", "LobbyScene");

        TFMng.Instance.GetTF<UserInfoTF>().lastOpenStage = TFMng.Instance.GetTF<MatchingTF>().stageTableID;
        TFMng.Instance.GetTF<UserInfoTF>().lobbyUIStep = 3;
    }
    /// <summary>
    /// Same as MoveLobby, but lobby UI step 4 is stored and huntingGold is left unchanged.
    /// </summary>
    public void MoveGauntlet()
    {
        TFMng.Instance.GetTF<MatchingTF>().InitListUserInfo();

        SoundManager.Instance.ResetSound();

        GameFrame.Instance.StartCoroutine("StartLoadScene", "LobbyScene");
        TFMng.Instance.GetTF<UserInfoTF>().lastOpenStage =
            TFMng.Instance.GetTF<MatchingTF>().stageTableID;
        TFMng.Instance.GetTF<UserInfoTF>().lobbyUIStep = 4;
    }

    protected override void Update()
    {
        base.Update();
    }
}
