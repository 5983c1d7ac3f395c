// Achievements (issue 6): game events raise AchievementsManager.OnAchievementUnlock, which the
// boot's AchievementsManager hands to the Steam (or, when a test sets IsSTEAM_DEMO, the demo)
// backend; XboxAchievements unlocks through the GDK helper.
using System;
using Microsoft.Xbox.Gdk;
using Steamworks;
using UnityEngine;
using Xunit;

public class OnlineAchievementTests
{
    [Fact]
    public void FinishingAQuickRaceUnlocksItsAchievementOnSteam()
    {
        using var g = new TestGame();
        g.RunToStartPanel();
        Assert.Equal(AchievementsManager.MainGameSteamID, SteamClient.AppId);
        OnlineLeaderboardTests.Race(g);
        Assert.Equal(new[] { "finishedQR" }, SteamHost.UnlockedAchievements);
        Assert.Contains("finishedQR WAS UNLOCKED!", g.Log);
    }

    [Fact]
    public void TheDemoUnlocksOnlyItsListedAchievementsAndWithoutSteamUnlocksAreOnlyLogged()
    {
        try
        {
            using (var g = new TestGame())
            {
                AchievementsManager.IsSTEAM_DEMO = true;
                g.Do("wait 0.1");
                Assert.Equal(AchievementsManager.DemoGameSteamID, SteamClient.AppId);
                // "finishedQR" is on the demo's list (unlocked under its demo name), "finished5GP" is not.
                AchievementsManager.OnAchievementUnlock("finishedQR");
                AchievementsManager.OnAchievementUnlock("finished5GP");
                Assert.Equal(new[] { "finishedQR_Demo" }, SteamHost.UnlockedAchievements);
            }
        }
        finally
        {
            AchievementsManager.IsSTEAM_DEMO = false;
        }
        using (var g = new TestGame())
        {
            SteamHost.Running = false;
            g.Do("wait 0.1");
            AchievementsManager.OnAchievementUnlock("finishedQR");
            Assert.Empty(SteamHost.UnlockedAchievements);
            Assert.Contains(g.Log, l => l.Contains("Steam Achievement error"));
            // Without Steam the PlayFab session keeps the user's name.
            Assert.False(AchievementsManager.IsLoggedSteam);
            Assert.True(PlayfabUserSession.ImLoginToPlayfab);
            Assert.Equal(Environment.UserName, LevelParameters.NearestRace_CarsTuningTab[0].PlayerName);
        }
    }

    [Fact]
    public void XboxAchievementsUnlockTheirNumberedIdsThroughTheGdkHelper()
    {
        Host.Reset();
        var xbox = new XboxAchievements();
        foreach (var name in new[] { "finished5GP", "photomodeOn", "finished15QR_lm" })
        {
            xbox.SetAchievement(name);
        }
        Assert.Equal(new[] { "1", "14", "20" }, Helpers.UnlockedAchievements);
    }
}
