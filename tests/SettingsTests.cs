// Settings (issue 5): the main menu's settings pages (GameSettingsMenu, MenuAudioSettings,
// GraphicsSettingsMenu and their ArrowValueChanger rows, LocalisationController, MenuLocalisation)
// driven with the example's commands; each setting is used at once, saved in the profile and applied
// by the next start in the same save folder. The race's pause menu holds the same pages (issue 12:
// the controls page's way back, the HUD row in a race).
using System.IO;
using System.Linq;
using Assets.SimpleLocalization;
using FMODUnity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityStandardAssets.Vehicles.Car;
using SGP;
using Xunit;
using static TestGame;

public class SettingsTests
{
    static readonly string[] Down = { "hold Vertical -1", "wait 0.05", "release Vertical", "wait 0.3" };
    static readonly string[] Left = { "hold Horizontal -1", "wait 0.05", "release Horizontal", "wait 0.3" };
    static readonly string[] Right = { "press Horizontal", "wait 0.3" };

    // Boots (in folder, when given) to the start panel, then opens the settings from the main menu.
    static TestGame Settings(string folder = null, SystemLanguage system = SystemLanguage.English)
    {
        var g = new TestGame(folder);
        Application.systemLanguage = system;
        g.RunToStartPanel();
        g.Do("press Submit", "wait 1", "click ButtonSettings", "wait 0.5");
        Assert.Equal("LanguageRow", Selected);
        return g;
    }

    static string Selected => EventSystem.current.currentSelectedGameObject?.name;

    static float Vca(string path)
    {
        RuntimeManager.GetVCA(path).getVolume(out float volume, out _);
        return volume;
    }

    [Fact]
    public void GameSettingsChangeWhatTheGameUsesAndTheNextStartAppliesThem()
    {
        string folder;
        using (var g = Settings())
        {
            folder = g.SaveFolder;
            g.Do(Down);
            g.Do(Right);
            Assert.Equal(1, LevelParameters.SelectedSpeedType);
            g.Do(Down);
            Assert.Equal("SteerGammaRow", Selected);
            g.Do(Times(2, Right));
            Assert.Equal(2.5f, LevelParameters.SteerGamma);
            // The steering speed goes up, then back to its default.
            g.Do("click SteerSpeedRight", "click SteerSpeedRight");
            Assert.Equal(27, LevelParameters.SteeringLerpAngleForSec);
            g.Do("click SteerSpeedReset");
            Assert.Equal(25, LevelParameters.SteeringLerpAngleForSec);
            g.Do("click SteerBackSpeedLeft", "click ScreenshakeRight", "click VibrationLeft");
            Assert.Equal(74, LevelParameters.SteeringLerpAngleForSecBack);
            Assert.Equal(0.4f, VibrationController.VibrationFactor);
            // The toggles are clicked as a mouse does.
            foreach (var toggle in new[] { "WindToggle", "RacingLineToggle" })
            {
                ExecuteEvents.Execute(GameObject.Find(toggle), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
            }
            Assert.False(LevelParameters.UseWindEffect);
            Assert.True(LevelParameters.UseRacingLineArrows);
            Assert.Equal(new[] { "MPH", "2.5", "25", "74", "60 %", "40 %" }, new[] { "Units", "SteerGamma", "SteerSpeed", "SteerBackSpeed", "Screenshake", "Vibration" }.Select(r => Show(r + "Row")[1]));
        }

        using var next = new TestGame(folder);
        next.RunToStartPanel();
        Assert.Equal(1, LevelParameters.SelectedSpeedType);
        Assert.Equal((2.5f, 25f, 74f), (LevelParameters.SteerGamma, LevelParameters.SteeringLerpAngleForSec, LevelParameters.SteeringLerpAngleForSecBack));
        Assert.False(LevelParameters.UseWindEffect);
        Assert.True(LevelParameters.UseRacingLineArrows);
        Assert.Equal(0.4f, VibrationController.VibrationFactor);
        Assert.Equal(60, MELMERENPlayerProfile.Profile.ScreenshakeFactor);
        Assert.Empty(next.Errors);
    }

    [Fact]
    public void VideoSettingsApplyToTheScreenAndAreKeptAfterARestart()
    {
        string folder;
        using (var g = Settings())
        {
            folder = g.SaveFolder;
            g.Do("press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
            Assert.Equal("ResolutionDropdown", Selected);
            // The list leaves out sizes under 854 wide: the current size is its sixth entry.
            Assert.Equal(new[] { "Resolution", "1920 x 1080" }, Show("ResolutionDropdown"));
            g.Do("press Submit", "wait 0.1", "press Vertical", "wait 0.1", "press Submit", "wait 0.1");
            Assert.Equal((1600, 900), (Screen.width, Screen.height));
            g.Do(Down);
            g.Do("press Submit", "wait 0.1", "press Vertical", "wait 0.1", "press Submit", "wait 0.1");
            Assert.Equal(1, QualitySettings.GetQualityLevel());
            g.Do(Times(2, Down));
            g.Do("press Submit", "wait 0.1");
            Assert.False(Screen.fullScreen);
            g.Do(Down);
            g.Do("press Submit", "wait 0.1", "press Cancel", "wait 0.5");
            Assert.Equal(MainMenuController.MainMenuPanelEnum.MainPanel, g.Menu.CurrentPanel);
        }

        using var next = Settings(folder);
        Assert.Equal((1600, 900, false), (Screen.width, Screen.height, Screen.fullScreen));
        Assert.Equal(1, QualitySettings.GetQualityLevel());
        Assert.False(MELMERENPlayerProfile.Profile.GraphicsHUD);
        next.Do("press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
        Assert.Equal(new[] { "VIDEO", "Resolution", "1600 x 900", "Quality", "Medium", "FPS limit", "60 FPS", "Fullscreen", "HUD" }, Show("VideoPage"));
    }

    [Fact]
    public void TheControlsPageLeadsBackToTheSettingsThroughItsButtonFromTheMenuAndFromThePause()
    {
        using (var g = Settings())
        {
            // Cancel is ignored on the controls page; its button (selected) leads back.
            g.Do("click ControlsButton", "wait 0.5", "press Cancel", "wait 0.5", "press Submit", "wait 0.5");
            Assert.Equal(MainMenuController.MainMenuPanelEnum.SettingsPanel, g.Menu.CurrentPanel);
        }
        using var race = Race("TimeAttackMode 1 0");
        race.Do("press Pause", "click SettingsButton", "click ControlsButton", "wait 0.3", "press Cancel", "wait 0.3", "press Submit", "wait 0.3");
        Assert.Equal("SETTINGS", Show("PauseMenu")[0]);
        race.Do("press Cancel", "wait 0.3", "click ResumeButton");
        Assert.False(TickingMachine.isPause);
    }

    [Fact]
    public void HudOffOnTheRacePauseVideoPageHidesTheRacePanel()
    {
        using var race = Race("TimeAttackMode 1 0");
        Assert.NotNull(GameObject.Find("RacePanel"));
        race.Do("press Pause", "click SettingsButton", "press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
        ExecuteEvents.Execute(GameObject.Find("HudToggle"), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        race.Do("press Cancel", "wait 0.3", "click ResumeButton", "wait 0.5");
        Assert.Null(GameObject.Find("RacePanel"));
        Assert.False(MELMERENPlayerProfile.Profile.GraphicsHUD);
    }

    [Fact]
    public void FpsLimitStepsBetweenNoLimitAnd60AndIsKeptAfterARestart()
    {
        string folder;
        using (var g = Settings())
        {
            folder = g.SaveFolder;
            g.Do("press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
            g.Do(Times(2, Down));
            Assert.Equal("FPSLimitRow", Selected);
            // Two steps down reach "no limit", a third does nothing; one up is 30.
            g.Do(Times(2, Left));
            Assert.Equal(-1, Application.targetFrameRate);
            g.Do(Left);
            Assert.Equal(new[] { "FPS limit", "No limit" }, Show("FPSLimitRow"));
            g.Do(Right);
            Assert.Equal(30, Application.targetFrameRate);
        }

        using var next = Settings(folder);
        Assert.Equal(30, Application.targetFrameRate);
        next.Do("press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
        Assert.Equal(new[] { "FPS limit", "30 FPS" }, Show("FPSLimitRow"));
    }

    [Fact]
    public void VolumesSetTheVcasAndTheNextStartAppliesThemWithTheMenuMusic()
    {
        string folder;
        var radio = (RadioController)null;
        using (var g = Settings())
        {
            folder = g.SaveFolder;
            radio = GameObject.Find("Radiocontroller").GetComponent<RadioController>();
            Assert.Equal("Menu Track 1", radio.CurrentTitle);
            g.Do("press Leaderboard", "wait 0.3");
            Assert.Equal("MasterVolumeRow", Selected);
            // The music row first: Unity's own audio stays at the master volume.
            g.Do(Down);
            g.Do(Times(4, Left));
            Assert.Equal(0.8f, Vca("vca:/Music"));
            Assert.Equal(1f, AudioListener.volume);
            g.Do("press Vertical", "wait 0.3");
            g.Do(Left);
            Assert.Equal(0.95f, Vca("vca:/Master"));
            // Master at 0 mutes the radio's song; back up it plays on.
            g.Do(Times(19, Left));
            Assert.Equal(new[] { "Master volume", "0 %" }, Show("MasterVolumeRow"));
            Assert.True(SongPaused());
            g.Do(Times(18, Right));
            Assert.False(SongPaused());
            g.Do("press Cancel", "wait 0.5");
        }

        using var next = new TestGame(folder);
        next.RunToStartPanel();
        Assert.Equal((0.9f, 0.8f, 0.9f), (Vca("vca:/Master"), Vca("vca:/Music"), AudioListener.volume));
        radio = GameObject.Find("Radiocontroller").GetComponent<RadioController>();
        next.Do("wait 200");
        Assert.StartsWith("Menu Track", radio.CurrentTitle);
        // The first song has ended and was released; only the next one is live.
        Assert.Single(RuntimeManager.LiveInstances, i =>
        {
            i.getDescription(out var description);
            description.getPath(out string path);
            return path.StartsWith("event:/Music/");
        });
        Assert.False(SongPaused());

        bool SongPaused()
        {
            var song = GameHost.Kit.Get<FMOD.Studio.EventInstance>(radio, "currentSongEvent");
            song.getPaused(out bool paused);
            return paused;
        }
    }

    [Fact]
    public void MenuAndKeyTextsFollowTheLanguageAndTheChoiceSurvivesARestart()
    {
        string folder;
        // No saved choice: the system's language (Polish) for the menu texts and the key texts alike.
        using (var g = Settings(system: SystemLanguage.Polish))
        {
            folder = g.SaveFolder;
            Assert.Equal(new[] { "USTAWIENIA", "GRA", "Język", "Polish" }, Show("SettingsPanel").Take(4));
            Assert.Equal(2, MELMERENPlayerProfile.Profile.CurrentLanguageId);
            // The row wraps from the last language to the first; key texts follow at once.
            g.Do(Right);
            Assert.Equal("English", LocalizationManager.Language);
            g.Do(Right);
            Assert.Equal(new[] { "Język", "German" }, Show("LanguageRow"));
            g.Do("press Leaderboard", "wait 0.3", "press Leaderboard", "wait 0.3");
            // The menu texts change with the next load of the menu.
            Assert.Equal(new[] { "Jakość", "Hoch" }, Show("QualityDropdown"));
        }

        using var next = Settings(folder);
        Assert.Equal(new[] { "EINSTELLUNGEN", "SPIEL", "Sprache", "German" }, Show("SettingsPanel").Take(4));
        Assert.Equal("German", LocalizationManager.Language);
        Assert.Equal("Kein Limit", LocalizationManager.Localize("MainMenu.No"));
    }
}
