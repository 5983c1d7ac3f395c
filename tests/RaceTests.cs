// The race (issue 3): races started as the menu starts them (RaceStart: the selections, then
// MainMenuController.PlayScene), driven through the example's commands to the scoreboard.
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Xunit;
using static TestGame;

/// <summary>
/// Plays whole races in the running game and checks what the players see and what gets stored. Each
/// test starts a race, either through the start panel and RaceStart.Execute or through Race with a
/// command string. It then moves simulated time on with TestGame.Do commands such as "drive",
/// "wait", "press" and "hold", and reads GameState, the cars' HUD texts and LevelParameters. The
/// static helpers look up GameState on the TrackLogic object on every call, so they only work while
/// a race scene is loaded. Tests that check saving close one TestGame, keep its SaveFolder, and
/// open a second TestGame on that folder to read what was loaded back.
/// </summary>
public class RaceTests
{
    /// <summary>
    /// GameObject.Find runs on each access, so the property follows a newly loaded race scene, and
    /// it fails with a null reference when no TrackLogic object exists.
    /// </summary>
    static GameState State => GameObject.Find("TrackLogic").GetComponent<GameState>();

    /// <summary>
    /// First throws when no car has that owner. Car(-1) gives the first bot in CarsList, and the
    /// tests use 0, 1 and 2 for players.
    /// </summary>
    static GameState.CarInfo Car(int owner) => State.CarsList.First(c => c.CarOwner == owner);

    /// <summary>
    /// Uses the scoreboard's own FloatToTime, so expected strings match the HUD and the board
    /// character for character.
    /// </summary>
    static string Time(float seconds) => State.ScoreBoardController.FloatToTime(seconds);

    // Drives player 0 until done() holds.
    static void DriveUntil(TestGame g, System.Func<bool> done, float limit)
    {
        // done() is checked before each step, so a condition that already holds drives nothing.
        // Time counts in 0.1 s steps, so a limit of 10 allows about 100 steps.
        for (float t = 0; !done(); t += 0.1f)
        {
            // Fails with the limit in the message instead of looping forever when the condition
            // never comes true.
            Assert.True(t < limit, "not reached in " + limit + " s");
            g.Do("drive 0.1");
        }
    }

    /// <summary>
    /// Counts the started shakes whose ShakeParameters equal the preset read by Kit.Get from the
    /// camera's field of that name.
    /// </summary>
    static int Shakes(CarCameraController camera, string preset)
    {
        var p = Kit.Get<MilkShake.ShakePreset>(camera, preset);
        return camera.MyShaker.StartedShakes.Count(s => s.ShakeParameters == p);
    }

    [Fact]
    public void TimeAttackRaceIsDrivenToTheScoreboardAndItsRecordsAreSaved()
    {
        string folder;
        float best;
        using (var g = new TestGame())
        {
            g.RunToStartPanel();
            // The split words are the same selections the menu would make, and TextWriter.Null
            // discards the command's output.
            RaceStart.Execute("race TimeAttackMode 2 2".Split(' '), TextWriter.Null);
            // Submit leaves the start panel. After 5.5 s the countdown shows 4, and 4 s later it
            // shows GO!.
            g.Do("press Submit", "wait 5.5");
            Assert.Equal(new[] { "4" }, Show("GlobalHud(Clone)"));
            g.Do("wait 4");
            Assert.Equal(new[] { "GO!" }, Show("GlobalHud(Clone)"));

            // Twenty seconds in, the first lap is still running.
            g.Do("drive 20");
            var player = Car(0);
            var hud = player.Car.Hud;
            // The first lap's sector times have nothing to compare with (white).
            Assert.Equal(Color.white, Kit.Get<UnityEngine.UI.Text>(hud, "checkpointTimeText").color);
            // At 45 s of driving the second and last lap has begun, so the HUD shows 2/2 and the
            // best lap so far.
            g.Do("drive 25");
            Assert.Equal(2, player.Car.CurrentLap);
            var shown = Show("PlayerHud(Clone)");
            Assert.Contains("2/2", shown);
            Assert.Contains(Time(player.BestLapTime), shown);
            // At 82 s in all the race is over. The lap counter stays at 2 after the finish, and
            // the best lap falls between 20 and 40 s.
            g.Do("drive 37");
            Assert.True(player.isFinished);
            Assert.Equal(2, player.Car.CurrentLap);
            best = player.BestLapTime;
            Assert.InRange(best, 20f, 40f);
            // FinishedCarsList is in finishing order, so the index plus one is the place that
            // Victory shows.
            int place = State.FinishedCarsList.IndexOf(player) + 1;
            Assert.Equal(new[] { place.ToString(), "Player", Time(player.RaceTime) }, Show("Victory"));

            g.Do("press Submit", "wait 1");
            var board = Show("RaceBoardPanel");
            // Each board row starts with an entry such as "1.", and the four entries after it are
            // the name, the car, the best lap and the race time.
            int row = System.Array.IndexOf(board, place + ".");
            Assert.Equal(new[] { "Player", Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.CarName.polonez"), Time(best), Time(player.RaceTime) }, board.Skip(row + 1).Take(4));

            // Leaderboard, rewards, then the menu: the race's records are saved.
            g.Do("press Submit", "wait 1", "press Submit", "wait 1", "press Submit", "wait 4");
            // Menu being set shows that the game is back in the main menu.
            Assert.NotNull(g.Menu);
            folder = g.SaveFolder;
        }
        // A second game loaded from the same folder sees the stored best lap, the same time in car
        // 2's best-times table, and the completed flag.
        using (new TestGame(folder))
        {
            Assert.Equal(best, LevelParameters.VariantsData(0).PlayerBestLapTime);
            Assert.Equal(best, LevelParameters.PlayerOwned_CarsTuningTab(2).BestTimesOnTrackVariants[0, 0]);
            Assert.True(LevelParameters.CompletedTimeAttack_QR_globalVariants[0]);
        }
    }

    [Fact]
    public void ReversingOverTheLineWarnsOfTheWrongWayAndCountsNoLap()
    {
        using var g = Race("TimeAttackMode 2 0");
        var player = Car(0);
        // After 3 s forward, holding Brake for 5 s reverses the car back over the line against the
        // track's direction.
        g.Do("drive 3", "hold Brake", "wait 5");
        Assert.True(player.Car.ProgressTracker.IsWrongWay);
        Assert.Contains("WRONG WAY", Show("PlayerHud(Clone)"));
        // Back over the line and forward again: no checkpoint was visited, so no lap.
        g.Do("release Brake", "drive 8");
        Assert.DoesNotContain("WRONG WAY", Show("PlayerHud(Clone)"));
        // Still lap 1 after crossing the line forward again.
        Assert.Equal(1, player.Car.CurrentLap);
        // A full lap driven after that raises the count to 2.
        g.Do("drive 32");
        Assert.Equal(2, player.Car.CurrentLap);
    }

    [Fact]
    public void BotsDriveByThemselvesWithTheirSkillsRubberBandingAndThePlayersPositionFollowsTheDistance()
    {
        using var g = Race("TimeAttackMode 2 3 Hard");
        // The player stands for 50 s while every bot finishes its first lap.
        g.Do("wait 50");
        var bots = State.CarsList.Where(c => c.CarOwner == -1).ToList();
        Assert.Equal(3, bots.Count);
        foreach (var bot in bots)
        {
            Assert.Equal(2, bot.Car.CurrentLap);
            // Hard bots race with no rubber-banding (BotRubberbandingSettings' wander 0.001).
            Assert.Equal(LevelParameters.BotSkillsLevelEnum.NoRubberbunding, bot.Car.CarAi.MySkill);
            Assert.Equal(0.001f, bot.Car.CarAi.m_AccelWanderSpeed);
        }
        // The standing player is last of four cars.
        Assert.Equal("4", Kit.Get<UnityEngine.UI.Text>(Car(0).Car.Hud, "positionText").text);
        g.Do("drive 20");
        var me = Car(0);
        // Lap * 10 + LapProgress gives one distance score per car. For example, lap 2 at progress
        // 0.3 scores 20.3, which beats lap 1 at 0.9, scoring 10.9. The HUD position must be the
        // number of cars with a higher score plus one.
        int ahead = State.CarsList.Count(c => c != me && c.Car.ProgressTracker.Lap * 10 + c.Car.ProgressTracker.LapProgress > me.Car.ProgressTracker.Lap * 10 + me.Car.ProgressTracker.LapProgress);
        Assert.Equal((ahead + 1).ToString(), Kit.Get<UnityEngine.UI.Text>(me.Car.Hud, "positionText").text);
    }

    [Fact]
    public void RubberBandingHoldsBackTheBotsAheadOfThePlayerAndSpeedsUpTheOnesBehind()
    {
        using var g = Race("TimeAttackMode 3 3");
        var bots = State.CarsList.Where(c => c.CarOwner == -1).Select(c => c.Car).ToList();
        // Reads the private rubberbandingModifier of the bot's current behaviour.
        float Modifier(CarController bot) => Kit.Get<float>(bot.CarAi.CurrentBehaviour, "rubberbandingModifier");
        // The player waits behind the line while the bots cross it: a lap on, only just ahead.
        for (int i = 0; i < 100 && bots.Any(b => b.ProgressTracker.Lap < 1); i++)
        {
            g.Do("wait 0.1");
        }
        // Every bot is ahead of the player (positive distanceDiff), and its modifier is below 1,
        // which holds it back.
        Assert.All(bots, b => Assert.True(b.CarAi.CurrentBehaviour.distanceDiff > 0 && Modifier(b) < 1));
        // The player drives for up to 60 s until some bot is more than 10 behind.
        DriveUntil(g, () => bots.Any(b => b.CarAi.CurrentBehaviour.distanceDiff < -10), 60);
        // That bot's modifier is above 1, which speeds it up.
        Assert.True(Modifier(bots.First(b => b.CarAi.CurrentBehaviour.distanceDiff < -10)) > 1);
    }

    [Fact]
    public void LastManStandingEliminatesTheCarBehindAtEachLapUntilOneIsLeft()
    {
        using var g = Race("LastManStand 3 3");
        // After 55 s exactly one car is out, so Single fails if none or two are.
        g.Do("drive 55");
        var out1 = State.CarsList.Single(c => !c.IsAlive);
        var hud = Car(0).Car.Hud;
        // Four cars started and one is out, so the HUD shows three still racing.
        Assert.Equal("3", Kit.Get<UnityEngine.UI.Text>(hud, "carsInRaceText").text);
        Assert.Equal(Assets.SimpleLocalization.LocalizationManager.Localize(out1.Car.CarName), Kit.Get<UnityEngine.UI.Text>(hud, "eliminatedCarText").text);
        // Out of the race: its minimap icon hidden and the bot put away.
        Assert.False(out1.Car.MiniMapWorldObject.IconImage.gameObject.activeInHierarchy);
        Assert.False(out1.Car.gameObject.activeSelf);

        // Fifty seconds later only one car is left, and it has finished.
        g.Do("drive 50");
        var alive = State.CarsList.Where(c => c.IsAlive).ToList();
        Assert.Single(alive);
        Assert.True(alive[0].isFinished);
        // Each of the three eliminated cars is also in FinishedCarsList, counted once each.
        Assert.Equal(3, State.FinishedCarsList.Where(c => !c.IsAlive).Distinct().Count());
        var player = Car(0);
        // Which car survives depends on the driving, so both outcomes are checked.
        if (player.IsAlive)
        {
            Assert.Equal(new[] { "1", "Player", Time(player.RaceTime) }, Show("Victory"));
        }
        else
        {
            // An eliminated player drives on immune (CarNotCollide).
            Assert.Equal(LayerMask.NameToLayer("CarNotCollide"), player.Car.resetScript.filtredCollidersTab[0].gameObject.layer);
            // An eliminated player's Victory entry shows its race position, name and time,
            // followed by ELIMINATED.
            Assert.Equal(new[] { player.Car.CurrentPlayerRacePosition.ToString(), "Player", Time(player.RaceTime), "ELIMINATED" }, Show("Victory"));
        }
    }

    [Fact]
    public void LastManStandingAloneFinishesWithItsRecordsAndAnEliminatedPlayerDoesNotFinishAgain()
    {
        // With no bots nobody is eliminated, so the lone player finishes first.
        using (var g = Race("LastManStand 1 0"))
        {
            var player = Car(0);
            DriveUntil(g, () => player.isFinished, 60);
            Assert.Equal(new[] { "1", "Player", Time(player.RaceTime) }, Show("Victory"));
            // The optimal lap sums the best sectors, the finish sector of the last lap among them.
            Assert.InRange(LevelParameters.VariantsData(0).PlayerOptimalTime, 20f, player.BestLapTime);
            // A new record lights the cup on the board's first row.
            g.Do("press Submit", "wait 1");
            // Alpha 1 means the cup icon is fully shown.
            Assert.Equal(1f, State.ScoreBoardController.RecordTimeIcons[0].color.a);
            Assert.Empty(g.Errors);
        }
        using (var g = Race("LastManStand 2 1"))
        {
            // The player stands for 50 s, and the bot's laps eliminate it.
            g.Do("wait 50");
            var player = Car(0);
            Assert.False(player.IsAlive);
            // Driven on over the line: the race has ended for it already.
            g.Do("drive 100");
            // The eliminated player is in FinishedCarsList only once, and its car's Races counter
            // is 1, so crossing the line again added no second finish.
            Assert.Equal((1, 1), (State.FinishedCarsList.Count(c => c == player), LevelParameters.PlayerOwned_CarsTuningTab(player.Car.PrefabID).Races));
        }
    }

    [Fact]
    public void GhostRaceRecordsTheBestLapAndTheNextGhostRaceReplaysIt()
    {
        string folder;
        CarRecordData record;
        using (var g = Race("TimeAttackMode 2 0 ghost"))
        {
            // Seventy seconds covers both laps. The best one is stored as the track variant's
            // ghost with car prefab 2.
            g.Do("drive 70");
            record = LevelParameters.VariantsData(0).GhostRecordData;
            Assert.Equal(Car(0).BestLapTime, record.BestLapTime);
            Assert.Equal(2, record.CarPrefabNr);
            // Four Submits lead through the board, leaderboard and rewards back to the menu, where
            // the save is written.
            g.Do("press Submit", "wait 1", "press Submit", "wait 1", "press Submit", "wait 1", "press Submit", "wait 4");
            folder = g.SaveFolder;
        }
        // The second race, opened on the saved folder, uses a different car, car6. The ghost must
        // still be car 2.
        using (var g = Race("TimeAttackMode 2 0 ghost car6", folder))
        {
            var saved = LevelParameters.VariantsData(0).GhostRecordData;
            // The ghost record survived the save with the same best lap and the same number of
            // frames.
            Assert.Equal(record.BestLapTime, saved.BestLapTime);
            Assert.Equal(record.RecordedTab.Length, saved.RecordedTab.Length);
            // From the first crossing of the line the recorded lap's car drives as the ghost.
            g.Do("drive 10");
            var ghost = State.GetComponent<CarsRecorder>().GhostCar;
            Assert.Equal(2, ghost.GetComponent<GhostController>().CarPrefabID);
            Vector3 at = ghost.transform.position;
            g.Do("drive 5");
            // More than 100 units in 5 s, and within 5 units of a recorded frame: the ghost
            // follows the recording.
            Assert.True(Vector3.Distance(at, ghost.transform.position) > 100f);
            Assert.Contains(saved.RecordedTab, f => Vector3.Distance(f.position, ghost.transform.position) < 5f);
            // While the player stands, the ghost ends its lap and drives the next one.
            g.Do("wait 40");
            at = ghost.transform.position;
            g.Do("wait 5");
            Assert.True(Vector3.Distance(at, ghost.transform.position) > 100f);
            Assert.Contains(saved.RecordedTab, f => Vector3.Distance(f.position, ghost.transform.position) < 5f);

            g.Do("drive 55", "press Submit", "wait 1");
            var board = Show("RaceBoardPanel");
            // The Ghost row lists the recorded car and its best lap.
            int row = System.Array.IndexOf(board, "Ghost");
            Assert.Equal(new[] { "Ghost", Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.CarName.polonez"), Time(record.BestLapTime) }, board.Skip(row).Take(3));
        }
    }

    [Fact]
    public void ATrackWithoutACutsceneStartsTheRaceAtOnce()
    {
        using var g = new TestGame();
        g.RunToStartPanel();
        RaceStart.Execute("race TimeAttackMode 1 0".Split(' '), TextWriter.Null);
        // DestroyImmediate removes the object at once. Clearing GameState's reference as well
        // makes the race start as on a track that never had a cutscene.
        Object.DestroyImmediate(GameObject.Find("CutsceneManager"));
        State.cutsceneManager = null;
        // Two and a half seconds after Submit, with no cutscene to wait for.
        g.Do("press Submit", "wait 2.5");
        // The player's HUD is made whole (its map marks the cars) and the countdown runs.
        Assert.NotNull(Car(0).Car.MiniMapWorldObject.IconImage);
        Assert.True(State.IsCountDownStart);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void SplitScreenGivesEachPlayerHudCameraViewAndListenerAndTheirPadsRules()
    {
        using var g = Race("TimeAttackMode 1 1 3", pads: 1);
        // Viewport rects count y from the bottom. Players 0 and 1 share the top half, left and
        // right, and player 2 gets the full-width bottom half.
        var rects = new[] { new Rect(0, 0.5f, 0.5f, 0.5f), new Rect(0.5f, 0.5f, 0.5f, 0.5f), new Rect(0, 0, 1, 0.5f) };
        var rules = new[] { "inSingle_pad", "inSplitscreen_p1", "inSplitscreen_p2" };
        // Each player has its own HUD from hud_Controll, drawn by its car's camera, an audio
        // listener numbered after it, and exactly one input rule set.
        for (int p = 0; p < 3; p++)
        {
            var car = Car(p).Car;
            Assert.Same(State.hud_Controll[p], car.Hud);
            Assert.Same(car.CarCamera.Camera, car.Hud.GetComponent<Canvas>().worldCamera);
            Assert.Equal(rects[p], car.CarCamera.Camera.rect);
            Assert.Same(car.CarCamera.GetComponentInChildren<FMODUnity.StudioListener>(), State.AudioListeners[p]);
            Assert.Equal(p, State.AudioListeners[p].ListenerNumber);
            Assert.Equal(rules[p], Rewired.RewiredHost.AppliedRuleSets(p).Single().name);
        }
        // The bot finishing first ends the race for none of the players still on the road.
        g.Do("wait 60");
        // After 60 s of the players standing, the first bot has finished.
        Assert.True(Car(-1).isFinished);
        // The second word of drive picks the player. Players 0 and 1 finish, but the race is not
        // ending while player 2 still drives.
        g.Do("drive 40 0", "drive 40 1");
        Assert.False(State.IsRaceEnding);
        g.Do("drive 40 2");
        Assert.True(State.IsRaceEnding);
        Assert.All(Enumerable.Range(0, 3), p => Assert.True(Car(p).isFinished));
        g.Do("press Submit", "wait 1");
        var board = Show("RaceBoardPanel");
        foreach (var name in new[] { "Player", "Player2", "Player3" })
        {
            var car = State.CarsList.Single(c => c.DriverName == name);
            // In each player's board row, the race time sits three entries after the name.
            Assert.Equal(Time(car.RaceTime), board[System.Array.IndexOf(board, name) + 3]);
        }
    }

    [Fact]
    public void TrackObjectsColourAndBoostSurfacesTutorialResetFlightCollisionsAndCarEffectsWork()
    {
        using var g = Race("TimeAttackMode 2 0", pads: 1);
        var car = Car(0).Car;
        var pad = Rewired.ReInput.players.GetPlayer(0).controllers.Joysticks[0];
        // A first time-attack race shows the tutorial's hints.
        Assert.Contains("Hold the gas", Show("PlayerHud(Clone)"));
        // The collectible gives its colour; the boost zone of that colour gives nitro.
        DriveUntil(g, () => car.IsCarUsingNitro, 10);
        Assert.Equal(2, car.ColorController.CurrentColNr);
        // All the car's neon blink animators take colour 2 as well.
        Assert.Equal(new[] { 2, 2, 2, 2 }, car.GetComponentsInChildren<NeonInstance>().Select(n => n.BlinkingAnim.GetInteger("CurrentColor")));
        // Wheel 2's torque is half the full torque times 1.75, compared to one decimal place. For
        // example, a full torque of 2000 gives 1750.
        Assert.Equal(car.m_FullTorqueOverAllWheels / 2 * 1.75f, car.m_WheelColliders[2].motorTorque, 1);

        // Into the barrier: the camera shakes and the pad rumbles; reset puts the car on the road.
        g.Do("hold Accelerator", "hold Steering 1");
        // Polls in 0.05 s steps for at most 2 s.
        for (int i = 0; i < 40 && Shakes(car.CarCamera, "collisionShakePreset") == 0; i++)
        {
            g.Do("wait 0.05");
        }
        // Exactly one collision shake, so the hit did not shake the camera twice.
        Assert.Equal(1, Shakes(car.CarCamera, "collisionShakePreset"));
        Assert.True(pad.GetVibration(0) > 0f);
        g.Do("release Steering", "release Accelerator", "wait 1", "press Reset", "wait 1");
        var road = car.ProgressTracker.LastPoint;
        // Only horizontal distance counts, since the car's own height is used for the road point.
        // A dot product above 0.99 means it faces within about 8 degrees of the road's direction.
        Assert.True(Vector3.Distance(new Vector3(road.position.x, car.transform.position.y, road.position.z), car.transform.position) < 0.5f);
        Assert.True(Vector3.Dot(car.transform.forward, road.direction) > 0.99f);

        // The ice patch lowers grip and drag until the car leaves it.
        DriveUntil(g, () => car.DragSettedOutside != 1f, 30);
        Assert.Equal(0.5f, car.DragSettedOutside);
        Assert.Equal(0.3f, car.SidewaySlippSettedOutside_Front);
        DriveUntil(g, () => car.DragSettedOutside == 1f, 3);

        // Off the ramp the car flies, and its landing shakes the camera and rumbles the pad.
        var flight = car.GetComponent<FlightScript>();
        // Landing shakes counted before the jump, so only the new one is compared.
        int landings = Shakes(car.CarCamera, "landingShakePreset");
        DriveUntil(g, () => flight.IsFlying, 5);
        // One more step lets the engine sound take up the flight state before the parameter is
        // read.
        g.Do("wait 0.05");
        // In the air the engine sound takes its "Air" part; the pedal drives the carburettor depth.
        Kit.Get<FMOD.Studio.EventInstance>(car.GetComponent<CarEngine>(), "engine").getParameterByName("Air", out float air);
        Assert.Equal(1f, air);
        DriveUntil(g, () => !flight.IsFlying, 3);
        // Landing adds exactly one landing shake and runs the pad's second motor.
        Assert.Equal(landings + 1, Shakes(car.CarCamera, "landingShakePreset"));
        Assert.True(pad.GetVibration(1) > 0f);

        // The car's effects: speed lines at speed, the brake trails while braking.
        var lines = car.GetComponentInChildren<SpeedLinesFxControler>().GetComponent<ParticleSystem>();
        var trails = car.GetComponentsInChildren<TrailRenderer>();
        DriveUntil(g, () => lines.isEmitting, 10);
        // Once the speed lines show, the speed is above 70 and both brake trails are off.
        Assert.True(car.CurrentSpeed > 70f && trails.Length == 2 && !trails.Any(t => t.enabled));
        g.Do("hold Brake", "wait 0.2");
        Assert.True(trails.All(t => t.enabled));
    }

    [Fact]
    public void ABoostZoneThatRefusedACarsColourGivesItNitroWhenItComesBackInThatColour()
    {
        // Two player cars and no bots.
        using var g = Race("TimeAttackMode 2 0 2");
        var first = Car(0).Car;
        var second = Car(1).Car;
        // The first car takes the collectible's colour; the second passes the spent collectible and
        // crosses the boost zone in its own colour, which the zone refuses.
        DriveUntil(g, () => first.ColorController.CurrentColNr == 2, 10);
        bool nitro = false;
        // Drives the second car until it is 0.1 into its second lap, past the boost zone, within
        // 20 s. nitro records whether it used nitro at any step on the way.
        for (float t = 0; second.ProgressTracker.Lap < 1 || second.ProgressTracker.LapProgress < 0.1f; t += 0.1f)
        {
            Assert.True(t < 20, "not past the boost zone");
            g.Do("drive 0.1 1");
            nitro |= second.IsCarUsingNitro;
        }
        Assert.False(nitro);
        // The second car is still in its own colour 0, so the zone refused it.
        Assert.Equal(0, second.ColorController.CurrentColNr);
        // A lap on it takes the colour and the zone gives it nitro.
        for (float t = 0; !second.IsCarUsingNitro; t += 0.1f)
        {
            Assert.True(t < 40, "no nitro on the second lap");
            g.Do("drive 0.1 1");
        }
        // Nitro came on the second lap, after the car had taken colour 2.
        Assert.Equal((2, 2), (second.CurrentLap, second.ColorController.CurrentColNr));
    }

    [Fact]
    public void AResetCarStaysImmuneWhileAnotherIsCloseAndAnEliminatedOneForGood()
    {
        int car = LayerMask.NameToLayer("Car"), notCollide = LayerMask.NameToLayer("CarNotCollide");
        using (var g = Race("TimeAttackMode 2 0 2"))
        {
            // The layer of the first filtered collider's object shows whether the car collides or
            // is immune.
            var body = Car(0).Car.resetScript.filtredCollidersTab[0].gameObject;
            // Put back on the road beside the second car, the first stays immune until that one
            // drives off.
            g.Do("press Reset", "wait 7");
            // Seven seconds after the reset the first car is still immune, because the second car
            // stands close by.
            Assert.Equal(notCollide, body.layer);
            // The second car drives off for 2 s, and within a second the first collides again.
            g.Do("drive 2 1", "wait 1");
            Assert.Equal(car, body.layer);
        }
        using (var g = Race("LastManStand 2 1"))
        {
            var player = Car(0);
            // Reset as often as the key allows until the bot's lap eliminates it (so within a
            // reset's immunity): the elimination's immunity outlasts the reset's.
            for (int i = 0; i < 200 && player.IsAlive; i++)
            {
                g.Do("press Reset", "wait 0.5");
            }
            Assert.False(player.IsAlive);
            // Ten seconds on, long after a reset's immunity would have run out, the eliminated car
            // is still immune.
            g.Do("wait 10");
            Assert.Equal(notCollide, player.Car.resetScript.filtredCollidersTab[0].gameObject.layer);
            // The body also wears the material named Immune.
            Assert.Equal("Immune", player.Car.resetScript.filtredCollidersTab[0].GetComponent<MeshRenderer>().sharedMaterial.name);
        }
    }

    [Fact]
    public void CameraSwitchCyclesTheCarViewsAndCameraBackLooksBack()
    {
        using var g = Race("TimeAttackMode 1 0");
        var camera = Car(0).Car.CarCamera;
        var views = Car(0).Car.CameraPositions;
        // The list starts with the mode before any switch.
        var modes = new System.Collections.Generic.List<int> { camera.currentCameraMode };
        for (int i = 0; i < 4; i++)
        {
            g.Do("press CameraSwitch");
            modes.Add(camera.currentCameraMode);
            // Each view moves the camera rig's grandparent to that view's z position.
            Assert.Equal(views[camera.currentCameraMode].localPosition.z, camera.Camera.transform.parent.parent.localPosition.z);
        }
        // Switching starts from mode 3 and cycles 4, 1, 2, 3, never reaching mode 0.
        Assert.Equal(new[] { 3, 4, 1, 2, 3 }, modes);
        g.Do("hold CameraBack", "wait 0.1");
        // Holding CameraBack selects view 0. Releasing it restores the mode before, 3.
        Assert.Equal(0, camera.currentCameraMode);
        Assert.Equal(views[0].localPosition.z, camera.Camera.transform.parent.parent.localPosition.z);
        g.Do("release CameraBack", "wait 0.1");
        Assert.Equal(3, camera.currentCameraMode);
    }

    [Fact]
    public void MiniMapIconsFollowTheCarsAndTheNeonClockShowsTheLapTime()
    {
        using var g = Race("TimeAttackMode 2 1");
        g.Do("drive 3");
        var car = Car(0).Car;
        // The map's world is the minimap plane (its larger side spans the 200-unit map), origin at
        // the map's corner; the player's own icon stays at the centre.
        Vector2 OnMap(Vector3 p) => new Vector2(p.x, p.z) * (200f / (2 * TrackScenes.Centre.x)) - new Vector2(100, 100);
        foreach (var c in State.CarsList)
        {
            var icon = (RectTransform)c.Car.MiniMapWorldObject.IconImage.transform.parent;
            // Every car's icon, including the bot's, sits within 0.01 of its mapped position.
            Assert.True(Vector2.Distance(OnMap(c.Car.transform.position), icon.anchoredPosition) < 0.01f);
        }
        var mine = car.MiniMapWorldObject.IconImage.transform.parent;
        // The map background moves opposite to the player's icon, which keeps the player at the
        // centre.
        Assert.Equal(-mine.localPosition, Kit.Get<RectTransform>(car.Hud.Minimap, "mapBG").localPosition);

        var clock = GameObject.Find("NeonClock").GetComponent<NeonClockController>();
        var segments = Kit.Get<MeshRenderer[]>(clock, "segments");
        // Drives until the clock has the car in its zone, for at most 30 s.
        DriveUntil(g, () => Kit.Get<bool>(clock, "isCarIn"), 30);
        int ticks = 0, wrong = 0;
        System.Action<float> check = dt =>
        {
            float t = car.CurrentLapTime;
            // Two digits of minutes, two of seconds, then three of milliseconds. For example,
            // 75.4321 s gives 01, 15 and 432, which is 0115432.
            string lap = ((int)(t / 60)).ToString("00") + ((int)t % 60).ToString("00") + Mathf.FloorToInt(1000 * t % 1000).ToString("000");
            ticks++;
            // The names of the segments' emission textures, joined in order, must spell the lap
            // time.
            wrong += string.Concat(segments.Select(r => r.material.GetTexture("_EmissionMap").name)) == lap ? 0 : 1;
        };
        // The handler is attached only for the 0.8 s drive and then detached, so it does not
        // outlive the test. Ticks every fifth of a second give about four checks, and at least
        // three are required.
        SGP.TickingMachine.OneFifthSecTick += check;
        g.Do("drive 0.8");
        SGP.TickingMachine.OneFifthSecTick -= check;
        Assert.True(ticks >= 3);
        Assert.Equal(0, wrong);
    }

    /// <summary>
    /// The names of the player's applied rule sets, joined with commas, for comparison as one
    /// string.
    /// </summary>
    static string Rules(int player) => string.Join(",", Rewired.RewiredHost.AppliedRuleSets(player).Select(r => r.name));

    [Fact]
    public void APulledPadPausesTheRaceWithItsPlayersPanelAndAPluggedOneRebuildsTheRules()
    {
        using var g = Race("TimeAttackMode 2 1", pads: 1);
        Assert.Equal(LevelParameters.SteeringControllerEnum.XboxLikePad, LevelParameters.SelectedController);
        Assert.Equal("inSingle_pad", Rules(0));
        g.Do("drive 5");
        var car = Car(0).Car;
        var bot = Car(-1).Car;
        // Unplugs the first pad in the middle of the race.
        RaceStart.Pull(0);
        g.Do("wait 0.5");
        // After 0.5 s the pause has set in. For the next 2 s neither car moves and GlobalTime
        // stands still.
        Vector3 carAt = car.transform.position, botAt = bot.transform.position;
        float time = State.GlobalTime;
        g.Do("wait 2");
        Assert.Equal(carAt, car.transform.position);
        Assert.Equal(botAt, bot.transform.position);
        Assert.Equal(time, State.GlobalTime);
        Assert.Contains("Controller disconnected - press Pause", Show("PlayerHud(Clone)"));
        // The player falls back to keyboard rules and the keyboard controller.
        Assert.Equal("inSingle_keyboard_p1", Rules(0));
        Assert.Equal(LevelParameters.SteeringControllerEnum.Keyboard, LevelParameters.SelectedController);

        // Pause closes the panel for the pause menu; a pad plugged in counts once the race resumes.
        g.Do("press Pause");
        Assert.DoesNotContain("Controller disconnected - press Pause", Show("PlayerHud(Clone)"));
        Assert.Contains("PAUSE", Show("PauseMenu"));
        // The pad is plugged in while the pause menu is open. After resuming, the pad rules come
        // back and the race moves on.
        RaceStart.Plug(0);
        g.Do("press Pause", "drive 1");
        Assert.Equal("inSingle_pad", Rules(0));
        Assert.Equal(LevelParameters.SteeringControllerEnum.XboxLikePad, LevelParameters.SelectedController);
        Assert.True(State.GlobalTime > time);
        Assert.NotEqual(carAt, car.transform.position);
    }

    [Fact]
    public void AnAutoDemoRaceConditionRunsBotsOnlyWithTheDemoCarOnThePlayersHudAndCamera()
    {
        using var g = Race("challenge 1 demo");
        Assert.IsType<AutoDemoMode>(State.CurrentMode);
        // The car count equals the condition's Bots, so no player car is fielded.
        Assert.Equal(SceneManagment.instance.Challange_RaceContionTab[1].Bots, State.CarsList.Count);
        var demo = State.CarsList.Single(c => c.CarOwner == -3);
        // Every car, the demo car included, has a negative owner and an AI driver.
        Assert.True(State.CarsList.All(c => c.CarOwner < 0 && c.Car.CarAi != null));
        Assert.Same(State.hud_Controll[0], demo.Car.Hud);
        // The first HUD and the camera's AutoCam are given to the demo car.
        Assert.Same(demo.Car.transform, demo.Car.CarCamera.AutoCam.Target);
        // After 45 s the demo car is on lap 2, and its HUD shows that lap, its best lap and its
        // position.
        g.Do("wait 45");
        Assert.Equal(2, demo.Car.CurrentLap);
        Assert.Equal("2/" + State.MaxLaps, Kit.Get<UnityEngine.UI.Text>(demo.Car.Hud, "lapsText").text);
        Assert.Equal(Time(demo.BestLapTime), Kit.Get<UnityEngine.UI.Text>(demo.Car.Hud, "bestLapTimerText").text);
        Assert.Equal(demo.Car.CurrentPlayerRacePosition.ToString(), Kit.Get<UnityEngine.UI.Text>(demo.Car.Hud, "positionText").text);
    }

    [Fact]
    public void AGrandPrixRaceWithBossCarsFieldsThemAndAChallengeItsOwnRivals()
    {
        using (var g = Race("gp 19"))
        {
            // Boss car prefab IDs of Grand Prix condition 19. Every bot fielded must be one of
            // them.
            var bosses = SceneManagment.instance.GrandPrix_RaceContionTab[19].BossCars;
            var bots = State.CarsList.Where(c => c.CarOwner == -1).ToList();
            Assert.Equal(SceneManagment.instance.GrandPrix_RaceContionTab[19].Bots, bots.Count);
            Assert.All(bots, b => Assert.Contains(b.Car.PrefabID, bosses));
        }
        // After F3 the next start's menu stands on the last Grand Prix race.
        string folder;
        using (var g = new TestGame())
        {
            folder = g.SaveFolder;
            g.RunToStartPanel();
            // F3 is pressed in the menu after Submit.
            g.Do("press Submit", "wait 0.3", "key F3", "wait 0.3");
        }
        using (var g = Race("challenge 1", folder))
        {
            // The challenge race still carries Grand Prix race index 19, and its bots come from
            // the challenge's own rival list.
            Assert.Equal(19, State.CurrentGPRaceIndex);
            var rivals = SceneManagment.instance.Challange_RaceContionTab[1].EnemyCarsNumbersTab;
            Assert.All(State.CarsList.Where(c => c.CarOwner == -1), b => Assert.Contains(b.Car.PrefabID, rivals));
        }
    }
}
