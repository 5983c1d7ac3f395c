// The host's part: registers the build's scenes, makes the prefabs and starts the first scene.
using System;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace GameHost
{
    public static class Game
    {
        public const int BootSceneIndex = 0;
        public const int MainMenuSceneIndex = 1;

        // The track scenes of the build ("race" registers them in TrackScenes.Register()): one
        // environment scene per track (tracks 0-9, the GYM's own at 12) and one race logic scene per
        // variant (13-33). SceneManagment's GlobalTrackVariants give these as TrackSceneID/SceneID.
        public static int TrackSceneIndex(SceneManagment.VariantsEnum variant)
        {
            return 2 + (int)variant / 2;
        }

        public static int LogicSceneIndex(SceneManagment.VariantsEnum variant)
        {
            return 13 + (int)variant;
        }

        public static void Boot(string persistentDataPath)
        {
            NewProcess();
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

        // Each start of the player is a new process: no objects, scenes, time or input, and the
        // game's static fields at their initial values (a second Boot in one process, as tests do,
        // must not see the last run's). Each type's fields are cleared and its static initializer
        // run again; types with a static constructor of their own go last, as they may register
        // with the others.
        public static void NewProcess()
        {
            Host.Reset();
            var types = typeof(LevelParameters).Assembly.GetTypes()
                .Where(t => !t.ContainsGenericParameters && !t.IsDefined(typeof(CompilerGeneratedAttribute), false))
                .OrderBy(t => (t.Attributes & TypeAttributes.BeforeFieldInit) == 0);
            foreach (var t in types)
            {
                RuntimeHelpers.RunClassConstructor(t.TypeHandle);
                foreach (var f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!f.IsLiteral && !f.IsInitOnly)
                    {
                        f.SetValue(null, f.FieldType.IsValueType ? Activator.CreateInstance(f.FieldType) : null);
                    }
                }
                if (t.TypeInitializer != null)
                {
                    // Reflection would only check that the type is initialised: the body is called.
                    var rerun = new DynamicMethod("Rerun", null, Type.EmptyTypes, t.Module, true);
                    var il = rerun.GetILGenerator();
                    il.Emit(OpCodes.Call, t.TypeInitializer);
                    il.Emit(OpCodes.Ret);
                    rerun.Invoke(null, null);
                }
            }
        }
    }
}
