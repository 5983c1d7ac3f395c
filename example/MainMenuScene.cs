// The host's part: the main menu scene with what the menu's scripts look up.
using Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using static GameHost.Kit;

namespace GameHost
{
    /// <summary>
    /// Builds the main menu scene's object tree in one pass: first the Grand Prix board and the
    /// showroom cars, then the Cinemachine camera rig, the track select switch, and the menu canvas
    /// whose MainMenuController collects the other pieces through its fields. Panel creates each
    /// menu panel and registers it under a MainMenuController field. The builders in MenuPanels,
    /// MenuQuickRace, MenuGarage and MenuProgress later fetch those panels by the same field names,
    /// so they must run after the panels exist. BuildMenuCars and MenuCar give both the showroom
    /// cars and the menu's car prefabs their tuning cameras. The city map is built last, just
    /// before Deserialise runs with Game.MainMenuSceneIndex.
    /// </summary>
    public static class MainMenuScene
    {
        // Objects before the menu cameras: the start screen camera is the last one enabled, so it is
        // the live one when the intro ends (MenuCameraSwitch.SetStartPosCam switches from the live one).
        public static void Build()
        {
            // The returned folder becomes menu.CanvasFolder and the cars array becomes
            // menu.menuQuickRaceCarsTab, which MenuGarage.Build turns into the car browser's
            // transforms.
            var canvasFolder = BuildGrandPrixBoard();
            var cars = BuildMenuCars();

            var rig = Obj("MenuCameras");
            // CinemachineBrain blends whichever virtual camera is live onto the Camera on its own
            // object, so both components sit on MainCamera.
            var brain = Add<CinemachineBrain>("MainCamera", rig.transform);
            brain.gameObject.AddComponent<Camera>();
            // MenuCameraSwitch cuts to a race's camera DefaultBlendTime (0.5 s) after the table blend.
            brain.m_DefaultBlend = new CinemachineBlendDefinition(CinemachineBlendDefinition.Style.EaseInOut, 0.5f);
            // Created inactive (third argument false), so only the start screen camera is enabled
            // among these three; MenuCameraSwitch reaches all three through the transforms set
            // below.
            var mainCam = Add<CinemachineVirtualCamera>("MainMenuCam", rig.transform, false);
            var tableCam = Add<CinemachineVirtualCamera>("MapTableCam", rig.transform, false);
            var startCam = Add<CinemachineVirtualCamera>("StartScreenCam", rig.transform);

            // TrackSelect holds the brain and the three menu camera transforms, and its two arrow
            // Images are children of its own object; the menu later gets this object as
            // trackSelectGO.
            var trackSelect = Add<MenuCameraSwitch>("TrackSelect");
            Set(trackSelect, "MainCam", brain);
            Set(trackSelect, "startScreenCameraTransform", startCam.transform);
            Set(trackSelect, "mainMenuCameraTransform", mainCam.transform);
            Set(trackSelect, "mapTableMenuCameraTransform", tableCam.transform);
            Set(trackSelect, "LeftArrow", Add<Image>("LeftArrow", trackSelect.transform));
            Set(trackSelect, "RightArrow", Add<Image>("RightArrow", trackSelect.transform));
            // Created inactive; its MenuCameraScript is the car browser that MenuGarage.Build
            // fills with the showroom's cars, names and stat texts.
            var carSelect = Obj("CarSelectQuickRace", null, false);
            var browser = carSelect.AddComponent<MenuCameraScript>();
            var carSelectCamera = Add<CinemachineVirtualCamera>("CarSelectCamera").gameObject;

            var canvas = Obj("___MenuCanvas");
            canvas.AddComponent<Canvas>();
            // MainMenuController sits on the canvas object, so every panel that Panel parents
            // under menu.transform is also a child of this Canvas.
            var menu = canvas.AddComponent<MainMenuController>();
            menu.AudioController = canvas.AddComponent<UIAudioController>();
            menu.CanvasFolder = canvasFolder;
            menu.menuQuickRaceCarsTab = cars;
            // One prefab per showroom place, with the same ids: MenuCar(id, null) builds the car
            // at the scene root with CarID = id, and then it is deserialised and made a prefab.
            // With three places, indexes 0, 1 and 2 hold CarIDs 0, 1 and 2.
            menu.menuCarsPrefabsTab = new GameObject[cars.Length];
            for (int id = 0; id < cars.Length; id++)
            {
                menu.menuCarsPrefabsTab[id] = MenuCar(id, null).gameObject;
                Deserialise(menu.menuCarsPrefabsTab[id]);
                Host.MakePrefab(menu.menuCarsPrefabsTab[id]);
            }
            // Localisation keys in the same order as MenuQuickRace.ModeIcons, which creates the
            // TimeAttack icon first and the LastManStand icon second.
            menu.RaceModeNames = new[] { "MainMenu.RaceMode.TimeAttack", "MainMenu.RaceMode.LastManStand" };
            Set(menu, "carSelectQuickRaceGO", carSelect);
            Set(menu, "carSelectCameraGO", carSelectCamera);
            Set(menu, "trackSelectGO", trackSelect.gameObject);
            Set(menu, "activateOnStartObject", Obj("Intro"));

            // The press-start panel starts inactive and the main panel starts active;
            // MenuPanels.Build adds their buttons later through these fields.
            var start = Panel(menu, "playAtStartPanel", "PressToStartPanel", false);
            Label("PressStartText", start.transform, "PRESS START");
            var main = Panel(menu, "mainPanel", "MainPanel", true);
            // WalletValueText takes an array, and this scene fills it with a single empty label on
            // the main panel.
            Set(menu, "WalletValueText", new[] { Label("WalletValue", main.transform, "") });
            // SettingsPanel and ControlsMappingPanel get a null field, so the panel is assigned to
            // the property here instead of through Set. The settings builder receives the menu's
            // MapingControllsButton and BackToSettingsButton handlers as delegates.
            menu.SettingsPanel = Panel(menu, null, "SettingsPanel", true);
            SettingsPages.Build(menu.SettingsPanel, menu.MapingControllsButton, menu.BackToSettingsButton);
            menu.ControlsMappingPanel = Panel(menu, null, "SettingsControlsMapper", true);
            // The game ignores Cancel on the mapper: its own button leads back to the settings.
            menu.ControlsMappingPanel.FirstSelected = UIButton("ControlsBackButton", menu.ControlsMappingPanel.transform, "Back", menu.BackToSettingsButton).gameObject;
            // A panel's field name and object name can differ (QuickRace_Panel is named
            // QuickRacePanel). MenuPanels.Panel looks panels up by the field name, the first
            // string.
            Panel(menu, "quitPanel", "QuitPanel", false);
            Panel(menu, "carSelectPanel", "CarSelectPanel", false);
            Panel(menu, "GranPrix_MainPanel", "GranPrix_MainPanel", false);
            // The details controller is added here, and MenuProgress.Build later finds it with
            // GetComponent instead of creating it.
            Panel(menu, "GranPrix_DetailPanel", "GranPrix_DetailPanel", false).gameObject.AddComponent<GrandPrixDetailsPanelController>();
            Panel(menu, "LoadingPanel", "LoadingPanel", false);
            Panel(menu, "QuickRace_Panel", "QuickRacePanel", false);
            Panel(menu, "QuickRace_GameMode_Panel", "QuickRaceGamemodePanel", false);
            Panel(menu, "QuickRace_Track_Panel", "QuickRaceTrackPanel", false);
            Panel(menu, "Challenge_Category_Panel", "ChallangeCategoryPanel", false);
            Panel(menu, "Challenge_TrackDetail_Panel", "ChallangeTrackDetailPanel", false);
            Panel(menu, "CreditsPanel", "CreditsPanel", false);
            Panel(menu, "LeaderboardsPanel", "LeaderboardsPanel", false);
            // LeaderboardsPanel is read back by field name right after it is registered, so this
            // line must stay after the Panel call above it.
            Leaderboards.Build(Get<PanelController>(menu, "LeaderboardsPanel").transform, true);
            // VisualTuningPanel must be set before MenuGarage.Build, which reads it to wire the
            // tuning rows.
            menu.VisualTuningPanel = Panel(menu, "TuningPartsPanel", "TuningPartsPanel", false).gameObject.AddComponent<VisualTuningPanelController>();
            Panel(menu, "CongratulationsPanel", "CongratulationsPanel", false);
            Panel(menu, "Splitscreen_ControllerPopup_Panel", "SplitscreenControllerPopupPanel", false);
            Panel(menu, "DemoThanksPanel", "DemoThanksPanel", false);
            Panel(menu, "DemoAvailableInFullPanel", "DemoAvaliablePanel", false);
            // Each builder looks panels up through the fields set above. MenuGarage also needs the
            // browser and the same slot names that MenuCar used for its slot cameras.
            MenuPanels.Build(menu);
            MenuQuickRace.Build(menu);
            MenuGarage.Build(menu, browser, Prefabs.SlotNames);
            MenuProgress.Build(menu);

            Set(menu, "lockedCarWarningAnim", Add<Animator>("LockedCarWarning", canvas.transform));
            Set(menu, "cheatInfoText", Label("CheatInfoText", canvas.transform, "Cheat: tracks, cars and money unlocked").gameObject);
            Set(menu, "demoMarkOnStart", Obj("DemoMarkOnStart", start.transform));
            Set(menu, "demoMarkOnCredits", Obj("DemoMarkOnCredits", canvas.transform));
            Set(menu, "demoWhishlistAndDiscordButtons", Obj("DemoButtons", main.transform));
            // Four player labels named Player1Label to Player4Label, with texts "Player 1" to
            // "Player 4", each switched off after creation; i + 1 turns the zero-based index into
            // the shown player number.
            var labels = new GameObject[4];
            for (int i = 0; i < labels.Length; i++)
            {
                labels[i] = Label("Player" + (i + 1) + "Label", canvas.transform, "Player " + (i + 1)).gameObject;
                labels[i].SetActive(false);
            }
            Set(menu, "currentPlayerLabels", labels);
            // Deserialise runs once, on the whole scene index, after the city map, so every object
            // built above already exists when it runs.
            BuildCityMap();
            Deserialise(Game.MainMenuSceneIndex);
        }

        // The city map on the map table: a marker of three volumes with their rims, shown locked.
        static void BuildCityMap()
        {
            var marker = Add<CityMapMarkerController>("CityMapMarker", Obj("CityMap").transform);
            Set(marker, "isActiveOnStart", true);
            // Each name is both the material's name and the prefix of its field: "volLocked" gives
            // a Standard material named volLocked, stored in volLockedMat.
            foreach (var material in new[] { "volUnlocked", "volLocked", "volInactive", "volFullPassed", "rimUnlocked", "rimLocked", "rimInactive" })
            {
                Set(marker, material + "Mat", new Material(Shader.Find("Standard")) { name = material });
            }
            // i runs from 1 to 3 to match the one-based names. For i = 2, the renderer named vol2
            // fills vol2_mesh, an Animator added to that same object fills vol2, and the renderer
            // named rim2 fills rim2_mesh.
            for (int i = 1; i <= 3; i++)
            {
                var volume = Prefabs.Look<MeshRenderer>("vol" + i, marker.transform);
                Set(marker, "vol" + i + "_mesh", volume);
                Set(marker, "vol" + i, volume.gameObject.AddComponent<Animator>());
                Set(marker, "rim" + i + "_mesh", Prefabs.Look<MeshRenderer>("rim" + i, marker.transform));
            }
            Set(marker, "RimParticle", Add<ParticleSystem>("RimParticle", marker.transform));
        }

        // A panel under the menu canvas; field is MainMenuController's field for it (null: set by the caller).
        public static PanelController Panel(MainMenuController menu, string field, string name, bool active)
        {
            // The panel is parented under menu.transform, the canvas object, and active decides
            // whether it starts shown.
            var panel = Add<PanelController>(name, menu.transform, active);
            Set(panel, "isMainMenuScene", true);
            // With a field, the panel is also written to that MainMenuController field, which is
            // what MenuPanels.Panel reads back later.
            if (field != null)
            {
                Set(menu, field, panel);
            }
            return panel;
        }

        // The Grand Prix board: one world canvas a race with its camera (following its locked panel).
        static GameObject BuildGrandPrixBoard()
        {
            var folder = Obj("CanvasFolder");
            // One card per entry of SceneManagment.instance.GrandPrix_RaceContionTab, so that
            // table must be available when Build runs. Object names are one-based: j = 0 gives
            // GPCanvas_1.
            for (int j = 0; j < SceneManagment.instance.GrandPrix_RaceContionTab.Length; j++)
            {
                var card = Add<GrandPrixWorldCanvasController>("GPCanvas_" + (j + 1), folder.transform);
                card.gameObject.AddComponent<Canvas>();
                Set(card, "MyGPRaceNR", Label("RaceNumber", card.transform, ""));
                Set(card, "TextName", Label("RaceName", card.transform, ""));
                card.LockedPanel = MenuPanels.Sign("LockedPanel", card.transform, "LOCKED");
                Set(card, "trackcarBG", Obj("TrackCarBG", card.transform));
                Set(card, "SecretCarIcon", MenuPanels.Sign("SecretCarIcon", card.transform, "+ a new car"));
                Set(card, "SecretTrackIcon", MenuPanels.Sign("SecretTrackIcon", card.transform, "+ the next race"));
                // The demo lock sign is the only sign on the card that is created inactive.
                Set(card, "LockedInDemoPanel", MenuPanels.Sign("LockedInDemoPanel", card.transform, "Full game only", false));
                Set(card, "Stars", new[] { MenuPanels.Sign("Star1", card.transform, "*"), MenuPanels.Sign("Star2", card.transform, "*"), MenuPanels.Sign("Star3", card.transform, "*") });
                Set(card, "StarsShadows", new[] { Obj("StarShadow1", card.transform), Obj("StarShadow2", card.transform), Obj("StarShadow3", card.transform) });
                Set(card, "lockedWarningAnim", Add<Animator>("LockedWarning", card.transform));
                // unlockingStatesAnim is an Animator on the card's own object, while
                // lockedWarningAnim sits on a child.
                Set(card, "unlockingStatesAnim", card.gameObject.AddComponent<Animator>());
                // Each card gets its own enabled virtual camera as a child, and it is stored in no
                // field.
                Add<CinemachineVirtualCamera>("GPCamera", card.transform);
            }
            return folder;
        }

        // The showroom: one place a car (MainMenuController.CarNames order), its car covered while
        // locked.
        static MenuCarController[] BuildMenuCars()
        {
            var garage = Obj("MenuCars");
            // One place per LevelParameters.MaxCarsNumber, indexed by car id, so each place's
            // index matches its car's CarID.
            var places = new MenuCarController[LevelParameters.MaxCarsNumber];
            for (int id = 0; id < places.Length; id++)
            {
                var place = places[id] = Add<MenuCarController>("MenuCar_" + id, garage.transform);
                var car = MenuCar(id, place.transform);
                Set(place, "menuCar", car.gameObject);
                // The cloth cover starts inactive, and the same car is both the place's menuCar
                // object and its VisualTuning.
                Set(place, "clothCover", Obj("ClothCover", place.transform, false));
                Set(place, "GaragePlaceLights", new[] { Obj("Light", place.transform) });
                place.VisualTuning = car;
            }
            return places;
        }

        // A menu car: the race car's tuning slots and parts (Prefabs.Tuning), and a camera a slot.
        static VisualTuningController_Menu MenuCar(int id, Transform parent)
        {
            var car = Prefabs.Tuning<VisualTuningController_Menu>(parent);
            car.CarID = id;
            // One virtual camera per entry of Prefabs.SlotNames, in the same order, so
            // TuningSlotsVcams[s] belongs to slot s; each is inactive and named after its slot
            // with a Cam suffix.
            car.TuningSlotsVcams = new CinemachineVirtualCamera[Prefabs.SlotNames.Length];
            for (int s = 0; s < Prefabs.SlotNames.Length; s++)
            {
                car.TuningSlotsVcams[s] = Add<CinemachineVirtualCamera>(Prefabs.SlotNames[s] + "Cam", car.transform, false);
            }
            return car;
        }
    }
}
