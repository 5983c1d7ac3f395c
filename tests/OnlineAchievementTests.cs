// Achievements and the Xbox wrappers (issue 6): game events raise AchievementsManager.OnAchievementUnlock,
// which the boot's AchievementsManager hands to the Steam (or, when a test sets IsSTEAM_DEMO, the
// demo) backend; XboxAchievements unlocks through the GDK helper.
using System;
using System.Reflection;
using Microsoft.Xbox.Gdk;
using Steamworks;
using Unity.GameCore;
using Unity.GameCore.Interop;
using UnityEngine;
using Xunit;
using Interop = Unity.GameCore.Interop;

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

    static T Wrap<T>(params object[] interop) => (T)Activator.CreateInstance(typeof(T), BindingFlags.Instance | BindingFlags.NonPublic, null, interop, null);

    static UTF8StringPtr S(string value) => new UTF8StringPtr { Value = value };

    // The achievements manager's event and progression, and the store's query page.
    [Fact]
    public void GameCoreWrappersBuildTheirManagedObjectsFromInteropValues()
    {
        var unlocked = Wrap<Unity.GameCore.XblAchievementsManagerEvent>(new Interop.XblAchievementsManagerEvent
        {
            xboxUserId = 42,
            eventType = XblAchievementsManagerEventType.AchievementUnlocked,
            progressInfo = new Interop.XblAchievementProgressChangeEntry { achievementId = S("14"), progressState = XblAchievementProgressState.Achieved },
        });
        Assert.Equal(("14", XblAchievementProgressState.Achieved, 42UL, XblAchievementsManagerEventType.AchievementUnlocked),
            (unlocked.progressInfo.AchievementId, unlocked.progressInfo.ProgressState, unlocked.xboxUserId, unlocked.eventType));

        var when = new DateTime(2024, 5, 1, 12, 0, 0, DateTimeKind.Utc);
        var progression = Wrap<Unity.GameCore.XblAchievementProgression>(new Interop.XblAchievementProgression
        {
            requirements = new[] { new Interop.XblAchievementRequirement { id = S("laps"), currentProgressValue = S("3"), targetProgressValue = S("9") } },
            timeUnlocked = new TimeT { DateTime = when },
        });
        var requirement = Assert.Single(progression.Requirements);
        Assert.Equal(("laps", "3", "9", when), (requirement.Id, requirement.CurrentProgressValue, requirement.TargetProgressValue, progression.TimeUnlocked));

        var product = new XStoreProduct { StoreId = "9NDLC0000001", Title = "Soundtrack" };
        var page = Wrap<XStoreQueryResult>(new XStoreProductQueryHandle(), new[] { product }, false);
        Assert.Same(product, Assert.Single(page.PageItems));
        Assert.False(page.HasMorePages);
    }
}
