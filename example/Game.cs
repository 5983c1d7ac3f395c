// The host's part: registers the build's scenes, makes the prefabs and starts the first scene.
using UnityEngine;

namespace GameHost
{
    public static class Game
    {
        public const int BootSceneIndex = 0;
        public const int MainMenuSceneIndex = 1;

        public static void Boot(string persistentDataPath)
        {
            Host.Reset();
            Host.PersistentDataPath = persistentDataPath;
            Host.RegisterScene(BootSceneIndex, "Scenes/Boot", BootScene.Build);
            Host.RegisterScene(MainMenuSceneIndex, "Scenes/MainMenu", MainMenuScene.Build);
            TrackScenes.Register();
            Prefabs.Build();
            Host.Start(BootSceneIndex);
        }

        // Quitting the player destroys every object, so OnDestroy handlers (the save) run.
        public static void Quit()
        {
            Host.Reset();
        }
    }
}
