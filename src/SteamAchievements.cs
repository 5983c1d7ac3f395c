using System;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class SteamAchievements : Achievements
{
    /// <summary>
    /// The order of these codenames gives each achievement its position, which the index loop below
    /// relies on.
    /// </summary>
    private string[] AchievementsCodenames = new string[] {
    "finished5GP",      //User wins 5 Grand Prix
    "finished10GP",     //User wins 10 Grand Prix
    "finished15GP",     //User wins 15 Grand Prix
    "finishedFullGP",   //User wins full game (15 Grand Prix + 28 Challanges)
    "finishedFullGPOnGold",     //User wins full game on Gold against Championship bots

    "allCars",      //User unlock 3 cars for money
    "tuning1000",       //User makes tuning on one car for 1000 points

    "finishedMP",       //User plays with another player in single race
    "finishedFirstChallange",   //User end first (any) challange
    "finishedAllChallange",     //User end all challanges

    "carPaint",     //User changes paint of his car
    "finishedQR",       //User ends Quick Race on chossen track
    "finished9Laps",        //User ends race from Quick Race on chossen track on 9 laps
    "photomodeOn",      //User uses photo mode 
    "finished5QR_ta",      //User ends 5th QR on chossen track
    "finished10QR_ta",     //User ends 10th QR on chossen track
    "finished15QR_ta",      //User ends 15th QR on chossen track
    "finished5QR_lm",       //User ends 5th QR on chossen track
    "finished10QR_lm",      //User ends 10th QR on chossen track
    "finished15QR_lm" };    //User ends 15th QR on chossen track


    /// <summary>
    /// Shiped method to Achievements Manager
    /// </summary>
    /// <param name="achievementName"></param>
    public override void SetAchievement(string achievementName)
    {
        base.SetAchievement(achievementName);

        int i;
        // After the loop, i is the matching index, or the array length when the name is not
        // listed.
        for(i=0;i<AchievementsCodenames.Length;i++)
        {
            if (AchievementsCodenames[i].Equals(achievementName))
                break;
        }

        // Turns the zero-based index into a one-based number. On Steam the name itself is what
        // gets sent.
        i += 1;

        try
        {
            // Triggering unlocks the achievement (indicating progress 1 of 1 only showed Steam's
            // pop-up and unlocked nothing). Failures are logged instead of being thrown to the caller.
            new Achievement(achievementName).Trigger();
        }
        catch(Exception e)
        {
            Debug.LogFormat("<color=red>Steam Achievement error: {0}</color>", e.Message);
        }
    }
    /// <summary>
    /// Initialises the Steam client for the given app ID. On failure the static login fields keep
    /// their defaults, so other code can tell Steam is not available.
    /// </summary>
    public SteamAchievements(uint currentSteamID)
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
            Debug.LogFormat("<color=red>Steam Api error: {0}</color>", e.Message);
            return;
        }
    }

    /// <summary>
    /// Steam raises this for progress updates too; only the unlocked state is reported.
    /// </summary>
    private void AchievementChanged(Achievement ach, int currentProgress, int progress)
    {
        if (ach.State)
            Debug.Log($"{ach.Name} WAS UNLOCKED!");
    }
}
