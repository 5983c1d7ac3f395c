// Shared by the tests: boots the game as the example does (a new process, its own save folder),
// keeps the game's log, and types the example's commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GameHost;
using UnityEngine;

public sealed class TestGame : IDisposable
{
    public readonly string SaveFolder;
    public readonly List<string> Log = new List<string>();

    // Boots at once; pass the folder of an earlier game to find its save and profile.
    public TestGame(string saveFolder = null)
    {
        SaveFolder = saveFolder ?? Directory.CreateTempSubdirectory("game-test-").FullName;
        Host.Log = (type, message) => Log.Add(type == LogType.Log ? message : type + ": " + message);
        Game.Boot(SaveFolder);
    }

    public IEnumerable<string> Errors => Log.Where(l => l.StartsWith("Error") || l.StartsWith("Exception") || l.StartsWith("Assert"));

    public MainMenuController Menu => GameObject.Find("___MenuCanvas")?.GetComponent<MainMenuController>();

    // Runs frames until the main menu's start panel shows (after the loading screen and the intro).
    public void RunToStartPanel(float limit = 20f)
    {
        for (float t = 0; !(Menu?.currentActivePanel != null && Menu.CurrentPanel == MainMenuController.MainMenuPanelEnum.PressToStartPanel); t += 1f / 60f)
        {
            if (t > limit)
            {
                throw new TimeoutException("No start panel after " + limit + " s:\n" + string.Join("\n", Log.TakeLast(20)));
            }
            Host.Step();
        }
    }

    // Types the example's commands (press, hold, release, key, click, drive, wait, show); returns what they printed.
    public string Do(params string[] commands)
    {
        var output = new StringWriter();
        Commands.Run(new StringReader(string.Join("\n", commands)), output);
        return output.ToString();
    }

    // Quits the player (objects destroyed, OnDestroy saves); the folder stays for a next TestGame.
    public void Quit()
    {
        Game.Quit();
    }

    public void Dispose()
    {
        Game.Quit();
        Host.Log = (type, message) => { };
    }
}
