using System;
using Microsoft.Xbox.Gdk;
using Steamworks;
using Steamworks.Data;
using UnityEngine;

public class XboxAchievements : Achievements
{
    /// <summary>
    /// Xbox achievements are identified by number, so this order must match their IDs. The first
    /// entry sends "1" and the twentieth sends "20".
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
        // A name that is not in the list leaves i at the array length of 20, so "21" is sent.
        for(i=0;i<AchievementsCodenames.Length;i++)
        {
            if (AchievementsCodenames[i].Equals(achievementName))
                break;
        }

        i += 1;
        // For example, "finished10GP" is at index 1 and sends "2".
        Helpers.UnlockAchievement(i.ToString());
    }
}
