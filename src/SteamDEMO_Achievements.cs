using System;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class SteamDEMO_Achievements : Achievements
{
    /// <summary>
    /// Only these codenames exist in the demo. Any other name is rejected before it reaches Steam.
    /// </summary>
    private string[] AchievementsCodenames = new string[] {
    "finishedQR",       //User ends Quick Race on chossen track
    "photomodeOn",      //User uses photo mode 
    "finished5QR_ta",       //User ends 5th QR on chossen track
    "finished10QR_ta",      //User ends 10th QR on chossen track
    "finished15QR_ta",      //User ends 15th QR on chossen track
    "finished5QR_lm",       //User ends 5th QR on chossen track
    "finished10QR_lm",      //User ends 10th QR on chossen track
    "finished15QR_lm"       //User ends 15th QR on chossen track
    };


    /// <summary>
    /// Shiped method to Achievements Manager
    /// </summary>
    /// <param name="achievementName"></param>
    public override void SetAchievement(string achievementName)
    {
        // Only the demo unlocks through this backend: outside the demo this returns before anything
        // else runs, including the base call.
        if (AchievementsManager.IsSTEAM_DEMO == false)
        {
            return;
        }
        base.SetAchievement(achievementName);

        int i;
        bool inArrayFlag = false;
        for (i = 0; i < AchievementsCodenames.Length; i++)
        {
            if (AchievementsCodenames[i].Equals(achievementName))
            {
                inArrayFlag = true;
                break;
            }

        }

        i += 1;
        if (!inArrayFlag)
        {
            Debug.Log("Achievement " + achievementName + " _Demo is not avaliable");
            return;
        }
        else
        {
            try
            {
                // Demo achievements are registered under the full-game codename plus "_Demo", e.g.
                // "finishedQR" becomes "finishedQR_Demo". Exceptions are swallowed silently.
                new Achievement(achievementName + "_Demo").Trigger();
            }
            catch (Exception e)
            {

            }
        }
    }
    /// <summary>
    /// Same initialisation as the full game, but errors are not logged.
    /// </summary>
    public SteamDEMO_Achievements(uint currentSteamID)
    {
        try
        {
            SteamClient.Init(currentSteamID);
            SteamUserStats.OnAchievementProgress += AchievementChanged;
            Debug.Log("<color=green>Steam API initialized!</color>");

            AchievementsManager.SteamPlayerName = SteamClient.Name;
            AchievementsManager.IsLoggedSteam = true;
        }
        catch (System.Exception e)
        {

            return;
        }
    }

    private void AchievementChanged(Achievement ach, int currentProgress, int progress)
    {
        if (ach.State)
            Debug.Log($"{ach.Name} WAS UNLOCKED!");
    }
}
