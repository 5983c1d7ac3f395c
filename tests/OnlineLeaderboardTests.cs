// Leaderboards (issue 6): the boot's PlayfabUserSession logs in, a race's best lap is uploaded as
// a Highscore, and LeaderboardMain draws PlayFab's answers; other players' scores are seeded only
// through the PlayFab stand-in's host entry.
using System.IO;
using Assets.SimpleLocalization;
using System.Linq;
using GameHost;
using PlayFab;
using Steamworks;
using UnityEngine;
using Xunit;
using static TestGame;

public class OnlineLeaderboardTests
{
    const string Board = "track_0_0";

    static GameState State => GameObject.Find("TrackLogic").GetComponent<GameState>();

    // A one-lap time attack on Beach A in car 2, driven to the finish; returns the best lap.
    internal static float Race(TestGame g)
    {
        Assert.True(RaceStart.Execute("race TimeAttackMode 1 0".Split(' '), TextWriter.Null));
        g.Do("press Submit", "wait 9.5", "drive 45");
        var player = State.CarsList.First(c => c.CarOwner == 0);
        Assert.True(player.isFinished);
        return player.BestLapTime;
    }

    // A board row as LeaderboardMain writes it: place, name, car (the race's or the menu's names),
    // time (as PlayFab keeps it).
    static string[] Row(int place, string name, int car, float time)
    {
        var lb = Object.FindObjectOfType<LeaderboardMain>();
        var cars = lb.IsMainMenu ? lb.MenuController.CarNames : lb.GameState.CarNames;
        return new[] { place.ToString(), name, LocalizationManager.Localize(cars[car]), lb.FloatToTime(new Highscore(new Highscore(time, car).ToInt()).Time) };
    }

    [Fact]
    public void BestLapIsUploadedAndTheRaceBoardShowsTheRowsAroundThePlayerGloballyAndByCarWithTheWorldBestAndTheNextStartShowsThemToo()
    {
        using var g = new TestGame();
        SteamHost.PlayerName = "Kasia";
        g.RunToStartPanel();
        PlayFabHost.SetStatistic("Zoe", Board, new Highscore(30f, 5).ToInt());
        PlayFabHost.SetStatistic("Boris", Board, new Highscore(59.25f, 7).ToInt());
        PlayFabHost.SetStatistic("Piotr", Board, new Highscore(45.5f, 2).ToInt());
        PlayFabHost.SetStatistic("Anna", "track_1_0", new Highscore(50f, 2).ToInt());

        float best = Race(g);
        // Sent: the lap and the car packed into one int, under the variant's statistic.
        Assert.Equal(new Highscore(best, 2).ToInt(), PlayFabHost.GetStatistic(PlayFabHost.LoggedInPlayFabId, Board));
        Assert.Equal(-1, LevelParameters.VariantsData(0).BestTime_NeedsSend);

        g.Do("wait 2", "press Submit", "wait 1", "click RaceBoardNext");
        Assert.Equal(new[] { "Loading...", "Continue" }, Show("LeaderboardPanel"));
        g.Do("wait 0.5");
        string[] Rows() => new[] { Row(1, "Zoe", 5, 30f), Row(2, "Kasia", 2, best), Row(3, "Piotr", 2, 45.5f), Row(4, "Boris", 7, 59.25f) }.SelectMany(r => r).ToArray();
        Assert.Equal(Rows().Append("Continue"), Show("LeaderboardPanel"));
        var table = Object.FindObjectOfType<LeaderboardMain>();
        Assert.Equal(Color.yellow, table.DriverName[1].color);
        Assert.Equal(Color.white, table.DriverName[0].color);
        // The world best follows the board's top row, better than the player's own lap.
        Assert.Equal(30f, LevelParameters.VariantsData(0).WorldBestTime, 2);

        g.Do("click LeaderboardByCar", "wait 0.5");
        Assert.Equal(new[] { Row(1, "Kasia", 2, best), Row(2, "Piotr", 2, 45.5f) }.SelectMany(r => r).Append("Continue"), Show("LeaderboardPanel"));

        // The next start (same folder) finds the rows on the server: the menu's board shows them.
        g.Quit();
        using var next = new TestGame(g.SaveFolder);
        SteamHost.PlayerName = "Kasia";
        next.RunToStartPanel();
        next.Do("press Submit", "wait 1", "click ButtonLeaderboards", "wait 0.5");
        Assert.Equal(Rows(), Show("LeaderboardsPanel"));
    }

    [Fact]
    public void OfflineTheBoardSaysOfflineAndTheBestLapSavedThenIsSentAfterTheNextLogin()
    {
        string folder;
        float best;
        using (var g = new TestGame())
        {
            PlayFabHost.Offline = true;
            g.RunToStartPanel();
            Assert.False(PlayfabUserSession.ImLoginToPlayfab);
            best = Race(g);
            Assert.Null(PlayFabHost.GetStatistic(PlayFabHost.LoggedInPlayFabId ?? "", Board));
            Assert.Equal(2, LevelParameters.VariantsData(0).BestTime_NeedsSend);

            // The board asks, finds no login and says so; asking again works the same way (the
            // request no longer throws and leaves is_LBRequestWorking set).
            g.Do("wait 2", "press Submit", "wait 1", "click RaceBoardNext", "wait 0.5", "click LeaderboardGlobal", "wait 0.5");
            Assert.Equal(new[] { "Offline", "Continue" }, Show("LeaderboardPanel"));
            Assert.False(PlayfabUserSession.instance.is_LBRequestWorking);
            Assert.DoesNotContain(g.Log, l => l.Contains("PlayFabException"));
            folder = g.SaveFolder;
        }
        using (var g = new TestGame(folder))
        {
            g.RunToStartPanel();
            PlayFabHost.SetStatistic("Boris", Board, new Highscore(59.25f, 7).ToInt());
            // More of the save's offline results wait: two more variants' best laps and three challenges.
            for (int i = 1; i < 3; i++)
            {
                LevelParameters.VariantsData(i).PlayerBestLapTime = 40f + i;
                LevelParameters.VariantsData(i).BestTime_NeedsSend = 2;
            }
            for (int i = 0; i < 3; i++)
            {
                LevelParameters.ChallengePlayerBestTimes[i] = 50f + i;
                LevelParameters.ChallengeBestTimes_NeedsSend[i] = true;
            }
            LevelParameters.LastSelected_My_GlobalVariantID = 0;
            g.Menu.ButtonLeaderboards();
            g.Do("wait 0.5");
            Assert.Equal(new Highscore(best, 2).ToInt(), PlayFabHost.GetStatistic(PlayFabHost.LoggedInPlayFabId, Board));
            Assert.Equal(-1, LevelParameters.VariantsData(0).BestTime_NeedsSend);
            // Each one is sent, not only those asked for before the first answer came.
            var sm = SceneManagment.instance;
            for (int i = 1; i < 3; i++)
            {
                Assert.Equal(new Highscore(40f + i, 2).ToInt(), PlayFabHost.GetStatistic(PlayFabHost.LoggedInPlayFabId, LevelParameters.LeaderboardName(sm.GlobalTrackVariants[i].Track_ID, sm.GlobalTrackVariants[i].Variant_ID, false)));
            }
            for (int i = 0; i < 3; i++)
            {
                var v = sm.GlobalTrackVariants[(int)sm.Challange_RaceContionTab[i].My_Variant];
                Assert.Equal(new Highscore(50f + i, sm.Challange_RaceContionTab[i].RequaredCar).ToInt(), PlayFabHost.GetStatistic(PlayFabHost.LoggedInPlayFabId, LevelParameters.LeaderboardName(v.Track_ID, v.Variant_ID, true)));
            }
            var menu = g.Menu;
            string time(float t) => menu.FloatToTime(new Highscore(new Highscore(t, 2).ToInt()).Time);
            Assert.Equal(new[] { "1", "Player", LocalizationManager.Localize(menu.CarNames[2]), time(best), "2", "Boris", LocalizationManager.Localize(menu.CarNames[7]), menu.FloatToTime(59.25f) }, Show("LeaderboardsPanel"));
        }
    }

    [Fact]
    public void ABoardAskedForWhileAnotherIsOnItsWayShowsItsOwnRowsAndEachVariantItsOwnWorldBest()
    {
        using var g = new TestGame();
        g.RunToStartPanel();
        PlayFabHost.SetStatistic("Zoe", Board, new Highscore(30f, 5).ToInt());
        PlayFabHost.SetStatistic("Anna", "track_1_0", new Highscore(50f, 2).ToInt());
        LevelParameters.LastSelected_My_GlobalVariantID = 0;
        g.Menu.ButtonLeaderboards();
        // Beach A's request goes out; while its answer is on its way the table asks for track 1 A.
        var session = PlayfabUserSession.instance;
        for (int frame = 0; frame < 60 && !(session.is_LBRequestWorking && session.lastWorkingNetCheckAndGetLB_Coroutine == null); frame++)
        {
            Host.Step();
        }
        Assert.True(session.is_LBRequestWorking);
        LevelParameters.LastSelected_My_GlobalVariantID = 2;
        g.Do("click LeaderboardGlobal", "wait 0.5");
        Assert.Equal(Row(1, "Anna", 2, 50f), Show("LeaderboardsPanel"));
        Assert.Equal(30f, LevelParameters.VariantsData(0).WorldBestTime, 2);
        Assert.Equal(50f, LevelParameters.VariantsData(2).WorldBestTime, 2);
    }

    [Fact]
    public void AnotherMachineWithTheSameUserNameGetsItsOwnAccountAndTheNextStartFindsItsOwn()
    {
        string id, folder;
        using (var g = new TestGame())
        {
            g.RunToStartPanel();
            id = PlayFabHost.LoggedInPlayFabId;
            folder = g.SaveFolder;
        }
        using (var g = new TestGame(folder))
        {
            g.RunToStartPanel();
            Assert.Equal(id, PlayFabHost.LoggedInPlayFabId);
        }
        // Another machine: its own save folder, the same server (its file) and the same OS user name.
        string other = Directory.CreateTempSubdirectory("game-test-").FullName;
        File.Copy(Path.Combine(folder, "PlayFabTitle.json"), Path.Combine(other, "PlayFabTitle.json"));
        using (var g = new TestGame(other))
        {
            g.RunToStartPanel();
            Assert.NotNull(PlayFabHost.LoggedInPlayFabId);
            Assert.NotEqual(id, PlayFabHost.LoggedInPlayFabId);
        }
    }
}
