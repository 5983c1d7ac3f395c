// Pause menu, photo mode and the race's radio (issue 5): a quick race started as the menu starts one,
// then driven with the example's commands.
using System.IO;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using GameHost;
using SGP;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

public class PauseTests
{
    static GameState State => GameObject.Find("TrackLogic").GetComponent<GameState>();

    static RadioController Radio => GameObject.Find("Radiocontroller").GetComponent<RadioController>();

    static TestGame Race()
    {
        var g = TestGame.Race("TimeAttackMode 2 2");
        g.Do("drive 3");
        return g;
    }

    static PLAYBACK_STATE Playback(Object owner, string field)
    {
        Kit.Get<EventInstance>(owner, field).getPlaybackState(out PLAYBACK_STATE state);
        return state;
    }

    // The paths of the FMOD event instances still live.
    static string[] Sounds() => RuntimeManager.LiveInstances.Select(i =>
    {
        i.getDescription(out EventDescription description);
        description.getPath(out string path);
        return path;
    }).ToArray();

    [Fact]
    public void PauseStopsTheRaceThenResumesRestartsOrQuitsToTheMenu()
    {
        using var g = Race();
        var car = State.CarsList.First(c => c.CarOwner == 0).Car;
        var smoke = car.m_WheelEffects.Select(w => w.GetComponentInChildren<ParticleSystem>()).ToArray();
        var smoking = smoke.Select(s => s.isEmitting).ToArray();
        var drone = GameObject.Find("Drone").GetComponent<Rigidbody>();
        g.Do("press Pause");
        Assert.True(TickingMachine.isPause);
        Assert.Equal(new[] { "PAUSE", "Resume", "Restart", "Back to menu", "Photo mode", "Settings" }, Show("PauseMenu"));
        float time = State.GlobalTime;
        var at = car.transform.position;
        var droneAt = drone.position;
        g.Do("wait 2");
        Assert.Equal((time, at, droneAt), (State.GlobalTime, car.transform.position, drone.position));
        Assert.True(car.M_Rigidbody.isKinematic);
        Assert.Equal(PLAYBACK_STATE.STOPPED, Playback(Radio, "atmosphereEvent"));
        var famfar = Object.FindObjectOfType<SoundtrackEmitter>(true);
        Assert.Equal(PLAYBACK_STATE.STOPPED, Playback(famfar, "atmosphereEvent"));

        // The settings open from the pause menu and Cancel comes back.
        g.Do("click SettingsButton", "wait 0.3");
        Assert.Equal("SETTINGS", Show("PauseMenu")[0]);
        g.Do("press Cancel", "wait 0.3");
        Assert.Equal("PAUSE", Show("PauseMenu")[0]);

        g.Do("click ResumeButton");
        Assert.False(TickingMachine.isPause);
        Assert.False(car.M_Rigidbody.isKinematic);
        Assert.True(car.M_Rigidbody.velocity.magnitude > 5f);
        Assert.Equal(PLAYBACK_STATE.PLAYING, Playback(Radio, "atmosphereEvent"));
        // The wheels smoke as they did before; the drone flies on along its path, kinematic.
        Assert.Equal(smoking, smoke.Select(s => s.isEmitting));
        g.Do("drive 1");
        Assert.True(State.GlobalTime > time + 0.9f);
        Assert.True(drone.isKinematic && drone.position != droneAt && drone.position.y == droneAt.y);

        var race = State;
        g.Do("press Pause", "click RestartButton");
        Assert.True(LevelParameters.WasLogicRestarted);
        g.Do("wait 3");
        Assert.NotSame(race, State);
        Assert.Equal(0f, State.GlobalTime);

        g.Do("press Pause", "click BackToMenuButton", "wait 5");
        Assert.NotNull(g.Menu);
        Assert.Null(GameObject.Find("TrackLogic"));
        Assert.False(SceneManager.GetSceneByBuildIndex(Game.TrackSceneIndex(SceneManagment.VariantsEnum.Beach_A)).isLoaded);
        // The two races' sounds went with them: no car's is left, one station change sound, and one
        // set of UI sounds per menu sound controller.
        Assert.DoesNotContain(Sounds(), p => p.StartsWith("event:/Vehicles/"));
        Assert.Single(Sounds(), "event:/UI/RadioStationChange");
        Assert.Equal(Object.FindObjectsOfType<UIAudioController>().Length, Sounds().Count(p => p == "event:/UI/Jingle_MapUnlock"));
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void PhotoModeFliesTheFreeCameraHidesTheUiSavesAShotAndReturnsToThePause()
    {
        using var g = Race();
        g.Do("press Pause", "click PhotoModeButton", "wait 0.1");
        Assert.True(State.IsPhotomode);
        Assert.Null(GameObject.Find("PauseMenu"));
        Assert.Equal(new[] { "PHOTO MODE", "unfreeze", "Slow mode" }, Show("PhotoMode"));
        var fly = Object.FindObjectOfType<FreeFlyCamera>().transform;
        var from = fly.position;
        g.Do("hold Photomode_Vertical 1", "wait 1", "release Photomode_Vertical", "wait 0.1");
        Assert.InRange(Vector3.Dot(fly.position - from, fly.forward), 0.5f, 1.5f);
        // The same second at 30 frames a second flies as far.
        from = fly.position;
        g.Do("hold Photomode_Vertical 1");
        for (int i = 0; i < 30; i++)
        {
            Host.Step(1f / 30f);
        }
        g.Do("release Photomode_Vertical", "wait 0.1");
        Assert.InRange(Vector3.Dot(fly.position - from, fly.forward), 0.5f, 1.5f);

        g.Do("press CameraBack");
        Assert.Empty(Show("PhotoMode"));
        g.Do("press CameraBack");
        Assert.Equal("PHOTO MODE", Show("PhotoMode")[0]);
        // A shot hides the UI first, then saves the picture.
        g.Do("press NextRadiostation");
        Assert.Empty(Show("PhotoMode"));
        Assert.Single(Directory.GetFiles(g.SaveFolder, "Screenshot_*.png"));

        g.Do("press CameraBack", "press Pause");
        Assert.Equal(new[] { "Quit photo mode?", "Yes", "No" }, Show("PhotoMode"));
        g.Do("click QuitYesButton");
        Assert.False(State.IsPhotomode);
        Assert.True(TickingMachine.isPause);
        Assert.Equal("PAUSE", Show("PauseMenu")[0]);

        // Quitting the game with the photo UI hidden takes photo mode's tick handler with it.
        g.Do("click PhotoModeButton", "wait 0.1", "press CameraBack");
        g.Quit();
        Assert.DoesNotContain(TickingMachine.TickNonPause?.GetInvocationList() ?? new System.Delegate[0], d => d.Target is PhotoModeManager);
        Assert.Empty(g.Errors);
    }

    [Fact]
    public void TheRadioPlaysItsStationsAndTheChosenOneIsKeptForTheNextStart()
    {
        string folder;
        using (var g = Race())
        {
            folder = g.SaveFolder;
            // No saved station yet: the race starts on the first one.
            Assert.StartsWith("Neon FM Track", Radio.CurrentTitle);
            g.Do("press NextRadiostation", "wait 0.1");
            Assert.Equal(1, Radio.CurrentRadiostation);
            Assert.Equal("Retro Wave", Show("RadioCanvas")[3]);
            g.Do("press Pause", "click BackToMenuButton", "wait 5");
            Assert.StartsWith("Menu Track", Radio.CurrentTitle);
            // The next race reads the station from the profile and writes the profile.
            Assert.True(RaceStart.Execute("race TimeAttackMode 2 2".Split(' '), TextWriter.Null));
            g.Do("press Submit", "wait 9.5");
            Assert.StartsWith("Retro Wave Track", Radio.CurrentTitle);
        }
        using (var g = new TestGame(folder))
        {
            g.RunToStartPanel();
            Assert.True(RaceStart.Execute("race TimeAttackMode 2 2".Split(' '), TextWriter.Null));
            g.Do("press Submit", "wait 9.5");
            Assert.StartsWith("Retro Wave Track", Radio.CurrentTitle);
            Assert.Equal(PLAYBACK_STATE.PLAYING, Playback(Radio, "atmosphereEvent"));
        }
    }

    [Fact]
    public void StreamSafeOnlyLeavesAStationWithoutSuchSongsSilentAndPauseHoldsTheSong()
    {
        using var g = new TestGame();
        g.RunToStartPanel();
        // A profile with the stream-safe option, and a first station with no stream-safe song.
        MELMERENPlayerProfile.Profile.UseOnlySteamsave = true;
        foreach (var song in Radio.RadiostationsTab[0].songsTab)
        {
            song.IsStreamSave = false;
        }
        Assert.True(RaceStart.Execute("race TimeAttackMode 2 2".Split(' '), TextWriter.Null));
        g.Do("press Submit", "wait 9.5", "drive 3");
        Assert.StartsWith("Menu Track", Radio.CurrentTitle);
        g.Do("press NextRadiostation", "wait 0.1");
        Assert.Contains(Radio.CurrentTitle, new[] { "Retro Wave Track 1", "Retro Wave Track 3" });

        // Pause holds the song and the station; a second Pause plays on and the station changes again.
        Radio.Pause();
        Assert.True(SongPaused());
        g.Do("press NextRadiostation", "wait 0.1");
        Assert.Equal(1, Radio.CurrentRadiostation);
        Radio.Pause();
        Assert.False(SongPaused());
        g.Do("press NextRadiostation", "wait 0.1");
        Assert.Equal(2, Radio.CurrentRadiostation);
        Assert.Empty(g.Errors);

        static bool SongPaused()
        {
            Kit.Get<EventInstance>(Radio, "currentSongEvent").getPaused(out bool paused);
            return paused;
        }
    }
}
