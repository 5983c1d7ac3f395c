// Settings profile: MELMERENPlayerProfile over ManualSavePersistanceLayer, read back by the next
// start and applied by LevelParameters and AudioSettingsSetter; unset keys, null fallbacks, and a
// profile without a file name.
using System.Collections.Generic;
using FMODUnity;
using GameHost;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the settings profile across two starts that share a save folder. The first start shows
/// that unset keys read as null and the game's defaults apply; it then stores new values and saves.
/// The second start reads them back and checks them on LevelParameters, the screen, the quality
/// level, the FMOD master VCA and AudioListener. A second test shows that a profile without a file
/// name logs an error and removes only its component, and that a second profile removes itself and
/// leaves the first as MELMERENPlayerProfile.Profile.
/// </summary>
public class ProfileTests
{
    [Fact]
    public void SettingsSavedInTheProfileAreAppliedOnTheNextStart()
    {
        string folder;
        using (var first = new TestGame())
        {
            folder = first.SaveFolder;
            // Runs a tenth of a second so the profile loads and its settings are applied before
            // anything is read.
            Host.Run(0.1f);
            var profile = MELMERENPlayerProfile.Profile;
            // Unset keys read as null, and LevelParameters falls back to its defaults.
            Assert.Null(profile.SteeringGamma);
            Assert.Null(profile.UseWindEffect);
            Assert.Null(profile.ResolutionWidth);
            Assert.Null(profile.GraphicsHUD);
            Assert.Equal(LevelParameters.keyboardSteeringGamma, LevelParameters.SteerGamma);
            Assert.True(LevelParameters.UseWindEffect);
            Assert.Equal(60, Application.targetFrameRate);
            // AudioSettingsSetter stores full volumes when none are saved.
            Assert.Equal(100, profile.MasterVCAVolume);

            profile.SteeringGamma = 2.5f;
            profile.SpeedUnits = 1;
            profile.UseWindEffect = false;
            profile.ResolutionWidth = 1280;
            profile.ResolutionHeight = 720;
            profile.GraphicsQuality = 2;
            // Volumes are kept out of 100, so 40 reads back on the next start as 0.4 on both the
            // master VCA and AudioListener.
            profile.MasterVCAVolume = 40;
            // Assigning null stores the setter's fallback rather than clearing the key.
            profile.ScreenshakeFactor = null;
            profile.SteeringLerpAngleForSec = null;
            // Writes the file into the save folder, which the second TestGame is given so that it
            // reads the same profile.
            profile.Save();
        }

        using var second = new TestGame(folder);
        Host.Run(0.1f);
        var read = MELMERENPlayerProfile.Profile;
        Assert.Equal(2.5f, read.SteeringGamma);
        // The null stored earlier comes back as the setter's fallback of 50.
        Assert.Equal(50, read.ScreenshakeFactor);
        Assert.Equal(2.5f, LevelParameters.SteerGamma);
        Assert.Equal(0, LevelParameters.SteeringLerpAngleForSec);
        Assert.Equal(1, LevelParameters.SelectedSpeedType);
        Assert.False(LevelParameters.UseWindEffect);
        Assert.Equal((1280, 720), (Screen.width, Screen.height));
        Assert.Equal(2, QualitySettings.GetQualityLevel());
        RuntimeManager.GetVCA("vca:/Master").getVolume(out float master, out _);
        Assert.Equal(0.4f, master);
        Assert.Equal(0.4f, AudioListener.volume);
        Assert.Empty(second.Errors);
    }

    [Fact]
    public void ProfileWithoutFileNameRemovesItselfAndASecondProfileOnlyItself()
    {
        var log = new List<string>();
        Game.NewProcess();
        Host.Log = (type, message) => log.Add(message);
        var nameless = Kit.Add<MELMERENPlayerProfile>("Nameless");
        Host.Step();
        Assert.Null(MELMERENPlayerProfile.Profile);
        // Unity's == null is also true for a destroyed component, and the GameObject itself stays.
        Assert.True(nameless == null);
        Assert.NotNull(GameObject.Find("Nameless"));
        Assert.Contains("You need to provide a value to MELMERENPlayerProfile._profileFilename.", log);

        var first = Profile("First");
        var second = Profile("Second");
        Host.Step();
        Assert.Same(first, MELMERENPlayerProfile.Profile);
        Assert.True(second == null);
        Assert.Contains("Only a single instance of MELMERENPlayerProfile is allowed!", log);
        // Resets again afterwards so the surviving profile and the log sink do not carry over into
        // other tests.
        Game.NewProcess();
        Host.Log = (type, message) => { };
    }

    static MELMERENPlayerProfile Profile(string name)
    {
        // The profile is added inactive, so the file name can be set before the object is switched
        // on.
        var profile = Kit.Add<MELMERENPlayerProfile>(name, null, false);
        Kit.Set(profile, "_profileFilename", "Profile.sav");
        profile.gameObject.SetActive(true);
        return profile;
    }
}
