// Save game: the first start creates the save; what LevelParameters.SaveGameData writes comes back
// on the next start; an older save with a shorter track table is widened.
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Checks the save round trip. A TestGame on a fresh folder writes PlayerData.sav at once, with the
/// starting money and no unlocked cars. Values changed in LevelParameters and written with
/// SaveGameData come back when a second TestGame opens the folder, down to the menu car's tuning. A
/// save whose CityTrackTab is cut to six entries loads the kept values, fills the rest, and after
/// Quit is written back at MaxTracksNumber length.
/// </summary>
public class SaveGameTests
{
    [Fact]
    public void ProgressSavedByLevelParametersComesBackOnTheNextStart()
    {
        string folder;
        using (var first = new TestGame())
        {
            // No save file yet: a clean save is written at once and loaded.
            folder = first.SaveFolder;
            Assert.True(File.Exists(Path.Combine(folder, "PlayerData.sav")));
            Assert.Equal(LevelParameters.MoneyForStart, LevelParameters.Money);
            Assert.DoesNotContain(true, LevelParameters.UnlockedCars);
            first.RunToStartPanel();

            LevelParameters.Money = 12345;
            // Car 7 is unlocked, selected and tuned, and given track variant 5's best lap and
            // ghost.
            LevelParameters.UnlockedCars[7] = true;
            LevelParameters.LastSelected_My_TunedCarID = 7;
            var variant = LevelParameters.VariantsData(5);
            variant.PlayerBestLapTime = 61.25f;
            variant.GhostRecordData = new CarRecordData
            {
                BestLapTime = 61.25f, CarPrefabNr = 7, CarName = "MainMenu.CarName.ferrat",
                RecordedTab = new[] { Frame(1, 0, 2, 0.1f, 0.5f), Frame(4, 0, 8, 0.2f, 1f) }
            };
            var car = LevelParameters.PlayerOwned_CarsTuningTab(7);
            car.TuningElements[3] = 2;
            car.ElementsColor[0] = 11;
            LevelParameters.ChallengePlayerStars[4] = 3;
            LevelParameters.ChallengePlayerBestTimes[4] = 50.5f;
            LevelParameters.SaveGameData();
            Assert.Empty(first.Errors);
        }

        using var second = new TestGame(folder);
        Assert.Equal(12345, LevelParameters.Money);
        // Car 0 is unlocked on the reload as well, though only car 7 was set.
        Assert.True(LevelParameters.UnlockedCars[7] && LevelParameters.UnlockedCars[0]);
        // The last selected tuned car, 7, is the first entry of NearestRace_CarsTuningTab.
        Assert.Equal(7, LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab);
        var saved = LevelParameters.VariantsData(5);
        Assert.Equal(61.25f, saved.PlayerBestLapTime);
        Assert.Equal(new[] { 0.5f, 1f }, saved.GhostRecordData.RecordedTab.Select(f => f.timeStamp));
        // The stored position is cast back to Vector3 to compare it.
        Assert.Equal(new Vector3(4, 0, 8), (Vector3)saved.GhostRecordData.RecordedTab[1].position);
        Assert.Equal("MainMenu.CarName.ferrat", saved.GhostRecordData.CarName);
        Assert.True(LevelParameters.VariantsData(0).IsUnlocked);
        Assert.Equal(3, LevelParameters.ChallengePlayerStars[4]);
        Assert.Equal(50.5f, LevelParameters.ChallengePlayerBestTimes[4]);

        // The menu shows the saved car with its saved tuning.
        second.RunToStartPanel();
        var menuCar = second.Menu.menuQuickRaceCarsTab[7];
        Assert.True(menuCar.gameObject.activeSelf);
        // Tuning element 2 of slot 3 shows only the third of its four parts. Colour 11 of slot 0
        // becomes that slot's colour ID.
        Assert.Equal(new[] { false, false, true, false }, menuCar.VisualTuning.TuningSlots[3].Parts.Select(p => p.activeSelf));
        Assert.Equal(11, menuCar.VisualTuning.TuningSlots[0].CurrentColorID);
        Assert.Empty(second.Errors);
    }

    [Fact]
    public void OlderSaveWithAShorterTrackTableIsWidened()
    {
        string folder;
        PlayerData old;
        using (var first = new TestGame())
        {
            folder = first.SaveFolder;
            old = PlayerDataProvider.GetPlayerData();
        }
        // Keeps the first six track entries. Track 2, variant 1 is VariantsData(5), that is 2 * 2
        // + 1.
        old.CityTrackTab = old.CityTrackTab.Take(6).ToArray();
        old.CityTrackTab[2].VariantsData[1].PlayerBestLapTime = 70.5f;
        PlayerDataProvider.SavePlayerData(old);

        using var second = new TestGame(folder);
        Assert.Equal(70.5f, LevelParameters.VariantsData(5).PlayerBestLapTime);
        // Track 9, variant 1 (index 19) was not in the old save and loads with 60000.
        Assert.Equal(60000f, LevelParameters.VariantsData(19).PlayerBestLapTime);
        LevelParameters.VariantsData(19).Passed = 1;
        // Quit writes the save, so Passed set here shows up in the widened file at track 9,
        // variant 1.
        second.Quit();
        var widened = PlayerDataProvider.GetPlayerData();
        Assert.Equal(LevelParameters.MaxTracksNumber, widened.CityTrackTab.Length);
        Assert.Equal(1, widened.CityTrackTab[9].VariantsData[1].Passed);
    }

    /// <summary>
    /// A recorded frame with no rotation, for building test ghosts.
    /// </summary>
    static CarRecordFrame Frame(float x, float y, float z, float progress, float time)
    {
        return new CarRecordFrame { position = new Vector3(x, y, z), rotation = Quaternion.identity, lapProgress = progress, timeStamp = time };
    }
}
