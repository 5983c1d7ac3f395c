// The main menu (issue 4), walked with the example's typed commands: navigation, quick race setup
// and its return, the Grand Prix, challenges, the garage, the profile and the F3 key; and the menu
// rules they rest on (locked choices refused, the cards the menu pings, the demo gate).
using System;
using System.IO;
using System.Linq;
using GameHost;
using Rewired;
using SGP;
using UnityEngine;
using Xunit;
using static TestGame;
using Panel = MainMenuController.MainMenuPanelEnum;

/// <summary>
/// Each test opens its own TestGame in a using block, so the process-wide player is torn down
/// before the next test starts. Tests drive the menu with typed commands (press, hold, click, key,
/// wait, drive) and read what a panel shows through Show, which lists its texts in order.
/// </summary>
public class MenuTests
{
    /// <summary>
    /// Up and Right are single presses. Down and Left hold the axis at -1 for 0.1 s and then
    /// release it. The trailing waits let each step land before the next command, and horizontal
    /// steps wait 0.4 s rather than 0.3 s.
    /// </summary>
    static readonly string[] Down = { "hold Vertical -1", "wait 0.1", "release Vertical", "wait 0.3" };
    static readonly string[] Up = { "press Vertical", "wait 0.3" };
    static readonly string[] Left = { "hold Horizontal -1", "wait 0.1", "release Horizontal", "wait 0.4" };
    static readonly string[] Right = { "press Horizontal", "wait 0.4" };

    // The value shown after its caption (captions and values are texts one after another).
    static string After(string name, string caption)
    {
        // IndexOf finds the caption and the value is the next text. If the caption is missing,
        // IndexOf gives -1, so the first text shown is returned instead.
        var shown = Show(name);
        return shown[Array.IndexOf(shown, caption) + 1];
    }

    /// <summary>
    /// Looked up on every read and null while no race scene holds a TrackLogic object, so it is
    /// only dereferenced during a race.
    /// </summary>
    static GameState State => GameObject.Find("TrackLogic")?.GetComponent<GameState>();

    /// <summary>
    /// With a folder, the game loads the save kept there. Without one, it starts on a fresh save.
    /// One Submit on the start panel reaches the main panel.
    /// </summary>
    static TestGame AtMainPanel(string folder = null)
    {
        var g = new TestGame(folder);
        g.RunToStartPanel();
        g.Do("press Submit", "wait 0.3");
        return g;
    }

    // From the loading screen's start button to the green light.
    static GameState.CarInfo Start(TestGame g)
    {
        // The 3 s wait reaches the loading screen's start button. That screen closes 2 s after
        // Submit, and the rest of the 9.5 s covers the run-up to the start. CarOwner 0 marks the
        // player's car.
        g.Do("wait 3", "press Submit", "wait 9.5");
        return State.CarsList.First(c => c.CarOwner == 0);
    }

    static void Finish(TestGame g, GameState.CarInfo player)
    {
        // Drives in 5 s steps, at most 40 of them (200 s), and stops as soon as the car is
        // finished. The assert fails the test if the car never finishes.
        for (int i = 0; i < 40 && !player.isFinished; i++)
        {
            g.Do("drive 5");
        }
        Assert.True(player.isFinished);
    }

    // Through the scoreboard's stages and the loading screen back to the menu.
    static void BackToMenu(TestGame g)
    {
        // g.Menu is null until the menu scene is back, hence the ?. operator. Submit is pressed
        // once a second, at most 10 times, until the menu has an active panel.
        for (int i = 0; i < 10 && g.Menu?.currentActivePanel == null; i++)
        {
            g.Do("press Submit", "wait 1");
        }
        g.Do("wait 0.5");
    }

    [Fact]
    public void EachPanelOpensAndCancelComesBackWithQuitAskedOnTheMainPanel()
    {
        // Starts from the start panel rather than AtMainPanel, so the test can check that Cancel
        // there leaves the menu where it is.
        using var g = new TestGame();
        g.RunToStartPanel();
        Assert.Equal(new[] { "PRESS START", "Start" }, Show("PressToStartPanel"));
        Assert.Equal(new[] { "[Enter] Select   [Esc] Back   [Arrows] Change" }, Show("InputLegend"));
        g.Do("press Cancel", "wait 0.3");
        Assert.Equal(Panel.PressToStartPanel, g.Menu.CurrentPanel);
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(Panel.MainPanel, g.Menu.CurrentPanel);

        // Each main-panel button is paired with the panel it opens. The waits after click (1 s)
        // and Cancel (0.6 s) cover the panel transitions.
        var panels = new[] { ("ButtonQuickRace", Panel.QuickRacePanel), ("ButtonGrandPrix", Panel.GranPrix_MainPanel), ("ButtonChallenges", Panel.ChallangeCategoryPanel),
            ("ButtonSettings", Panel.SettingsPanel), ("ButtonLeaderboards", Panel.LeaderboardsPanel), ("ButtonCredits", Panel.CreditsPanel) };
        foreach (var (button, panel) in panels)
        {
            g.Do("click " + button, "wait 1");
            Assert.Equal(panel, g.Menu.CurrentPanel);
            g.Do("press Cancel", "wait 0.6");
            Assert.Equal(Panel.MainPanel, g.Menu.CurrentPanel);
            // After each return, the main panel's first two texts are the fresh save's 800CR and
            // the Quick race button caption.
            Assert.Equal(new[] { "800CR", "Quick race" }, Show("MainPanel").Take(2));
        }

        // Back from the main panel (even right after the credits) asks before quitting; No stays.
        g.Do("press Cancel", "wait 0.3");
        // No is listed first and holds the focus, so the Submit below keeps the game on the main
        // panel.
        Assert.Equal(new[] { "Quit the game?", "No", "Yes" }, Show("QuitPanel"));
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(Panel.MainPanel, g.Menu.CurrentPanel);

        // A second press within the input cooldown is not taken.
        g.Do("press Submit", "press Cancel", "wait 0.3");
        // The Submit opens the quick race panel from the focused Quick race button. The Cancel
        // straight after falls inside the cooldown, so the menu stays on that panel.
        Assert.Equal(Panel.QuickRacePanel, g.Menu.CurrentPanel);
        g.Do("press Cancel", "wait 0.3");
        Assert.Equal(Panel.MainPanel, g.Menu.CurrentPanel);

        // The legend follows the device last used: an Xbox pad's.
        RewiredHost.PlugJoystick(0, new Guid("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), "Xbox pad");
        g.Do("press Vertical", "wait 0.5");
        Assert.Equal(new[] { "(A) Select   (B) Back   (D-pad) Change" }, Show("InputLegend"));

        // Cancel asks again, Down moves the focus from No to Yes, and Submit requests the quit,
        // which the host records.
        g.Do("press Cancel", "wait 0.3");
        g.Do(Down);
        g.Do("press Submit", "wait 0.3");
        Assert.True(Host.QuitRequested);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void QuickRaceIsSetUpRacedWithThoseSettingsAndShownAgainAfterwards()
    {
        using var g = AtMainPanel();
        g.Do("click ButtonQuickRace", "wait 0.3", "click ButtonGameMode", "wait 0.3");
        // These are a fresh save's quick race defaults: time attack, one player, three bots and
        // medium skill.
        Assert.Equal(("Time attack", "1", "3", "Medium"), (After("RowRaceMode", "Mode"), After("RowPlayers", "Players"), After("RowBots", "Bots"), After("RowBotSkill", "Bot skill")));
        g.Do("press Submit", "wait 0.3", "click ButtonTrack", "wait 0.3");
        // The first track has no left arrow, only ">", because nothing comes before it.
        Assert.Equal(new[] { "Track", "Beach", "Variant", "Variant A", ">" }, Show("QuickRaceTrackPanel").Take(5));

        // A locked track or variant is shown locked and Submit does not take it.
        g.Do(Right);
        // Right moves to the second track, Marshland, which a fresh save keeps locked.
        Assert.Equal(new[] { "Track", "Marshland", "LOCKED" }, Show("RowTrack"));
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(Panel.QuickRaceTrackPanel, g.Menu.CurrentPanel);
        // Left returns to Beach, Down moves to the variant row, and Right moves to variant B,
        // which is still locked.
        g.Do(Left);
        g.Do(Down);
        g.Do(Right);
        Assert.Equal(new[] { "Variant", "<", "Variant B", "LOCKED" }, Show("RowVariant"));
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(Panel.QuickRaceTrackPanel, g.Menu.CurrentPanel);

        // Unlocked (F3), variant B is taken, and the panel opens on it again.
        g.Do("key F3", "wait 0.3");
        // With F3's unlock in place, Left and Right bring the row back to variant B, and the
        // Submit below is now taken.
        g.Do(Left);
        g.Do(Right);
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(new[] { "Beach", "Variant B", "Laps", "3" }, Show("TrackCard"));
        g.Do("click ButtonTrack", "wait 0.3");
        Assert.Equal(new[] { "Variant", "<", "Variant B" }, Show("RowVariant"));
        // Another track starts on its variant A, and the records follow it (variant index 0).
        g.Do(Up);
        g.Do(Right);
        Assert.Equal((1, 0, (int)SceneManagment.VariantsEnum.Marshland_A), (LevelParameters.LastSelectedTrackIndex, LevelParameters.LastSelectedVariantIndex, LevelParameters.LastSelected_My_GlobalVariantID));
        g.Do("press Submit", "wait 0.3");

        // Players: three need a pad for the third seat; four leave no room for bots.
        g.Do("click ButtonGameMode", "wait 0.3");
        // Down reaches the Players row, and two Rights set three players. Submit then opens the
        // controller popup. Cancelling it leaves SelectedPlayers at 1.
        g.Do(Down);
        g.Do(Times(2, Right));
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(Panel.SplitscreenControllerPopupPanel, g.Menu.CurrentPanel);
        g.Do("press Cancel", "wait 0.3");
        Assert.Equal((Panel.QuickRaceGamemodePanel, 1), (g.Menu.CurrentPanel, LevelParameters.SelectedPlayers));
        // From one player, three Rights give four players, and bots drop to 0. The three Lefts
        // after that go back to one player.
        g.Do(Times(3, Right));
        Assert.Equal(new[] { "4", "0" }, new[] { After("QuickRaceGamemodePanel", "Players"), After("QuickRaceGamemodePanel", "Bots") });
        g.Do(Times(3, Left));
        // Two bots, hard (no rubber-banding); last man standing ties the laps to the rivals, then back to time attack.
        g.Do(Down);
        g.Do(Times(2, Right));
        g.Do(Down);
        g.Do(Right);
        g.Do(Times(3, Up));
        g.Do(Right);
        Assert.Equal(("Last man standing", 2), (After("QuickRaceGamemodePanel", "Mode"), LevelParameters.SelectedLapsNr));
        g.Do(Left);
        g.Do("press Submit", "wait 0.3");
        Assert.Equal(new[] { "Time attack", "Bots", "2", "Bot skill", "Hard", "Players", "1" }, Show("RaceCard"));
        Assert.Equal(new[] { "Marshland", "Variant A", "Laps", "2" }, Show("TrackCard"));

        // The car, its stats from the balance table, in the units set.
        g.Do("click ButtonCar", "wait 0.3");
        // These are the 126p's stats in metric units. Setting SelectedSpeedType to 1 switches to
        // mph and miles. Two Horizontal presses, each followed by a 1.1 s wait for the car change,
        // reach the Polonez.
        Assert.Equal(("126p", "80KM", "700", "RWD", "120km/h"), (Show("CarNames")[0], After("CarSelectPanel", "Power"), After("CarSelectPanel", "Weight"), After("CarSelectPanel", "Drive"), After("CarSelectPanel", "Top speed")));
        LevelParameters.SelectedSpeedType = 1;
        g.Do("press Horizontal", "wait 1.1", "press Horizontal", "wait 1.1");
        Assert.Equal(("Polonez", "88mph", "0mi"), (Show("CarNames")[0], After("CarSelectPanel", "Top speed"), After("CarSelectPanel", "Distance")));
        g.Do("press Submit", "wait 0.3", "click ButtonReady", "wait 0.3");
        // The summary is captured here and compared after the race and after reopening the mode
        // panel unchanged.
        var summary = Show("QuickRacePanel");
        Assert.Contains("Polonez", summary);

        // Play loads Marshland A with exactly these settings.
        g.Do("click ButtonStartRace");
        var player = Start(g);
        Assert.All(State.CarsList.Where(c => c.CarOwner != 0), c => Assert.Equal(LevelParameters.BotSkillsLevelEnum.NoRubberbunding, c.Car.CarAi.MySkill));
        Finish(g, player);
        Assert.Equal(Game.LogicSceneIndex(SceneManagment.VariantsEnum.Marshland_A), WeldaVan.Application.MELMERENSceneManager.CurrentScene);
        // Track index 1 and variant 0 are Marshland A. Three cars means the player plus the two
        // bots, and PrefabID 2 is the Polonez chosen. The player's CurrentLap of 2 equals the laps
        // set.
        Assert.Equal((1, 0, 3, 2), (State.CurrentTrackIndex, State.CurrentTrackVariantIndex, State.CarsList.Count, player.Car.PrefabID));
        Assert.IsType<TimeAttackMode>(State.CurrentMode);
        Assert.Equal(2, player.Car.CurrentLap);

        BackToMenu(g);
        Assert.Equal(Panel.QuickRacePanel, g.Menu.CurrentPanel);
        Assert.Equal(summary, Show("QuickRacePanel"));
        g.Do("click ButtonGameMode", "wait 0.3", "press Submit", "wait 0.3");
        Assert.Equal(summary, Show("QuickRacePanel"));
        // The race writes the Polonez's (car 2) best time at [track 1, variant 0], and the test
        // checks that it is below 6000.
        Assert.True(LevelParameters.PlayerOwned_CarsTuningTab(2).BestTimesOnTrackVariants[1, 0] < 6000f);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void QuickRaceTracksFollowTheirSlotsNotTheGlobalVariantOrder()
    {
        // Swapping the pairs moves slots 2 and 3 into slots 0 and 1. Unlocking global variant 1
        // while locking 3 makes the lock shown depend on whether it is read through the slot or
        // through the global variant order.
        using var g = AtMainPanel();
        // The quick race lists the tracks in its own order (here Marshland first, Beach second).
        var slots = SceneManagment.instance.Quick_RaceContionTab;
        (slots[0], slots[1], slots[2], slots[3]) = (slots[2], slots[3], slots[0], slots[1]);
        LevelParameters.VariantsData(1).IsUnlocked = true;
        LevelParameters.VariantsData(3).IsUnlocked = false;
        g.Do("click ButtonQuickRace", "wait 0.3", "click ButtonTrack", "wait 0.3");
        Assert.Equal(new[] { "Track", "Marshland", "LOCKED" }, Show("RowTrack"));
        // Marshland's variants are both locked (its B is not global variant 1): Beach stays chosen.
        g.Do(Right.Concat(Left).ToArray());
        Assert.Equal(new[] { "Track", "Marshland", "LOCKED" }, Show("RowTrack"));
        // Since the Marshland entry stays locked, the selection stays on Beach's global variant 0.
        Assert.Equal(0, LevelParameters.LastSelected_My_GlobalVariantID);
    }

    [Fact]
    public void GrandPrixPodiumPaysForTheStarsUnlocksTheNextRaceAndCarAndIsSaved()
    {
        string folder;
        using (var g = AtMainPanel())
        {
            // The save folder is kept so that the second TestGame reloads the same save and can
            // check what was written.
            folder = g.SaveFolder;
            // Global variant 1 is unlocked so that Grand Prix 2 can be played. Two Horizontal
            // presses then reach the locked Grand Prix 3, where Submit is refused.
            LevelParameters.VariantsData(1).IsUnlocked = true;
            g.Do("click ButtonGrandPrix", "wait 1");
            Assert.Equal(new[] { "1 / 20", "Grand Prix 1" }, Show("CanvasFolder"));
            g.Do("press Horizontal", "wait 0.7", "press Horizontal", "wait 0.7");
            Assert.Equal(new[] { "3 / 20", "Grand Prix 3", "LOCKED", "+ the next race" }, Show("CanvasFolder"));
            g.Do("press Submit", "wait 0.3");
            Assert.Equal(Panel.GranPrix_MainPanel, g.Menu.CurrentPanel);
            g.Do(Left);
            g.Do("wait 0.3", "press Submit", "wait 0.3");
            Assert.Equal(Panel.GranPrix_DetailPanel, g.Menu.CurrentPanel);
            Assert.Equal(new[] { "Grand Prix 2", "Beach", "Laps", "3", "Car", "Polonez" }, Show("GranPrix_DetailPanel").Skip(2).Take(6));
            // These are the three-star and one-star time limits with their rewards, read as the
            // values after their captions.
            Assert.Equal(("02:45:000", "1100CR", "03:18:000", "330CR"), (After("GranPrix_DetailPanel", "*** under"), After("GranPrix_DetailPanel", "*** reward"), After("GranPrix_DetailPanel", "* under"), After("GranPrix_DetailPanel", "* reward")));
            Assert.Equal(new[] { "+ a new car", "+ the next race" }, Show("GranPrix_DetailPanel").TakeLast(2));

            g.Do("press Submit");
            var player = Start(g);
            Finish(g, player);
            // Track 0, variant 1 is Beach's second variant, and a Grand Prix race fields four
            // cars.
            Assert.Equal((0, 1, 4), (State.CurrentTrackIndex, State.CurrentTrackVariantIndex, State.CarsList.Count));
            Assert.InRange(State.FinishedCarsList.IndexOf(player) + 1, 1, 3);
            int stars = LevelParameters.VariantsData(1).CurrentStarsInGP;
            Assert.InRange(stars, 1, 3);
            // The reward is picked by star count: 1 star pays 330, 2 pay 660 and 3 pay 1100. For
            // example, two stars leave 800 + 660 = 1460CR.
            int paid = new[] { 330, 660, 1100 }[stars - 1];

            BackToMenu(g);
            Assert.Equal(Panel.GranPrix_MainPanel, g.Menu.CurrentPanel);
            // After the 3.5 s wait, the next race's card (index 2, Grand Prix 3) has its
            // FreshUnlocked animator flag set, and the card is shown without its LOCKED text.
            g.Do("wait 3.5");
            var next = SceneManagment.instance.GrandPrix_RaceContionTab[2].canvas;
            Assert.True(next.GetComponent<Animator>().GetBool("FreshUnlocked"));
            Assert.Equal(new[] { "3 / 20", "Grand Prix 3", "+ the next race" }, Show("CanvasFolder"));
            Assert.Equal(800 + paid, LevelParameters.Money);
            Assert.True(LevelParameters.UnlockedCars[3]);
            g.Do("wait 2.5", "press Cancel", "wait 0.6", "click ButtonQuickRace", "wait 0.3", "click ButtonCar", "wait 0.3");
            // Only the first command of Right (the press) is used, and it is followed by the 1.1 s
            // wait a car change needs.
            g.Do(Right.Take(1).Append("wait 1.1").ToArray());
            Assert.Equal(("Syrena", "PL"), (Show("CarNames")[0], After("CarSelectPanel", "Country")));
            Assert.Empty(g.Errors);
        }
        using (new TestGame(folder))
        {
            // The reload checks that the unlocked car, the next race, the stars and the single
            // podium were all saved.
            Assert.True(LevelParameters.UnlockedCars[3] && LevelParameters.VariantsData(2).IsUnlocked);
            Assert.InRange(LevelParameters.VariantsData(1).CurrentStarsInGP, 1, 3);
            Assert.Equal(1, LevelParameters.VariantsData(1).PodiumsInGP);
        }
    }

    [Fact]
    public void ChallengeRunsWithItsCarAndPaysItsStarsWithTheDailyBonus()
    {
        string folder;
        using (var g = AtMainPanel())
        {
            folder = g.SaveFolder;
            // Index 0 makes the first challenge the daily one, which is why its card shows
            // +1000CR.
            LevelParameters.DailyChallangeIndex = 0;
            g.Do("click ButtonChallenges", "wait 0.3");
            Assert.Equal(new[] { "Select challenge", "1 / 20", "DAILY CHALLENGE", "+1000CR", "Challenge 1", "Beach", "Car", "Polonez", "Reward up to", "800CR", "Your best lap", "--:--:---" },
                Show("ChallangeCategoryPanel"));
            g.Do(Right);
            Assert.Equal(new[] { "Select challenge", "2 / 20", "Challenge 2", "Kosmodrom", "Car", "Ferrat" }, Show("ChallangeCategoryPanel").Take(6));
            g.Do(Left);
            g.Do("press Submit", "wait 0.3");
            Assert.Equal(("Polonez", "00:52:000", "800CR"), (After("ChallangeTrackDetailPanel", "Required car"), After("ChallangeTrackDetailPanel", "*** under"), After("ChallangeTrackDetailPanel", "*** reward")));
            Assert.Equal("+1000CR", Show("ChallangeTrackDetailPanel").Last());

            g.Do("press Submit");
            var player = Start(g);
            Finish(g, player);
            // A challenge is a single lap alone in the required Polonez: PrefabID 2, one car, lap
            // 1.
            Assert.Equal((2, 1, 1), (player.Car.PrefabID, State.CarsList.Count, player.Car.CurrentLap));
            // A best lap under 52 s (the three-star limit) explains the three stars expected on
            // the card.
            Assert.InRange(player.BestLapTime, 20f, 52f);

            BackToMenu(g);
            Assert.Equal(Panel.ChallangeCategoryPanel, g.Menu.CurrentPanel);
            g.Do("wait 0.3");
            var card = Show("ChallangeCategoryPanel");
            Assert.Equal(new[] { "*", "*", "*" }, card.TakeLast(3));
            Assert.Equal(g.Menu.FloatToTime(player.BestLapTime), After("ChallangeCategoryPanel", "Your best lap"));
            // The total is the starting 800, the 800 three-star reward and the daily bonus. The
            // reload below shows the bonus is 1000, for 2600 in all.
            Assert.Equal(800 + 800 + LevelParameters.DailyChallengeBonus, LevelParameters.Money);
            Assert.Empty(g.Errors);
        }
        using (new TestGame(folder))
        {
            Assert.Equal((3, 1, 2600), (LevelParameters.ChallengePlayerStars[0], LevelParameters.PodiumsInChallange[0], LevelParameters.Money));
        }
    }

    [Fact]
    public void GarageBuysPartsAndColoursWithMoneyForTheCarAndSplitScreenFromItsBudget()
    {
        using var g = AtMainPanel();
        // This is the saved tuning record of car 0. It is checked after the split-screen run
        // (unchanged) and after the solo purchases (changed).
        var owned = LevelParameters.PlayerOwned_CarsTuningTab(0);

        // Split screen: each seat spends the race budget; nothing is saved.
        g.Do("click ButtonQuickRace", "wait 0.3", "click ButtonGameMode", "wait 0.3");
        // Down and Right set two players, and the Submits lead through the car panel to the tuning
        // parts of the first seat.
        g.Do(Down);
        g.Do(Right);
        g.Do("press Submit", "wait 0.3", "click ButtonCar", "wait 0.3", "press Submit", "wait 0.3");
        Assert.Contains("Split screen: bought from the race budget, not saved", Show("TuningPartsPanel"));
        g.Do(Right);
        g.Do(Down);
        g.Do(Times(3, Right));
        g.Do("press Submit", "wait 0.3");
        // The first seat's purchase of 375 is taken from the race budget, not from Money.
        Assert.Equal((LevelParameters.MultiPlayerTuningBudget - 375) + "CR", After("TuningPartsPanel", "Wallet"));
        g.Do("click ButtonReady", "wait 0.1");
        // After the first seat is ready, the overlay marks the second seat as choosing, and its
        // wallet starts at the full budget again.
        Assert.Equal(new[] { "P2" }, Show("PlayerChosenOverlay(Clone)"));
        g.Do("wait 1", "press Submit", "wait 0.3");
        Assert.Equal(LevelParameters.MultiPlayerTuningBudget + "CR", After("TuningPartsPanel", "Wallet"));
        g.Do("click ButtonReady", "wait 0.6");
        // Money and the saved car's part slot are unchanged, so nothing from the split-screen
        // tuning was kept.
        Assert.Equal((800, 0), (LevelParameters.Money, owned.TuningElements[1]));

        // One player: a part bought with money is fitted and kept with the car.
        g.Do("click ButtonGameMode", "wait 0.3");
        // Down and Left return to one player before reopening the car's tuning parts.
        g.Do(Down);
        g.Do(Left);
        g.Do("press Submit", "wait 0.3", "click ButtonCar", "wait 0.3", "press Submit", "wait 0.3");
        g.Do(Times(3, Right));
        g.Do(Down);
        g.Do(Right);
        Assert.Equal(new[] { "Part", "Street", "2/4", "175CR" }, Show("RowPart"));
        g.Do("press Submit", "wait 0.3");
        // The Street part costs 175, so 800 - 175 leaves 625CR in the wallet.
        Assert.Equal("625CR", After("TuningPartsPanel", "Wallet"));
        Assert.Equal(new[] { "FrontBumper: Street" }, Show("MenuCar_0"));
        // A colour of a part owned costs nothing.
        g.Do(Up);
        g.Do(Times(3, Left));
        g.Do(Times(2, Down));
        g.Do(Right);
        g.Do("press Submit", "wait 0.3");
        // ElementsColor[0] becomes 1 while the wallet stays at 625, because the part is already
        // owned.
        Assert.Equal((1, "625CR"), (owned.ElementsColor[0], After("TuningPartsPanel", "Wallet")));
        // Too poor: the plate's race part is refused.
        g.Do(Times(2, Up));
        g.Do(Left);
        g.Do(Down);
        g.Do(Times(3, Right));
        g.Do("press Submit", "wait 0.3");
        // The 1500CR part is more than the 625CR wallet. The slot stays 0, and the wallet's
        // refusal animation is flagged.
        Assert.Equal(("1500CR", "625CR", 0), (Show("RowPart").Last(), After("TuningPartsPanel", "Wallet"), owned.TuningElements[16]));
        Assert.True(GameObject.Find("WalletCantBuyFx").GetComponent<Animator>().GetBool("PlayAnim"));

        g.Do("click ButtonReady", "wait 0.6");
        // Ready keeps the purchase: Money is 625 and slot 3 holds part 1, the bumper fitted above.
        Assert.Equal((625, 1), (LevelParameters.Money, owned.TuningElements[3]));
        Assert.Contains("FrontBumper: Street", Show("CarCard1"));
        // The race takes the car as tuned; it was saved before the race loaded.
        g.Do("click ButtonStartRace");
        // When the race starts, the first seat's race tuning and the saved player data already
        // hold the part, the paint and 625CR.
        Assert.Equal(1, LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[3]);
        var saved = PlayerDataProvider.GetPlayerData().PlayerCarsList[0];
        Assert.Equal((1, 1, 625), (saved.TuningElements[3], saved.ElementsColor[0], PlayerDataProvider.GetPlayerData().Money));
        // The race car carries the part and the paint (CarSeter fits the seat's tuning).
        var tuning = Start(g).Car.VisualTuningController;
        Assert.Equal(new[] { "FrontBumper: Street" }, Show(tuning.transform.parent.name));
        // The race car's first tuning part takes colour 1 from the controller's Colors palette,
        // the index set by ElementsColor[0] above.
        Assert.Equal(Kit.Get<Color[]>(tuning, "Colors")[1], tuning.TuningSlots[0].Parts[0].GetComponent<Renderer>().material.color);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void F3UnlocksAndANewProfileStartsOverWhileTheDemoKeepsItsLimits()
    {
        using (var g = AtMainPanel())
        {
            // The player's name is the platform's (Steam's), as the PlayFab session gives it.
            Assert.Equal(AchievementsManager.SteamPlayerName, LevelParameters.NearestRace_CarsTuningTab[0].PlayerName);
            // F3 adds 25000CR, unlocks every car except index 15 among the 21, and unlocks all 20
            // variants.
            g.Do("key F3", "wait 0.3");
            Assert.Equal(new[] { "Cheat: tracks, cars and money unlocked" }, Show("CheatInfoText"));
            Assert.Equal(800 + 25000, LevelParameters.Money);
            Assert.Equal(Enumerable.Range(0, 21).Select(i => i != 15), LevelParameters.UnlockedCars);
            Assert.True(Enumerable.Range(0, 20).All(v => LevelParameters.VariantsData(v).IsUnlocked));
            // The trip to the credits and back makes the main panel show the new total, 25800CR.
            g.Do("click ButtonCredits", "wait 0.3", "press Cancel", "wait 0.3");
            Assert.Equal("25800CR", Show("MainPanel")[0]);

            // A new profile: the clean save is written and loaded in place of the progress.
            LevelParameters.ButtonCreateNewProfile(0);
            LevelParameters.ButtonLoadGameData(0);
            Assert.Equal(LevelParameters.MoneyForStart, LevelParameters.Money);
            Assert.DoesNotContain(true, LevelParameters.UnlockedCars);
            Assert.False(LevelParameters.VariantsData(1).IsUnlocked);
            Assert.Equal(LevelParameters.MoneyForStart, PlayerDataProvider.GetPlayerData().Money);
            Assert.Empty(g.Errors);
        }

        // The demo's F3 stops at its last Grand Prix race and leaves the full game's cars locked.
        try
        {
            // The demo flag is static and shared by the whole process. The finally block clears it
            // so that later tests run as the full game. The flag is set after the TestGame is
            // built and before the run to the start panel.
            using var demo = new TestGame();
            AchievementsManager.IsSTEAM_DEMO = true;
            demo.RunToStartPanel();
            demo.Do("press Submit", "wait 0.3", "key F3", "wait 0.3");
            // In the demo, F3 unlocks up to the race just before MaxDemoGPIndex, and only cars 0
            // to 4 and car 20.
            Assert.True(LevelParameters.VariantsData(AchievementsManager.MaxDemoGPIndex - 1).IsUnlocked);
            Assert.False(LevelParameters.VariantsData(AchievementsManager.MaxDemoGPIndex).IsUnlocked);
            Assert.Equal(Enumerable.Range(0, 21).Select(i => i < 5 || i == 20), LevelParameters.UnlockedCars);
        }
        finally
        {
            AchievementsManager.IsSTEAM_DEMO = false;
        }
    }
}
