// The host's part: the boot scene (build index 0) with the managers the game's scripts expect.
using System.Collections.Generic;
using FMODUnity;
using SGP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WeldaVan.Application;
using static GameHost.Kit;

namespace GameHost
{
    /// <summary>
    /// Builds the boot scene's objects in code; Game.Boot registers Build for build index 0, so it
    /// runs when that scene starts.
    /// </summary>
    public static class BootScene
    {
        /// <summary>
        /// Written into the profile component's private _profileFilename field in Build; being
        /// public and const, other code can name the same save file.
        /// </summary>
        public const string ProfileFileName = "Profile.sav";

        /// <summary>
        /// Ten names read as TrackNames[v / 2], so variants 0 and 1 are "Beach" and 18 and 19 are
        /// "Mountain"; the GYM branch in BuildSceneManagment keeps that variant from indexing here.
        /// </summary>
        static readonly string[] TrackNames = { "Beach", "Marshland", "Green Hills", "Kosmodrom", "Fiords", "Spiral", "Underground", "Port", "Lake", "Mountain" };
        /// <summary>
        /// One entry per car, 21 in all; its Length sizes LevelParameters.CarStatsTab, so car ID i
        /// gets country CarCountries[i].
        /// </summary>
        static readonly string[] CarCountries = { "PL", "PL", "PL", "PL", "PL", "RO", "BG", "PL", "BG", "CS", "CS", "CS", "CS", "DDR", "DDR", "DDR", "DDR", "SU", "SU", "SU", "SU" };
        /// <summary>
        /// Each station gets four songs in BuildRadio, and its name also forms the songs' event
        /// paths.
        /// </summary>
        static readonly string[] Stations = { "Neon FM", "Retro Wave", "Asphalt Radio", "Night Drive" };

        // Made in the order their Awake needs: SceneManagment and the profile before LevelParameters
        // (its Awake inits the profile and builds the save, sized from SceneManagment), SceneManagment
        // before the loading screen, the event system before any UI.
        public static void Build()
        {
            // The returned object is kept because BuildLoadingScreen reads its GlobalTrackVariants
            // to make one background per variant.
            var sm = BuildSceneManagment();
            // The file name goes in through Kit.Set, which finds the field by reflection whatever
            // its access, and it is set right after the component is added.
            Set(Add<MELMERENPlayerProfile>("PlayerProfile"), "_profileFilename", ProfileFileName);
            // Commands.Act mirrors Submit, Cancel, Horizontal and Vertical into the engine's axes
            // and buttons, and the StandaloneInputModule added next is what turns those into UI
            // navigation.
            var events = Add<EventSystem>("EventSystem");
            events.gameObject.AddComponent<StandaloneInputModule>();
            Add<TickingMachine>("TickingMachine");
            BuildRadio();
            Add<AudioSettingsSetter>("AudioSettingsSetter");
            BuildLevelParameters();
            Add<AchievementsManager>("AchievementsManager");
            Add<PlayfabUserSession>("PlayfabUserSession");
            // Needs sm: it writes each variant's LoadingScreen object back into
            // sm.GlobalTrackVariants.
            var loading = BuildLoadingScreen(sm);

            var manager = Add<MELMERENSceneManager>("SceneManager");
            // StartupConfiguration is a ScriptableObject (CreateInstance<T> requires it), so it is
            // made in memory rather than loaded; its single entry loads "Scenes/MainMenu", the
            // path Game.Boot registers for build index 1, and makes it the active scene.
            var startup = ScriptableObject.CreateInstance<StartupConfiguration>();
            startup.ScenesToLoad = new List<StartupConfiguration.StartupScene>
            {
                new StartupConfiguration.StartupScene { ScenePath = "Scenes/MainMenu", MakeActive = true }
            };
            Set(manager, "_startupConfiguration", startup);
            Set(manager, "_loadingScreen", loading);
            // Runs last so that every component built above is on the scene's roots when Kit fills
            // the serialised fields still left null.
            Deserialise(Game.BootSceneIndex);
        }

        static SceneManagment BuildSceneManagment()
        {
            var sm = Add<SceneManagment>("SceneManagment");
            // Variants 0 to 20 are made by casting the loop index to VariantsEnum.
            var variants = new SceneManagment.Variant[21];
            for (int v = 0; v < variants.Length; v++)
            {
                var id = (SceneManagment.VariantsEnum)v;
                bool gym = id == SceneManagment.VariantsEnum.GYM;
                // Worked case v = 7: Track_ID 3, Variant_ID 1, TrackName "Kosmodrom", My_Name
                // "Variant B", headlights on; Game gives TrackSceneID 2 + 7 / 2 = 5 and SceneID 13
                // + 7 = 20.
                variants[v] = new SceneManagment.Variant
                {
                    TrackSceneID = Game.TrackSceneIndex(id),
                    SceneID = Game.LogicSceneIndex(id),
                    // The GYM (tutorial) keeps its records in slot 0 of the save's track table,
                    // which holds MaxTracksNumber tracks of MaxTrackVariantsNumber variants.
                    Track_ID = gym ? 0 : v / 2,
                    Variant_ID = gym ? 0 : v % 2,
                    TrackName = gym ? "Gym" : TrackNames[v / 2],
                    My_Name = gym ? "Training" : (v % 2 == 0 ? "Variant A" : "Variant B"),
                    Description = "Track." + id + ".Description",
                    TurnOnHeadlights = !gym && v % 2 == 1,
                };
            }
            sm.GlobalTrackVariants = variants;

            // The Grand Prix: one race a variant, each unlocking the next.
            var gp = new SceneManagment.RaceCondition[20];
            for (int j = 0; j < gp.Length; j++)
            {
                // Laps rise by one every seven races: j 0 to 6 run 3 laps, 7 to 13 run 4, and 14
                // to 19 run 5.
                int laps = 3 + j / 7;
                // Race j runs on variant j. Bots grow by one every three races up to
                // LevelParameters.maxBots. Every fourth race (j = 3, 7, 11, 15, 19) is
                // LastManStand, and only the last has boss cars 20 and 15. Odd races unlock car 3
                // + j / 2 (j = 1 gives 3, j = 19 gives 12). For j = 19 the medal times are 5 × 55
                // = 275, 300 and 330.
                gp[j] = new SceneManagment.RaceCondition
                {
                    RaceName = "Grand Prix " + (j + 1),
                    Laps = laps,
                    Bots = System.Math.Min(3 + j / 3, LevelParameters.maxBots),
                    BossCars = j == gp.Length - 1 ? new[] { 20, 15 } : new int[0],
                    GameMode = j % 4 == 3 ? LevelParameters.RaceModeEnum.LastManStand : LevelParameters.RaceModeEnum.TimeAttackMode,
                    My_Variant = (SceneManagment.VariantsEnum)j,
                    CarToUnlock_ID = j % 2 == 1 ? 3 + j / 2 : -1,
                    // Paid for the stars held (GameState.EarnTheMoney): MoneyToEarn3 for three.
                    MoneyToEarn1 = 300 + 30 * j,
                    MoneyToEarn2 = 600 + 60 * j,
                    MoneyToEarn3 = 1000 + 100 * j,
                    RaceToUnlock_ID = j < gp.Length - 1 ? j + 1 : -1,
                    EnemyCarsNumbersTab = new int[0],
                    TimeforGold = laps * 55f,
                    TimeforSilver = laps * 60f,
                    TimeforBrown = laps * 66f,
                    RequaredCar = -1,
                };
            }
            // The RaceToUnlock_ID links chain race 0 through race 19; the last race unlocks
            // nothing (-1).
            sm.GrandPrix_RaceContionTab = gp;

            // The challenges (LevelParameters.MaxChallenges): a required car on a variant, stars
            // for the best lap.
            var ch = new SceneManagment.RaceCondition[LevelParameters.MaxChallenges];
            for (int i = 0; i < ch.Length; i++)
            {
                // The required car steps by five IDs a challenge, wrapping at MaxCarsNumber; i = 0
                // asks for car 2.
                int car = (i * 5 + 2) % LevelParameters.MaxCarsNumber;
                // Worked cases: i = 2 is TimeAttack with 3 laps, no bots, on variant 14; i = 4 is
                // LastManStand with 3 laps and 3 bots on variant 28 % 20 = 8. Since 7 and 20 share
                // no factor, challenges 0 to 19 land on 20 different variants. The medal times
                // stay the same whatever the lap count. The rival list starts with the required
                // car itself and wraps at 21, so car 20 gives {20, 0, 1}.
                ch[i] = new SceneManagment.RaceCondition
                {
                    RaceName = "Challenge " + (i + 1),
                    // Last man standing: three laps, one rival out a lap (as the menu ties them).
                    Laps = i % 5 == 4 ? 3 : 1 + i % 3,
                    Bots = i % 5 == 4 || i % 2 == 1 ? 3 : 0,
                    BossCars = new int[0],
                    GameMode = i % 5 == 4 ? LevelParameters.RaceModeEnum.LastManStand : LevelParameters.RaceModeEnum.TimeAttackMode,
                    My_Variant = (SceneManagment.VariantsEnum)((i * 7) % 20),
                    CarToUnlock_ID = -1,
                    MoneyToEarn1 = 250 + 15 * i,
                    MoneyToEarn2 = 500 + 30 * i,
                    MoneyToEarn3 = 800 + 50 * i,
                    RaceToUnlock_ID = -1,
                    EnemyCarsNumbersTab = new[] { car, (car + 1) % 21, (car + 2) % 21 },
                    TimeforGold = 52f,
                    TimeforSilver = 57f,
                    TimeforBrown = 63f,
                    RequaredCar = car,
                };
            }
            // Challenges unlock neither races nor cars (both IDs -1); only money is paid.
            sm.Challange_RaceContionTab = ch;

            // Quick race: two slots a track (TrackDetailsPanelController reads value * 2 + variant).
            var qr = new SceneManagment.QuickCondition[20];
            // One entry for each of variants 0 to 19, with empty rival lists.
            for (int q = 0; q < qr.Length; q++)
            {
                qr[q] = new SceneManagment.QuickCondition { My_Variant = (SceneManagment.VariantsEnum)q, EnemyCarsNumbersTab = new int[0] };
            }
            sm.Quick_RaceContionTab = qr;
            // Localisation keys rather than display text, one for each of three modes.
            sm.localizedGameModeDescription = new[] { "Menu.Mode.TimeAttack.Description", "Menu.Mode.LastManStand.Description", "Menu.Mode.Ghost.Description" };

            // Bot categories from slow to fast; the player's car picks its rivals' category.
            sm.botCat1_Cars = new[] { 0, 3, 13, 16 };
            sm.botCat2_Cars = new[] { 1, 5, 11, 14 };
            sm.botCat3_Cars = new[] { 2, 17, 19, 18 };
            sm.botCat4_Cars = new[] { 4, 10, 12, 20 };
            // Together the five categories hold IDs 0 to 20 once each: four cars in categories 1
            // to 4 and five in category 5.
            sm.botCat5_Cars = new[] { 6, 7, 8, 9, 15 };
            return sm;
        }

        static void BuildLevelParameters()
        {
            var lp = Add<LevelParameters>("LevelParameters");
            // Game.Boot calls Prefabs.Build before Host.Start, so the prefab arrays already exist
            // when the boot scene is built.
            lp.CarPlayablePrefabsTab = Prefabs.PlayerCars;
            lp.BotPrefabsTab = Prefabs.BotCars;
            lp.GhostPrefabsTab = Prefabs.GhostCars;
            // Only Country is set on each entry; the other serialised fields are filled by the
            // Deserialise call at the end of Build.
            lp.CarStatsTab = new LevelParameters.CarsStats[CarCountries.Length];
            for (int i = 0; i < CarCountries.Length; i++)
            {
                lp.CarStatsTab[i] = new LevelParameters.CarsStats { Country = CarCountries[i] };
            }
        }

        // The radio with its stations; the FMOD banks' song data (title, artist, album, length)
        // is registered with the FMOD stand-in as the banks would hold it.
        static void BuildRadio()
        {
            var radio = Add<RadioController>("Radiocontroller");
            // Both event paths are private fields, written through Kit.Set.
            Set(radio, "stationChangePath", "event:/UI/RadioStationChange");
            Set(radio, "atmospherePath", "event:/Ambience/City");
            radio.RadiostationsTab = new RadioController.Radiostation[Stations.Length];
            for (int s = 0; s < Stations.Length; s++)
            {
                radio.RadiostationsTab[s] = new RadioController.Radiostation { name = Stations[s], songsTab = Songs(Stations[s], 4) };
            }
            // The menu station is kept apart from RadiostationsTab and has three songs.
            radio.MainMenuRadio = new RadioController.Radiostation { name = "Menu", songsTab = Songs("Menu", 3) };

            var canvas = Obj("RadioCanvas", radio.transform);
            canvas.AddComponent<Canvas>();
            // The banner starts inactive; the AnimatorEnabler added to it is what the radio uses
            // to show song changes, and the four empty labels under it are filled when a song
            // plays.
            var banner = Obj("SongBanner", canvas.transform, false);
            banner.AddComponent<Animator>();
            Set(radio, "MusicChangeUIAnim", banner.AddComponent<AnimatorEnabler>());
            Set(radio, "UI_SongName", Label("SongName", banner.transform, ""));
            Set(radio, "UI_Author", Label("Author", banner.transform, ""));
            Set(radio, "UI_Album", Label("Album", banner.transform, ""));
            Set(radio, "UI_RadioName", Label("RadioName", banner.transform, ""));
            // The station hint also starts inactive; the radio holds it in its InputHint field.
            var hint = Obj("RadioInputHint", canvas.transform, false);
            Label("HintText", hint.transform, "Next station");
            Set(radio, "InputHint", hint);
        }

        static RadioController.Song[] Songs(string station, int count)
        {
            var songs = new RadioController.Song[count];
            for (int i = 0; i < count; i++)
            {
                // Spaces are dropped from the station name, so "Neon FM" song 1 is
                // "event:/Music/NeonFM/Track1".
                string path = "event:/Music/" + station.Replace(" ", "") + "/Track" + (i + 1);
                RuntimeManager.SetEventUserProperty(path, "Album", station + " Vol. 1");
                RuntimeManager.SetEventUserProperty(path, "Artist", station + " Band");
                RuntimeManager.SetEventUserProperty(path, "Title", station + " Track " + (i + 1));
                // The lengths go 150, 165, 180 and 195 for songs 1 to 4.
                RuntimeManager.SetEventLength(path, 150f + 15f * i);
                // IsStreamSave is set on even indexes, which are songs 1 and 3.
                songs[i] = new RadioController.Song { IsStreamSave = i % 2 == 0, musicPath = path };
            }
            return songs;
        }

        static LoadingScreenController BuildLoadingScreen(SceneManagment sm)
        {
            var root = Obj("LoadingScreen");
            root.AddComponent<Canvas>();
            var loading = root.AddComponent<LoadingScreenController>();
            loading.AudioController = root.AddComponent<UIAudioController>();

            // Drawn by its own camera, the main camera while the next scene loads.
            var canvas = Obj("LoadingCanvas", root.transform, false);
            // The camera sits under the inactive LoadingCanvas, so it only renders once the
            // controller shows that canvas.
            Add<Camera>("LoadingCamera", canvas.transform).tag = "MainCamera";
            var backgrounds = Obj("Backgrounds", canvas.transform, false);
            // Variant must be a reference type (C# forbids assigning a member of a struct foreach
            // variable), so setting v.LoadingScreen changes the objects inside
            // sm.GlobalTrackVariants; one case is "Loading_Kosmodrom_Variant B".
            foreach (var v in sm.GlobalTrackVariants)
            {
                v.LoadingScreen = Obj("Loading_" + v.TrackName + "_" + v.My_Name, backgrounds.transform);
                Label("TrackName", v.LoadingScreen.transform, v.TrackName + " - " + v.My_Name);
            }
            var loadingText = Label("LoadingText", canvas.transform, "Loading...").gameObject;
            var getReady = Label("GetReadyText", canvas.transform, "Get ready!").gameObject;
            // "Get ready!" starts hidden, and the START button panel below is made inactive too;
            // both sit in the controller's fields for it to show.
            getReady.SetActive(false);
            var buttonPanel = Obj("LoadingButtonPanel", canvas.transform, false);
            var start = Add<Button>("ButtonStart", buttonPanel.transform);
            start.onClick.AddListener(loading.FullLoadButtonClick);
            Label("Text", start.transform, "Press START");

            // The controller's private fields are wired by name; Kit.Set throws
            // MissingFieldException if a name does not match.
            Set(loading, "canvasObject", canvas);
            Set(loading, "backgroundsObject", backgrounds);
            Set(loading, "blackCanvasObject", Obj("BlackCanvas", root.transform, false));
            Set(loading, "loadingButtonPanel", buttonPanel);
            Set(loading, "loadingText", loadingText);
            Set(loading, "getReadyText", getReady);
            Set(loading, "buttonStart", start.gameObject);
            return loading;
        }
    }
}
