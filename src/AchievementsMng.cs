/*
 * Reports achievements through Unity's Social API and opens the platform's achievement list.
 * Initialization activates Google Play Games before that. Callers pass one of the string fields
 * below as the id to UnlockAchievement.
 */
using UnityEngine;

/// <summary>
/// 구글 플레이 업적. id 는 Google Play 콘솔의 업적 id.
/// </summary>
public class AchievementsMng : Singleton<AchievementsMng>
{
    public string WinWolf = "achievement_win_wolf";
    public string WinZantino = "achievement_win_zantino";
    public string WinGiant = "achievement_win_giant";
    public string WinFiwi = "achievement_win_fiwi";
    public string WinAxelian = "achievement_win_axelian";
    public string WinQuestian = "achievement_win_questian";
    public string WinDrachrom = "achievement_win_drachrom";
    public string WinIgrh = "achievement_win_igrh";
    public string GetStone = "achievement_get_stone";
    public string UpgradeGauntlet = "achievement_upgrade_gauntlet";
    public string EquipStone = "achievement_equip_stone";

    private AchievementsMng() { }

    public override void Initialization()
    {
        base.Initialization();

        // Makes Play Games the active Social platform, so the ReportProgress and
        // ShowAchievementsUI calls below go to it.
        GooglePlayGames.PlayGamesPlatform.Activate();
    }

    public void UnlockAchievement(string id)
    {
        // A progress of 100.0 unlocks the achievement in one report. The callback only logs
        // whether the report succeeded and does not retry.
        Social.ReportProgress(id, 100.0, (bool success) =>
        {
            Debug.Log("UnlockAchievement " + id + " : " + success);
        });
    }

    public void ShowAchievementList()
    {
        Social.ShowAchievementsUI();
    }
}
