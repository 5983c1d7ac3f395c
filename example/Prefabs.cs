// The host's part: the prefabs (assets) that the game's code instantiates; no art, blank placeholders.
using Cinemachine;
using FMODUnity;
using MilkShake;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using static GameHost.Kit;

namespace GameHost
{
    /// <summary>
    /// Static holder of the prefabs: Build fills every array and field below once, and the rest of
    /// the game reads them by car index. Car index i in CarNames owns the player, bot and ghost
    /// prefab at the same position of the three car arrays.
    /// </summary>
    public static class Prefabs
    {
        // The project's layers: cars collide on Car and pass each other on CarNotCollide; the road
        // is on Track (its physic material "asphalt"), boost zones on NitroZone, walls on Default;
        // trigger volumes that the cars' sensors must not see on Ignore Raycast.
        public const int IgnoreRaycastLayer = 2, CarLayer = 8, TrackLayer = 17, NitroZoneLayer = 18;

        /// <summary>
        /// The length of this table sets how many car prefabs of each kind Build makes. A name's
        /// index is the car id passed to Car and Ghost, and the name itself becomes
        /// CarController.CarName.
        /// </summary>
        public static readonly string[] CarNames =
        {
            "MainMenu.CarName.126p", "MainMenu.CarName.125p", "MainMenu.CarName.polonez", "MainMenu.CarName.syrena", "MainMenu.CarName.124sc",
            "MainMenu.CarName.dacia", "MainMenu.CarName.bulgalp8", "MainMenu.CarName.ferrat", "MainMenu.CarName.bulgalpA110", "MainMenu.CarName.130RS",
            "MainMenu.CarName.rapid", "MainMenu.CarName.favorit", "MainMenu.CarName.tatra", "MainMenu.CarName.trabant", "MainMenu.CarName.wartburg",
            "MainMenu.CarName.melkus", "MainMenu.CarName.p70", "MainMenu.CarName.moskwicz", "MainMenu.CarName.uaz", "MainMenu.CarName.samara", "MainMenu.CarName.wolga"
        };

        /// <summary>
        /// The order matters to Tuning: index 0 is treated as the bodywork (three parts, all
        /// fitted), and indices 1 and 2 as the wheel slots (ImAWheel). The index also sets the
        /// price step of a slot's parts.
        /// </summary>
        public static readonly string[] SlotNames = { "Body", "FrontWheels", "RearWheels", "FrontBumper", "RearBumper", "Spoiler", "Hood", "Roof", "Mirrors", "Skirts", "Exhaust", "Lights", "Grill", "Fenders", "Decals", "Windows", "Plate" };
        /// <summary>
        /// A part's grade indexes this table: grade 0 is the stock part, which costs 0 and gets no
        /// name plate in Tuning.
        /// </summary>
        static readonly string[] PartNames = { "Stock", "Street", "Sport", "Race" };

        /// <summary>
        /// Empty until Build runs, so code reading them earlier sees length 0 rather than null.
        /// Game.NewProcess nulls these fields and reruns the static initializer, which puts the
        /// empty arrays back.
        /// </summary>
        public static GameObject[] PlayerCars = new GameObject[0];
        public static GameObject[] BotCars = new GameObject[0];
        public static GameObject[] GhostCars = new GameObject[0];
        /// <summary>
        /// Stay null until Build reaches its last four lines.
        /// </summary>
        public static GameObject PlayerHud, PlayerCamera, GlobalHud, GlobalHudMulti;

        // Made before the first scene loads; Host.MakePrefab keeps them out of every scene.
        public static void Build()
        {
            // The engine event's parameters as its bank defines them.
            foreach (var parameter in new[] { "RPM", "Load", "Speed", "Burnout", "Air", "Gear", "CarbDepth" })
            {
                // Each of the seven engine parameters is given the value 0 for that event path
                // before any car exists.
                FMODUnity.RuntimeManager.SetEventParameter("event:/Vehicles/Engine", parameter, 0f);
            }
            // Baking the balance into the cars is the editor's work: its log is not the player's.
            var log = Host.Log;
            // The current logger is saved in log and swapped for a no-op, so only the car building
            // below is muted; it is put back before the HUDs and camera are made.
            Host.Log = (type, message) => { };
            // All three car arrays get the same length from CarNames, which keeps PlayerCars[i],
            // BotCars[i] and GhostCars[i] on the same car id.
            int n = CarNames.Length;
            PlayerCars = new GameObject[n];
            BotCars = new GameObject[n];
            GhostCars = new GameObject[n];
            for (int i = 0; i < n; i++)
            {
                PlayerCars[i] = Keep(Car(i, false));
                BotCars[i] = Keep(Car(i, true));
                GhostCars[i] = Keep(Ghost(i));
            }
            Host.Log = log;
            PlayerHud = Keep(Hud());
            PlayerCamera = Keep(CameraRig());
            GlobalHud = Keep(Global(false));
            GlobalHudMulti = Keep(Global(true));
        }

        /// <summary>
        /// Deserialise runs before Host.MakePrefab registers the object, and the same object is
        /// returned so that calls can be nested inside assignments.
        /// </summary>
        static GameObject Keep(GameObject go)
        {
            Deserialise(go);
            Host.MakePrefab(go);
            return go;
        }

        /// <summary>
        /// The position is local to parent, so a child placed at (0, 0, 1.5) moves with the car
        /// root; active is passed on to Obj and defaults to true.
        /// </summary>
        static GameObject At(string name, Transform parent, float x, float y, float z, bool active = true)
        {
            var go = Obj(name, parent, active);
            go.transform.localPosition = new Vector3(x, y, z);
            return go;
        }

        static ParticleSystem Fx(string name, Transform parent) => Add<ParticleSystem>(name, parent);

        // A blank placeholder for the art: a renderer with a plain material of its own.
        public static T Look<T>(string name, Transform parent) where T : Renderer
        {
            var r = Add<T>(name, parent);
            // Each call makes a new material named after the object, so placeholders share none;
            // Tuning instead gives every part one shared paint material.
            r.sharedMaterial = new Material(Shader.Find("Standard")) { name = name };
            return r;
        }

        // A race car: the body collider "caroseria" on the Car layer and four wheel colliders over a
        // rigidbody; the player's car is driven by CarUserControl, a bot's by CarAIControl.
        static GameObject Car(int id, bool bot)
        {
            var root = Obj((bot ? "BotCar_" : "Car_") + id);
            root.tag = bot ? "Bot" : "Player";
            var rb = root.AddComponent<Rigidbody>();
            rb.mass = 1200f;
            rb.drag = 0.05f;
            var t = root.transform;

            // The body sits 0.75 up, and its 1.8 by 0.8 by 4.2 box is the collider the reset
            // script and its filter list get below.
            var body = At("caroseria", t, 0, 0.75f, 0);
            body.layer = CarLayer;
            body.tag = root.tag;
            var box = body.AddComponent<BoxCollider>();
            box.size = new Vector3(1.8f, 0.8f, 4.2f);
            body.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Standard")) { name = "Body" };
            body.AddComponent<MaterialCeeper>();
            body.AddComponent<ICollider>();

            var wheels = new WheelCollider[4];
            var effects = new WheelEffects[4];
            var meshes = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                // An even i puts the wheel on the left (x -0.8) and an odd i on the right, while i
                // below 2 puts it at the front (z 1.3): wheel 0 is front-left, 1 front-right, 2
                // rear-left and 3 rear-right.
                var w = At("Wheel" + i, t, i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f);
                w.tag = "carWheel";
                wheels[i] = w.AddComponent<WheelCollider>();
                wheels[i].radius = 0.35f;
                Fx("Smoke", w.transform);
                effects[i] = w.AddComponent<WheelEffects>();
                effects[i].wheelModel_Slow = Add<MeshRenderer>("Slow", w.transform);
                effects[i].wheelModel_Fast = Add<MeshRenderer>("Fast", w.transform);
                // MyWheelID is 0 for both front wheels and 1 for both rear ones.
                w.AddComponent<ICollider>().MyWheelID = i < 2 ? 0 : 1;
                // The wheel meshes are separate children of the root, not of the wheel objects.
                meshes[i] = Obj("WheelMesh" + i, t);
            }

            Tuning<VisualTuningController>(t);

            var car = root.AddComponent<CarController>();
            car.CarName = CarNames[id];
            // The player prefab carries owner 0 and a bot -1.
            car.CarOwnerID = bot ? -1 : 0;
            car.m_WheelColliders = wheels;
            car.m_WheelEffects = effects;
            Set(car, "m_WheelMeshes", meshes);
            Set(car, "MassCenter", At("MassCenter", t, 0, 0.3f, 0).transform);
            Set(car, "brakeLight", Add<MeshRenderer>("BrakeLight", t));
            Set(car, "backLight", new[] { Obj("BackLightL", t), Obj("BackLightR", t) });
            Set(car, "headLights", Obj("HeadLights", t));
            car.exthaustSmoke = Fx("ExhaustSmoke", t);
            car.nitroBackFireEffect = Fx("NitroBackFire", t);
            Set(car, "nitroFrontEnergyEffect", Fx("NitroFrontEnergy", t));
            car.antiLagEffect = Fx("AntiLag", t);
            var views = Obj("CameraPositions", t).transform;
            // Eight views stepping up and back: View i is at height 1.2 + 0.3i and z -3 - i, so
            // View0 is at (0, 1.2, -3) and View7 at (0, 3.3, -10); each gets a child "Look" at its
            // own origin.
            car.CameraPositions = new Transform[8];
            for (int i = 0; i < 8; i++)
            {
                car.CameraPositions[i] = At("View" + i, views, 0, 1.2f + 0.3f * i, -3f - i).transform;
                At("Look", car.CameraPositions[i], 0, 0, 0);
            }

            root.AddComponent<CarEngine>();
            root.AddComponent<CarSoundsController>();
            var reset = root.AddComponent<CarResetScript>();
            // Only the body box is in the filtered collider list; the wheel colliders are left
            // out.
            reset.filtredCollidersTab = new Collider[] { box };
            Set(reset, "caroseria", box);
            Set(reset, "normalMaterial", new PhysicMaterial("car"));
            Set(reset, "gripyMaterial", new PhysicMaterial("gripy"));
            // A mask of 1 << 17 selects the Track layer alone.
            Set(reset, "TrackLayers", (LayerMask)(1 << TrackLayer));
            Set(reset, "immuteMaterial", new Material((Shader)null) { name = "Immune" });
            Set(reset, "brokenEngine_particle", Fx("BrokenEngine", t));

            var flight = root.AddComponent<FlightScript>();
            flight.origin = At("FlightFront", t, 0, 0, 1.5f).transform;
            flight.origin2 = At("FlightBack", t, 0, 0, -1.5f).transform;

            var colors = root.AddComponent<CarColorsController>();
            Set(colors, "caroseriaNeons", new MeshRenderer[0]);
            Set(colors, "partsTab", new MeshRenderer[0]);
            colors.headlights = new Light[0];
            // 1 << 18 selects only the NitroZone layer.
            Set(colors, "NitroZoneLayer", (LayerMask)(1 << NitroZoneLayer));
            Set(colors, "Glow", Fx("Glow", t));
            Set(colors, "catchFx", Add<ParticleSystemMultiplier>("CatchFx", t));
            Set(colors, "immuteCaroseriaProjector", Add<Projector>("ImmuneProjector", t));

            // The effects the car's scripts find on it: the two brake trails at the back, the speed
            // lines on the pivot they turn along the travel, and the neon strips in the car's colour.
            var trails = At("BrakeTrails", t, 0, 0.6f, -2.1f);
            trails.AddComponent<TrailsFxControler>();
            At("TrailL", trails.transform, -0.7f, 0, 0).AddComponent<TrailRenderer>();
            At("TrailR", trails.transform, 0.7f, 0, 0).AddComponent<TrailRenderer>();
            Fx("SpeedLines", At("SpeedLinesPivot", t, 0, 1f, 0).transform).gameObject.AddComponent<SpeedLinesFxControler>();
            var neons = Obj("Neons", t);
            neons.AddComponent<CollisionNeonsController>();
            for (int i = 0; i < 4; i++)
            {
                var neon = At("Neon" + i, neons.transform, i % 2 == 0 ? -0.9f : 0.9f, 0.3f, i < 2 ? 1.8f : -1.8f);
                neon.AddComponent<Animator>();
                neon.AddComponent<NeonInstance>();
            }

            // The car's tuning comes from the balance table, as the editor's "update balance from
            // CSV" switch bakes it into the prefab (CarController.OnValidate).
            Set(car, "UpdateBalanceFromCSV", true);
            // OnValidate is non-public, so it is found and invoked by reflection;
            // UpdateBalanceFromCSV is set to true just before so the call takes the baking path.
            // Any log it writes goes to the no-op logger that Build installed.
            typeof(CarController).GetMethod("OnValidate", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(car, null);

            // Freezes the car's body in a pause (TickingMachine adds one only to the bodies already
            // in the scene when it loads; the cars come later).
            root.AddComponent<PhisPause>();
            root.AddComponent<MiniMapWorldObject>();
            root.AddComponent<WaypointProgressTracker>();
            var hits = root.AddComponent<CollisionEffect>();
            Set(hits, "_psystem", Fx("Sparks", t));
            // Sparks tell car hits (Car layer only) from ground hits (Track layer only).
            Set(hits, "carsLayer", (LayerMask)(1 << CarLayer));
            Set(hits, "groundLayer", (LayerMask)(1 << TrackLayer));

            // A player car gets CarUserControl and returns here; only bots go on to the AI and its
            // sensors.
            if (!bot)
            {
                root.AddComponent<CarUserControl>();
                return root;
            }
            var ai = root.AddComponent<CarAIControl>();
            // (1 << 8) | 1 is 257: the Car layer plus Default, the walls' layer. Opponents are
            // looked for on Car alone, and lines and pickups on NitroZone alone.
            ai.RaycastObsticlesMask = (1 << CarLayer) | 1;
            ai.RaycastOponentsMask = 1 << CarLayer;
            ai.LineAndCollectibleMask = 1 << NitroZoneLayer;
            // The three front sensors are 2.3 ahead at height 0.8, spread to x -0.8, 0 and 0.8;
            // the side sensors sit at x -1 and 1 level with the centre.
            ai.FrontCenterRaycastPos = At("SensorFront", t, 0, 0.8f, 2.3f).transform;
            ai.FrontLeftRaycastPos = At("SensorFrontLeft", t, -0.8f, 0.8f, 2.3f).transform;
            ai.FrontRightRaycastPos = At("SensorFrontRight", t, 0.8f, 0.8f, 2.3f).transform;
            ai.LeftRaycastPos = At("SensorLeft", t, -1f, 0.8f, 0).transform;
            ai.RightRaycastPos = At("SensorRight", t, 1f, 0.8f, 0).transform;
            ai.debugTextMesh = Add<TMPro.TextMeshPro>("AIDebug", t);
            return root;
        }

        // A car's tuning (menu and race car alike): the slots (LevelParameters.MaxTuningSlots) and
        // their parts. The bodywork's three parts are always fitted; a wheel slot's parts come in pairs.
        public static T Tuning<T>(Transform parent) where T : VisualTuningController
        {
            var car = Add<T>("Car", parent);
            var paint = new Material(Shader.Find("Standard")) { name = "CarPaint" };
            var colors = new Color[LevelParameters.MaxCarColors];
            for (int c = 0; c < colors.Length; c++)
            {
                // Hues are evenly spaced over the colour count: with 4 colours they are 0, 0.25,
                // 0.5 and 0.75 at the same saturation and value.
                colors[c] = Color.HSVToRGB(c / (float)colors.Length, 0.8f, 0.9f);
            }
            Set(car, "Colors", colors);
            car.TuningSlots = new VisualTuningController.TuningSlot[SlotNames.Length];
            car.ImAWheel = new bool[SlotNames.Length];
            for (int s = 0; s < SlotNames.Length; s++)
            {
                car.ImAWheel[s] = s == 1 || s == 2;
                // Part count per slot: the bodywork has 3, a wheel slot 2 × 4 = 8 (one pair a
                // grade) and any other slot 4.
                int parts = s == 0 ? 3 : car.ImAWheel[s] ? 2 * PartNames.Length : PartNames.Length;
                var slot = car.TuningSlots[s] = new VisualTuningController.TuningSlot
                {
                    Parts = new GameObject[parts], PartsNames = new string[parts], PartsPrice = new int[parts], CanColor = new bool[parts]
                };
                for (int p = 0; p < parts; p++)
                {
                    // Bodywork parts are all grade 0; wheel parts pair up, so p 0 and 1 are grade
                    // 0, p 2 and 3 grade 1, up to p 7 as grade 3; other slots use p as the grade.
                    int grade = s == 0 ? 0 : car.ImAWheel[s] ? p / 2 : p;
                    // Fitted at start: every bodywork part, part 0 of each slot and, on wheel
                    // slots, part 1 as well, so the stock pair is on.
                    slot.Parts[p] = Obj(SlotNames[s] + "_" + p, car.transform, s == 0 || p == 0 || car.ImAWheel[s] && p == 1);
                    slot.Parts[p].AddComponent<MeshRenderer>().sharedMaterial = paint;
                    // A name plate on the placeholder of a bought part: `show` lists those fitted.
                    if (grade > 0)
                    {
                        slot.Parts[p].AddComponent<Text>().text = SlotNames[s] + ": " + PartNames[grade];
                    }
                    slot.PartsNames[p] = PartNames[grade];
                    // The price rises with grade and slot index: Spoiler (s 5) at grade 3 costs 3
                    // × 225 = 675, and FrontWheels (s 1) part 5, grade 2, costs 2 × 125 = 250.
                    slot.PartsPrice[p] = grade * (100 + 25 * s);
                    // Wheel parts can't be coloured; bodywork and every other slot can.
                    slot.CanColor[p] = s == 0 || !car.ImAWheel[s];
                }
            }
            return car;
        }

        // A ghost: only the look of the car, moved by CarsRecorder along the recorded lap.
        static GameObject Ghost(int id)
        {
            var root = Obj("GhostCar_" + id);
            // CarPrefabID matches the ghost's index in GhostCars.
            root.AddComponent<GhostController>().CarPrefabID = id;
            Look<MeshRenderer>("Body", root.transform);
            return root;
        }

        // The player's race HUD (CarHudController): race panel, notices, tutorials, the result,
        // the minimap and the pad-lost panel.
        static GameObject Hud()
        {
            var root = Obj("PlayerHud");
            root.AddComponent<Canvas>();
            var t = root.transform;
            var hud = root.AddComponent<CarHudController>();

            var panel = Obj("RacePanel", t);
            Set(hud, "racePanel", panel);
            var p = panel.transform;
            // The speed's shadow (TextShadowMaker) is drawn under it.
            var speedShadow = Label("SpeedShadow", p, "");
            var speed = Label("Speed", p, "0");
            Set(hud, "speedText", speed);
            var shadow = speedShadow.gameObject.AddComponent<TextShadowMaker>();
            Set(shadow, "TextToShadow", speed);
            Set(shadow, "ShadowColor", Color.black);
            Set(hud, "speedUnitsText", Label("SpeedUnits", p, "km/h"));
            Set(hud, "lapTimerText", Label("LapTime", p, ""));
            Set(hud, "bestLapTimerText", Label("BestLap", p, ""));
            Set(hud, "lapsText", Label("Laps", p, ""));
            Set(hud, "positionText", Label("Position", p, ""));
            Set(hud, "carsInRaceText", Label("CarsInRace", p, ""));
            // Labels made with false start inactive; the HUD's code turns them on when needed.
            Set(hud, "rpmOutline", Label("RpmOutline", p, "RPM", false).gameObject);
            Set(hud, "wrongWay", Label("WrongWay", p, "WRONG WAY", false).gameObject);

            Set(hud, "playerIDText", Label("PlayerID", t, "", false));
            Set(hud, "checkpointTimeText", Label("CheckpointTime", t, "", false));
            var meta = Label("MetaTime", t, "", false);
            Set(hud, "metaTimeText", meta);
            Set(hud, "metaLapLabel", Label("LapLabel", meta.transform, "LAP").gameObject);
            Set(hud, "metaSectorLabel", Label("SectorLabel", meta.transform, "SECTOR").gameObject);
            Set(hud, "eliminatedCarText", Label("Eliminated", t, "", false));
            Set(hud, "bestLapNotice", Label("BestLapNotice", t, "BEST LAP", false).gameObject);
            Set(hud, "finalLapNotice", Label("FinalLapNotice", t, "FINAL LAP", false).gameObject);
            Set(hud, "resetingHint", Label("ResetingHint", t, "RESETTING", false).gameObject);
            string[] hints = { "Hold the gas", "Cross the line", "Catch a colour", "Brake", "Change the camera", "Press reset", "Use the handbrake" };
            var tutorials = new GameObject[hints.Length];
            for (int i = 0; i < hints.Length; i++)
            {
                // The tutorials array keeps the order of hints, so tutorial i shows hint i.
                tutorials[i] = Label("Tutorial" + i, t, hints[i], false).gameObject;
            }
            Set(hud, "tutorials", tutorials);

            var victory = Obj("Victory", t, false);
            Set(hud, "victoryPanel", victory);
            Set(hud, "victoryPositionText", Label("VictoryPosition", victory.transform, ""));
            Set(hud, "victoryNameText", Label("VictoryName", victory.transform, ""));
            Set(hud, "victoryTimeText", Label("VictoryTime", victory.transform, ""));
            Set(hud, "victoryEliminated", Label("VictoryEliminated", victory.transform, "ELIMINATED", false).gameObject);
            Set(hud, "quitRaceMultiPanel", Label("QuitRaceMulti", t, "Quit the race?", false).gameObject);

            var map = Add<MiniMap>("MiniMap", t);
            var viewport = Add<RectTransform>("Viewport", map.transform);
            var background = Add<RectTransform>("MapBG", viewport);
            background.sizeDelta = new Vector2(200, 200);
            var layout = Add<Image>("Layout", background);
            var content = Add<RectTransform>("Icons", background);
            // The icon is made with no parent and kept as a prefab of its own, before the HUD
            // itself is kept; the map only holds a reference to it.
            var icon = Add<MiniMapIcon>("MiniMapIcon");
            icon.RectTransform = icon.gameObject.AddComponent<RectTransform>();
            icon.Image = Add<Image>("Icon", icon.transform);
            icon.IconRectTransform = icon.Image.rectTransform;
            Keep(icon.gameObject);
            Set(map, "contentRectTransform", content);
            Set(map, "mapBG", background);
            Set(map, "viewport", viewport);
            Set(map, "mapBG_Image", layout);
            Set(map, "miniMapIconPrefab", icon);
            hud.Minimap = map;

            // Active in the prefab: its Awake hides it when the HUD is made.
            hud.joystickDisconnected = Add<JoystickDisconnectedPanelController>("JoystickDisconnected", t);
            Label("Message", hud.joystickDisconnected.transform, "Controller disconnected - press Pause");
            return root;
        }

        // The shared HUD: the countdown, one layout a player count, the pause menu and photo mode;
        // the split-screen variant draws through its own camera.
        static GameObject Global(bool multi)
        {
            var root = Obj(multi ? "GlobalHudMulti" : "GlobalHud");
            root.AddComponent<Canvas>();
            var g = root.AddComponent<GlobalHudController>();
            var panel = Obj("HudPanel", root.transform);
            // Four layouts, Layout1P to Layout4P: index i is the one for i + 1 players.
            var layouts = new GameObject[4];
            for (int i = 0; i < 4; i++)
            {
                layouts[i] = Obj("Layout" + (i + 1) + "P", panel.transform);
            }
            Set(g, "hudPanel", panel);
            Set(g, "playersLayouts", layouts);
            Set(g, "countDownText", Label("CountDown", root.transform, "", false));
            if (multi)
            {
                // Only the split-screen variant gets a camera of its own under the HUD.
                Add<Camera>("HudCamera", root.transform);
            }
            TrackScenes.BuildPauseMenu(root.transform);
            return root;
        }

        // The car camera rig: AutoCam_ER over pivot, arm and the camera (the main camera) with its
        // listener and shaker; ScreenShake rocks the arm. The follow camera's trap: a virtual camera
        // with a trigger around the camera (ignored by raycasts) that something passing through raises.
        static GameObject CameraRig()
        {
            var root = Obj("PlayerCamera");
            var cam = root.AddComponent<AutoCam_ER>();
            cam.m_AutoTargetPlayer = false;
            var controller = root.AddComponent<CarCameraController>();
            var arm = Obj("Arm", Obj("Pivot", root.transform).transform);
            // The shake moves the arm, and the camera below it moves with it, while the pivot and
            // root stay put.
            Set(root.AddComponent<ScreenShake>(), "ElementToShake", arm.transform);
            var camera = Add<Camera>("Camera", arm.transform);
            // The MainCamera tag is how Unity's Camera.main finds this camera.
            camera.tag = "MainCamera";
            var trap = Add<BoxCollider>("FollowTrap", camera.transform);
            trap.isTrigger = true;
            trap.size = new Vector3(4, 3, 4);
            // Layer 2 is Unity's Ignore Raycast layer, so raycasts with the default mask pass
            // through the trap's trigger box.
            trap.gameObject.layer = IgnoreRaycastLayer;
            trap.gameObject.AddComponent<CinemachineVirtualCamera>();
            trap.gameObject.AddComponent<CameraFollowTrap>();
            camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
            camera.gameObject.AddComponent<StudioListener>();
            camera.gameObject.AddComponent<Shaker>();
            // Each of the five preset fields gets a fresh ShakePreset with its default values.
            foreach (var preset in new[] { "nitroShakePreset", "speedShakePreset", "collisionShakePreset", "landingShakePreset", "burnoutShakePreset" })
            {
                Set(controller, preset, ScriptableObject.CreateInstance<ShakePreset>());
            }
            return root;
        }
    }
}
