// Boot: from the player's start to the main menu's start panel, and the rules it rests on: the
// scene manager's scene bookkeeping and unload callbacks, the loading screen's two endings, and
// TickingMachine's ticks and pause.
using GameHost;
using SGP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using WeldaVan.Application;
using Xunit;

public class BootTests
{
    [Fact]
    public void BootsThroughLoadingScreenAndIntroToStartPanel()
    {
        using var game = new TestGame();
        int confirmed = 0;
        string confirmedScene = null;
        MELMERENSceneManager.LoadingConfirmed += scene => { confirmed++; confirmedScene = scene.name; };

        // The first load shows only the black canvas and is confirmed without a button press.
        Host.Run(2.5f);
        Assert.Equal(1, confirmed);
        Assert.Equal("MainMenu", confirmedScene);
        Assert.Equal(Game.MainMenuSceneIndex, MELMERENSceneManager.CurrentScene);
        Assert.Equal(-1, MELMERENSceneManager.LastScene);
        Assert.NotNull(GameObject.Find("BlackCanvas"));
        Assert.Null(GameObject.Find("LoadingCanvas"));
        Assert.True(TickingMachine.isLoadingScene);

        // The intro plays for 12 s before the start panel opens.
        Assert.NotNull(GameObject.Find("Intro"));
        Host.Run(11f);
        Assert.Null(GameObject.Find("PressToStartPanel"));
        game.RunToStartPanel(2f);
        Assert.Contains("PRESS START", game.Do("show PressToStartPanel"));
        Assert.False(TickingMachine.isLoadingScene);
        Assert.Same(GameObject.Find("Radiocontroller").GetComponent<RadioController>(), game.Menu.radio);

        game.Do("press Submit");
        Assert.Equal(MainMenuController.MainMenuPanelEnum.MainPanel, game.Menu.CurrentPanel);
        Assert.NotNull(GameObject.Find("MainPanel"));
        // A fresh save starts on the starting car, with the quality the video page shows (High).
        Assert.Equal((LevelParameters.StartingCarID, 2), (LevelParameters.LastSelected_My_TunedCarID, QualitySettings.GetQualityLevel()));
        Assert.Empty(game.Errors);
    }

    [Fact]
    public void SceneManagerTracksScenesAndCallsBackAfterItsOwnUnloadsOnly()
    {
        using var game = new TestGame();
        game.RunToStartPanel();
        var oldMenu = game.Menu;
        Assert.Null(MELMERENSceneManager.LoadScene(Game.MainMenuSceneIndex));
        // Asked for again as the current scene, it stays loaded and current.
        Assert.Null(MELMERENSceneManager.LoadScene(Game.MainMenuSceneIndex, true));
        Host.Run(0.1f);
        Assert.True(oldMenu != null);
        Assert.Equal(Game.MainMenuSceneIndex, MELMERENSceneManager.CurrentScene);
        int ticks = 0, confirmed = 0;
        TickingMachine.Tick += _ => ticks++;
        MELMERENSceneManager.LoadingConfirmed += _ => confirmed++;

        // Reloading unloads the current scene first; its callback loads it again as current.
        MELMERENSceneManager.ReloadCurrentScene();
        Assert.Equal(Game.MainMenuSceneIndex, MELMERENSceneManager.LastScene);
        Assert.Equal(-1, MELMERENSceneManager.CurrentScene);
        Host.Run(0.1f);
        Assert.True(oldMenu == null);
        Assert.NotNull(game.Menu);
        Assert.Equal(Game.MainMenuSceneIndex, MELMERENSceneManager.CurrentScene);
        Assert.Contains("Loading...", game.Do("show LoadingCanvas"));
        Assert.True(TickingMachine.isLoadingScene);
        Host.Run(2.1f);
        Assert.Equal(1, confirmed);
        Assert.Equal(0, ticks);
        Assert.Null(GameObject.Find("LoadingCanvas"));
        Assert.False(TickingMachine.isLoadingScene);

        // An unload the manager did not ask for is reported and leaves its bookkeeping alone.
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneByBuildIndex(Game.MainMenuSceneIndex));
        Host.Run(0.1f);
        Assert.Contains("Error: Unexpected scene unloaded! Scene name: MainMenu", game.Log);
        Assert.Equal(Game.MainMenuSceneIndex, MELMERENSceneManager.CurrentScene);
    }

    [Fact]
    public void LoadingScreenWaitsForTheStartButtonWhenAskedTo()
    {
        using var game = new TestGame();
        game.RunToStartPanel();
        int confirmed = 0;
        MELMERENSceneManager.LoadingConfirmed += _ => confirmed++;
        // The menu's Play loads the race's scenes behind the loading screen's start button.
        RaceStart.QuickRace(LevelParameters.RaceModeEnum.TimeAttackMode, 1, 0);

        Host.Run(5f);
        Assert.Equal(0, confirmed);
        Assert.Null(GameObject.Find("LoadingText"));
        Assert.Same(GameObject.Find("ButtonStart"), EventSystem.current.currentSelectedGameObject);
        Assert.Contains("Press START", game.Do("show LoadingCanvas"));

        // The UI input module submits to the selected button; the screen closes 2 s later.
        game.Do("press Submit");
        Assert.NotNull(GameObject.Find("GetReadyText"));
        Host.Run(1.9f);
        Assert.Equal(0, confirmed);
        Host.Run(0.2f);
        Assert.Equal(1, confirmed);
        Assert.Null(GameObject.Find("LoadingCanvas"));
        Assert.False(TickingMachine.isLoadingScene);
    }

    [Fact]
    public void TickingMachineTicksAfterTheFirstConfirmedLoadAndHoldsTickInPause()
    {
        using var game = new TestGame();
        int ticks = 0, nonPause = 0, whenPause = 0, fixedTicks = 0, resumed = 0;
        bool? pauseSeen = null;
        TickingMachine.Tick += _ => ticks++;
        TickingMachine.TickNonPause += _ => nonPause++;
        TickingMachine.TickWhenPause += _ => whenPause++;
        TickingMachine.FixedTick += _ => fixedTicks++;
        TickingMachine.OnPauseGame += _ => pauseSeen = TickingMachine.isPause;
        TickingMachine.OnResumeGame += _ => resumed++;

        Host.Run(1.5f);
        Assert.Equal(0, ticks + nonPause + fixedTicks);
        Host.Run(1f);
        Assert.True(ticks > 0 && nonPause > 0 && fixedTicks > 0);

        // The pause event comes before the flag flips; in pause only the non-pause ticks run.
        TickingMachine.SetNonControllerPause();
        Assert.False(pauseSeen);
        Assert.True(TickingMachine.isPause);
        int t = ticks, n = nonPause, f = fixedTicks;
        Host.Run(1f);
        Assert.Equal(t, ticks);
        Assert.Equal(f, fixedTicks);
        Assert.True(nonPause > n && whenPause > 0);

        TickingMachine.SetNonControllerPause();
        Assert.Equal(1, resumed);
        Host.Run(0.5f);
        Assert.True(ticks > t && fixedTicks > f);
    }
}
