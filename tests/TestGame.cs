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

    // The active texts under that object, a line each (what the example's `show` prints).
    public static string[] Show(string name)
    {
        var output = new StringWriter();
        Commands.Show(name, output);
        return output.ToString().Split('\n', StringSplitOptions.RemoveEmptyEntries).Select(l => l.TrimEnd('\r')).ToArray();
    }

    public static string[] Times(int n, string[] commands) => Enumerable.Repeat(commands, n).SelectMany(c => c).ToArray();

    // Boots to the start panel, plugs pads into the first players' hands, starts a race with the
    // example's `race` command and confirms the loading screen; returns at the green light
    // (loading 2 s, intro 3 s, countdown 4 s).
    public static TestGame Race(string race, string folder = null, int pads = 0)
    {
        var g = new TestGame(folder);
        g.RunToStartPanel();
        for (int p = 0; p < pads; p++)
        {
            RaceStart.Plug(p);
        }
        if (!RaceStart.Execute(("race " + race).Split(' '), TextWriter.Null))
        {
            throw new ArgumentException("Not a race: " + race);
        }
        g.Do("press Submit", "wait 9.5");
        return g;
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
