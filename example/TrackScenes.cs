// The host's part: the track scenes of the build. Every track shares one circuit (no art): the
// environment scene holds the road, walls and ramp and the minimap plane; each variant's race logic
// scene holds TrackLogic, the circuit, the line and checkpoints, the cutscene, the scoreboard and
// track objects (the pause menu comes with the HUD prefab: BuildPauseMenu).
using ElectroRide.InGame;
using SGP;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Playables;
using UnityEngine.UI;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;
using static GameHost.Kit;
using static GameHost.Prefabs;

namespace GameHost
{
    /// <summary>
    /// Builds every track scene in code. Register hands the host one builder per scene index, and
    /// each builder creates its objects and then calls Deserialise with that index. Every position
    /// goes through P, so coordinates below are metres relative to Centre.
    /// </summary>
    public static class TrackScenes
    {
        // The circuit (1.3 km): a rounded rectangle driven anticlockwise (left turns), its long
        // straights along x at z = -60 (the start straight, driven towards +x) and +60, corners of
        // radius 40; its centre at Centre so the world map starts at the origin (MiniMap's way).
        public const float Straight = 250f, Side = 20f, Radius = 40f, HalfWidth = 8f;
        /// <summary>
        /// Worked through: route x runs -290..290 and z -60..60, so the world x is 20..600 and z is
        /// 20..140. The road edges at ±68 land at z 12..148, inside the map's 0..620 by 0..160.
        /// </summary>
        public static readonly Vector3 Centre = new Vector3(310, 0, 80);
        public const int Slots = 12;

        public static void Register()
        {
            // Covers each variant value from 0 up to and including GYM; Game supplies that
            // variant's environment and logic scene indices.
            for (int v = 0; v <= (int)SceneManagment.VariantsEnum.GYM; v++)
            {
                var variant = (SceneManagment.VariantsEnum)v;
                // env and logic are declared inside the loop, so each lambda captures its own pair
                // of indices rather than the values of a later pass.
                int env = Game.TrackSceneIndex(variant);
                int logic = Game.LogicSceneIndex(variant);
                // The builder runs first, then Deserialise with the same index, so it works on
                // objects that already exist.
                Host.RegisterScene(env, "Scenes/Tracks/Track" + (env - 2), () => { BuildEnvironment(); Deserialise(env); });
                Host.RegisterScene(logic, "Scenes/Tracks/Logic_" + variant, () => { BuildLogic(); Deserialise(logic); });
            }
        }

        /// <summary>
        /// Example: P(0, 0, -60) is (310, 0, 20), the middle of the start line.
        /// </summary>
        static Vector3 P(float x, float y, float z) => Centre + new Vector3(x, y, z);

        /// <summary>
        /// The position is set in world space. The layer defaults to 0, so only callers that pass
        /// one get TrackLayer, IgnoreRaycastLayer or NitroZoneLayer.
        /// </summary>
        static BoxCollider Box(string name, Transform parent, Vector3 at, Vector3 size, bool trigger, int layer = 0)
        {
            var box = Add<BoxCollider>(name, parent);
            box.transform.position = at;
            box.size = size;
            box.isTrigger = trigger;
            box.gameObject.layer = layer;
            return box;
        }

        // The route's waypoints, anticlockwise from the start straight's left end: long straights
        // every 25 m, short sides every 20 m, corners every 15 degrees.
        public static Vector3[] Route()
        {
            // The list comes to 2 × (20 + 6) + 2 × (2 + 6) = 68 waypoints.
            var points = new System.Collections.Generic.List<Vector3>();
            Vector2[] corners = { new Vector2(Straight, -Side), new Vector2(Straight, Side), new Vector2(-Straight, Side), new Vector2(-Straight, -Side) };
            for (int c = 0; c < 4; c++)
            {
                // A segment runs between the previous corner's and this corner's tangent points,
                // both pushed out by Radius along the same normal Dir(270 + 90c). For c = 0 that
                // is (-250, -60) to (250, -60), the start straight.
                Vector2 from = corners[(c + 3) % 4] + Radius * Dir(270 + 90 * c);
                Vector2 to = corners[c] + Radius * Dir(270 + 90 * c);
                // Even c are the 500 m straights in 20 steps of 25 m; odd c are the 40 m short
                // sides in 2 steps of 20 m.
                int steps = c % 2 == 0 ? 20 : 2;
                // i stops before steps, so the segment's end point is not added here; the arc's
                // first point (a = 0) is that same spot.
                for (int i = 0; i < steps; i++)
                {
                    Vector2 p = Vector2.Lerp(from, to, i / (float)steps);
                    points.Add(P(p.x, 0, p.y));
                }
                // Six points of 15 degrees cover 0 to 75 degrees of the quarter turn; its
                // 90-degree end is the next segment's first point.
                for (int a = 0; a < 6; a++)
                {
                    Vector2 p = corners[c] + Radius * Dir(270 + 90 * c + 15 * a);
                    points.Add(P(p.x, 0, p.y));
                }
            }
            return points.ToArray();
        }

        /// <summary>
        /// Angles run from +x towards +z in the x-z plane: Dir(270) is (0, -1) and Dir(0) is (1,
        /// 0).
        /// </summary>
        static Vector2 Dir(float degrees) => new Vector2(Mathf.Cos(degrees * Mathf.Deg2Rad), Mathf.Sin(degrees * Mathf.Deg2Rad));

        static void BuildEnvironment()
        {
            var env = Obj("Environment").transform;
            // The ground reaches well past the circuit, so a car coasting off the road stops on it.
            var ground = Box("Ground", env, P(0, -0.5f, 0), 2 * Centre + new Vector3(600, 1, 600), false, TrackLayer);
            ground.sharedMaterial = new PhysicMaterial("asphalt");
            // Barriers along the outer edge of both straights.
            Box("BarrierSouth", env, P(0, 1, -Side - Radius - HalfWidth - 2.5f), new Vector3(2 * Straight, 2, 1), false);
            Box("BarrierNorth", env, P(0, 1, Side + Radius + HalfWidth + 2.5f), new Vector3(2 * Straight, 2, 1), false);
            // A ramp on the north straight (driven towards -x): 10 m rising 0.5 m, then a drop.
            float rise = 0.5f, length = 10f;
            // About -2.86 degrees about z; a negative turn about z lowers the box's +x end.
            var slope = Quaternion.Euler(0, 0, -Mathf.Atan2(rise, length) * Mathf.Rad2Deg);
            // The slab is 0.5 m thick. Shifting it down a quarter metre along its tilted up axis
            // puts its top face through height rise/2 at x -65. Its length is the hypotenuse,
            // √10.25 + 100 ≈ 10.01, so the top runs from 0 m at x -60 to 0.5 m at x -70, where
            // cars heading -x leave it.
            var ramp = Box("Ramp", env, P(-65, rise / 2, Side + Radius) - slope * Vector3.up * 0.25f, new Vector3(Mathf.Sqrt(rise * rise + length * length), 0.5f, 2 * HalfWidth), false, TrackLayer);
            ramp.transform.rotation = slope;
            ramp.sharedMaterial = ground.sharedMaterial;

            // The minimap's world: the renderer's bounds give the map its size.
            var plane = Obj("MiniMap_Enviro", env);
            plane.transform.position = Centre;
            var mesh = new Mesh { name = "MapPlane" };
            // Only bounds are set and the mesh has no vertices. Centred on the plane at Centre,
            // the bounds reach x 0..620 and z 0..160 in the world.
            mesh.bounds = new Bounds(Vector3.zero, new Vector3(2 * Centre.x, 0, 2 * Centre.z));
            plane.AddComponent<MeshFilter>().sharedMesh = mesh;
            plane.AddComponent<MeshRenderer>();
            var map = plane.AddComponent<MiniMap_EnviroObject>();
            map.MapScalePivot = 200;
        }

        static void BuildLogic()
        {
            // TrackLogic comes first: everything below finds it in its Awake.
            var logic = Obj("TrackLogic");
            // GameState and the other race components all sit on the one TrackLogic object.
            var gs = logic.AddComponent<GameState>();
            gs.CarNames = Prefabs.CarNames; // the race scene's list is the menu's
            var seter = logic.AddComponent<CarSeter>();
            logic.AddComponent<CarsRecorder>();
            logic.AddComponent<SoundsController>();
            logic.AddComponent<Skidmarks>();
            // TimeAttackMode is the mode component the scene starts with.
            gs.CurrentMode = logic.AddComponent<TimeAttackMode>();
            gs.CarSeter = seter;
            gs.PlayerHud_prefab = PlayerHud;
            gs.PlayerCamera = PlayerCamera;
            gs.GlobalHud_prefab = GlobalHud;
            gs.GlobalHud_VariantMulti_prefab = GlobalHudMulti;
            // -1 sets every bit, so each of the four masks takes all layers. The same array
            // instance goes into both fields.
            var masks = new LayerMask[] { -1, -1, -1, -1 };
            Set(gs, "playersLayerMasks", masks);
            Set(gs, "playersMultiLayerMasks", masks);

            var grid = Obj("StartPositions").transform;
            var slots = new Transform[Slots];
            for (int k = 0; k < Slots; k++)
            {
                slots[k] = Obj("Slot" + k, grid).transform;
                // Pairs share an x: k 0 and 1 sit at x -10, each next pair 7 m further back, and k
                // 10 and 11 at x -45. Even k are at z -63.5 and odd k at -56.5, 3.5 m either side
                // of the straight's middle, all behind the line at x 0.
                slots[k].position = P(-10 - 7 * (k / 2), 0, -60 + (k % 2 == 0 ? -3.5f : 3.5f));
                // A yaw of 90 degrees turns the forward axis (+z) to +x, the start straight's
                // driving direction.
                slots[k].rotation = Quaternion.Euler(0, 90, 0);
            }
            Set(seter, "startPositionsList", slots);
            Set(seter, "GameState", gs);
            // Only TrackLayer's bit is set; the ground and the ramp are on that layer, the
            // barriers are not.
            Set(seter, "TrackLayers", (LayerMask)(1 << TrackLayer));

            var palette = Add<ColorPaleteScript>("ColorPalete");
            Set(palette, "colorsTab", new Color32[]
            {
                new Color32(255, 0, 128, 255), new Color32(0, 255, 255, 255), new Color32(255, 255, 0, 255), new Color32(0, 255, 0, 255),
                new Color32(255, 128, 0, 255), new Color32(128, 0, 255, 255), new Color32(255, 0, 0, 255), new Color32(0, 64, 255, 255)
            });

            var circuit = Add<WaypointCircuit>("Circuit");
            var route = Route();
            var waypoints = new Transform[route.Length];
            // One entry longer than the waypoint list, with every entry HalfWidth (8 m).
            var widths = new float[route.Length + 1];
            for (int i = 0; i < route.Length; i++)
            {
                // The "000" format pads to three digits (for example "Waypoint 007"), so the names
                // keep route order when sorted as text.
                waypoints[i] = Obj("Waypoint " + i.ToString("000"), circuit.transform).transform;
                waypoints[i].position = route[i];
                widths[i] = HalfWidth;
            }
            widths[route.Length] = HalfWidth;
            // The list gets both its waypoints and a reference back to its circuit.
            circuit.waypointList.items = waypoints;
            circuit.waypointList.circuit = circuit;
            Set(circuit, "TrackWides", widths);

            // The finish line throws confetti from both sides of the road as the player crosses it.
            var line = Box("StartFinishLine", null, P(0, 2, -60), new Vector3(2, 4, 2 * HalfWidth + 4), true).gameObject;
            line.AddComponent<StartFinishLine>();
            // Confetti sits at local z ±9, which is 1 m outside each road edge.
            line.AddComponent<ConfettiTrigger>().ParticleTab = new[] { Confetti("ConfettiLeft", line.transform, HalfWidth + 1), Confetti("ConfettiRight", line.transform, -HalfWidth - 1) };
            var checkpoints = Obj("Checkpoints").transform;
            // In driving order from the line: the east side at x 290, the north straight's middle,
            // then the west side. Boxes on the sides are thin along z because cars run along z
            // there; Checkpoint1 is thin along x.
            Box("Checkpoint0", checkpoints, P(Straight + Radius, 2, 0), new Vector3(2 * HalfWidth + 4, 4, 2), true).gameObject.AddComponent<Checkpoint>();
            Box("Checkpoint1", checkpoints, P(0, 2, 60), new Vector3(2, 4, 2 * HalfWidth + 4), true).gameObject.AddComponent<Checkpoint>();
            Box("Checkpoint2", checkpoints, P(-Straight - Radius, 2, 0), new Vector3(2 * HalfWidth + 4, 4, 2), true).gameObject.AddComponent<Checkpoint>();

            // These run after TrackLogic and its components already exist.
            BuildCutscene();
            BuildScoreBoard();
            BuildTrackObjects(gs);
        }

        static ParticleSystem Confetti(string name, Transform parent, float z)
        {
            var confetti = Add<ParticleSystem>(name, parent);
            confetti.transform.localPosition = new Vector3(0, 0, z);
            // main is a struct, but it writes through to its particle system, so setting the local
            // copy is enough.
            var main = confetti.main;
            // Without playOnAwake the confetti stays idle until something plays it.
            main.playOnAwake = false;
            return confetti;
        }

        // Particles born still at a spot that an attractor (T) draws somewhere.
        static T Attractor<T>(string name, Transform parent, Vector3 at) where T : Component
        {
            var attractor = Add<T>(name, parent);
            attractor.transform.localPosition = at;
            var main = attractor.GetComponent<ParticleSystem>().main;
            // Zero start speed leaves each particle where it is born; only the attractor moves it.
            main.startSpeed = 0f;
            return attractor;
        }

        // The start sequence: a 3 s timeline with the track's name, the mode's text and icons.
        static void BuildCutscene()
        {
            var cut = Obj("CutsceneManager");
            var manager = cut.AddComponent<CutsceneManager>();
            manager.AudioController = cut.AddComponent<UIAudioController>();
            var director = cut.AddComponent<PlayableDirector>();
            director.playableAsset = ScriptableObject.CreateInstance<PlayableAsset>();
            director.playableAsset.duration = 3;
            // The director is the one the manager controls; its asset lasts 3 seconds.
            Set(manager, "directorControl", director);
            var t = cut.transform;
            Set(manager, "CutsceneOpenText", Label("OpenText", t, ""));
            Set(manager, "CutsceneLocationText", Label("Location", t, ""));
            Set(manager, "CutsceneLocationText2", Label("Location2", t, ""));
            Set(manager, "CutsceneVariantText", Label("Variant", Obj("VariantPanel", t).transform, ""));
            // Six icon objects go to RaceModeIcons in the listed order, all created active.
            string[] icons = { "Icon2vs2", "IconChallenge", "IconVs", "IconTimeAttack", "IconLastManStand", "IconGhost" };
            var iconObjects = new GameObject[icons.Length];
            for (int i = 0; i < icons.Length; i++)
            {
                iconObjects[i] = Obj(icons[i], t);
            }
            Set(manager, "RaceModeIcons", iconObjects);
            Add<SoundtrackEmitter>("Famfar", t);
            var camera = Add<Camera>("TimelineCamera", t);
            // The MainCamera tag makes lookups of the main camera resolve to this camera.
            camera.tag = "MainCamera";
            Set(manager, "TimelineCamera", camera.gameObject);
        }

        static PanelController Panel(string name, Transform parent, bool active = true)
        {
            return Add<PanelController>(name, parent, active);
        }

        static Button Btn(string name, PanelController panel, UnityEngine.Events.UnityAction onClick, string label)
        {
            var b = UIButton(name, panel.transform, label, onClick);
            // The first button added to a panel becomes its FirstSelected, so the call order picks
            // the preselected button: Resume on the pause panel, and Continue on each scoreboard
            // panel.
            if (panel.FirstSelected == null)
            {
                panel.FirstSelected = b.gameObject;
            }
            return b;
        }

        static PhotoModeManager BuildPhotoMode(Transform hud)
        {
            var root = Obj("PhotoMode", hud);
            var photo = root.AddComponent<PhotoModeManager>();
            photo.AudioController = root.AddComponent<UIAudioController>();
            // The free-fly camera object is created inactive, with a Camera on it.
            Add<FreeFlyCamera>("FreeFlyCamera", root.transform, false).gameObject.AddComponent<Camera>();
            var t = root.transform;
            // The photo mode panel and the watermark start hidden.
            Set(photo, "photomodePanel", Obj("PhotoModePanel", t, false));
            Set(photo, "demoWatermark", Obj("DemoWatermark", t, false));
            Set(photo, "XboxConsole_PhotoButton", Obj("XboxPhotoButton", t));
            Set(photo, "PC_PhotoButton", Obj("PCPhotoButton", t));
            // The two text lists are empty arrays, not null.
            Set(photo, "UnfreezeButtonText", new Text[0]);
            Set(photo, "FastModeButtonText", new Text[0]);
            return photo;
        }

        // The race's pause menu and photo mode sit under the shared HUD (Prefabs.Global), as in the
        // game: the video page finds the race through its GlobalHudController.
        public static void BuildPauseMenu(Transform hud)
        {
            var photo = BuildPhotoMode(hud);
            var root = Obj("PauseMenu", hud);
            root.AddComponent<Canvas>();
            var pause = root.AddComponent<PauseMenuController>();
            root.AddComponent<UIAudioController>();
            var t = root.transform;
            var main = Panel("MainPanel", t);
            Label("Title", main.transform, "PAUSE");
            Btn("ResumeButton", main, pause.ResumeButton, "Resume");
            Btn("RestartButton", main, pause.RestartButton, "Restart");
            Btn("BackToMenuButton", main, pause.BackToMenuButton, "Back to menu");
            // The same panel is both mainPanel and currentActivePanel, so the menu starts on it.
            Set(pause, "mainPanel", main);
            Set(pause, "currentActivePanel", main);
            // The loading and settings panels start active. The controls mapper starts inactive,
            // and its Back button calls BackToSettingsButton.
            Set(pause, "loadingPanel", Panel("LoadingPanel", t));
            Set(pause, "settingsPanel", Panel("SettingsPanel", t));
            var mapper = Panel("ControlsMappingPanel", t, false);
            Btn("ControlsBackButton", mapper, pause.BackToSettingsButton, "Back");
            Set(pause, "ControlsMappingPanel", mapper);
            Set(pause, "photoMode", photo);
            // The pause controller and photo mode refer to each other.
            Set(photo, "pauseMenuController", pause);
            // This runs last, once every panel field and the photo mode link are set.
            PausePieces.Build(pause, photo);
        }

        // Further down the start straight: a billboard whose lights go out where no camera sees
        // it, a tunnel (headlights, a fan, slowed dust), a crate a car knocks away, a colour mixer
        // that hands out no colour, a camera zone with its big screen, past the corner a street
        // lamp that is lit near the main camera, and a drone flying its path over the straight.
        // Their triggers are on Ignore Raycast.
        static void BuildTrackside(Transform objects)
        {
            var billboard = Look<MeshRenderer>("Billboard", objects);
            // z = -60 - 8 - 6 = -74, which is 3.5 m beyond the south barrier at -70.5.
            billboard.transform.position = P(95, 4, -60 - HalfWidth - 6);
            var lights = Obj("BillboardLights", billboard.transform);
            lights.AddComponent<Light>();
            var lod = billboard.gameObject.AddComponent<DisableOnFarLod>();
            Set(lod, "thingToHide", lights);
            Set(lod, "Mesh", billboard);

            // A 6 m high trigger spanning x 105..145, 20 m across the road.
            var tunnel = Box("Tunnel", objects, P(125, 3, -60), new Vector3(40, 6, 2 * HalfWidth + 4), true, IgnoreRaycastLayer);
            tunnel.gameObject.AddComponent<TunnelFx>();
            var fan = Add<Spin>("Fan", tunnel.transform);
            fan.transform.localPosition = new Vector3(0, 2.5f, 0);
            fan.localAxis = Vector3.up;
            Look<MeshRenderer>("Blades", fan.transform);
            // The dust runs at 0.3 of normal simulation speed.
            Add<VisualEffectTimeScale>("TunnelDust", tunnel.transform).SimulationTimeScale = 0.3f;

            // A light prop in the racing line: the bots' sensors look past it and drive through.
            var crate = Box("Crate", objects, P(175, 1.35f, -60), new Vector3(1.2f, 2.5f, 2f), false, IgnoreRaycastLayer);
            var body = crate.gameObject.AddComponent<Rigidbody>();
            body.mass = 50f;
            body.useGravity = false; // no solver holds it on the ground: it stands where it is put
            crate.gameObject.AddComponent<RB_collision>();
            Look<MeshRenderer>("Look", crate.transform);

            var mixer = Box("MixerCollectible", objects, P(200, 1.5f, -60), new Vector3(3, 3, 2 * HalfWidth), true, IgnoreRaycastLayer);
            mixer.gameObject.AddComponent<Light>();
            Look<SpriteRenderer>("Sprite", mixer.transform);
            // The mixer stands at x 200 with colour number 5.
            mixer.gameObject.AddComponent<MixerColorCollectible>().CurrentColNr = 5;
            Attractor<particleAttractorSpherical>("Swirl", mixer.transform, new Vector3(0, 3, 0)).target = mixer.transform;
            var trail = Add<particleAttractorSelf>("Trail", mixer.transform);
            // Turning -90 degrees about x points the trail's local +z straight up.
            trail.transform.localRotation = Quaternion.Euler(-90, 0, 0);
            var main = trail.GetComponent<ParticleSystem>().main;
            main.startSpeed = 2f;

            // The zone spans x 220..230. Its camera stands ahead of it at x 245, 4 m outside the
            // south road edge, and the screen at x 235 starts inactive.
            var zone = Box("CameraZone", objects, P(225, 3, -60), new Vector3(10, 6, 2 * HalfWidth + 4), true, IgnoreRaycastLayer).gameObject.AddComponent<CameraSwitchTrigger>();
            zone.MyCamera = Add<Cinemachine.CinemachineVirtualCamera>("ZoneCamera", objects);
            zone.MyCamera.transform.position = P(245, 4, -60 - HalfWidth - 4);
            zone.GOtoOn = Obj("ZoneScreen", objects, false);
            zone.GOtoOn.transform.position = P(235, 6, -60 - HalfWidth - 8);
            Look<MeshRenderer>("Screen", zone.GOtoOn.transform);
            zone.CarTag = "Player";
            zone.LookAtCar = zone.FollowCar = true;

            var lamp = Add<Light>("StreetLamp", objects);
            // x = 250 + 40 + 8 + 4 = 302, which is 4 m outside the east side's outer edge at 298,
            // level with the side's middle at z 0.
            lamp.transform.position = P(Straight + Radius + HalfWidth + 4, 6, 0);
            lamp.gameObject.AddComponent<DistanceOff>();

            // A path mover as the tracks have them: a kinematic body that its follower carries
            // to and fro above the road (TickingMachine gives it a PhisPause at the scene's load).
            var path = Add<PathCreation.PathCreator>("DronePath", objects);
            // Two points 80 m apart, 8 m above the road, from x -40 to 40 across the start line.
            path.path = new PathCreation.VertexPath(new[] { P(-40, 8, -60), P(40, 8, -60) }, true);
            var drone = Look<MeshRenderer>("Drone", objects).gameObject;
            drone.transform.position = P(-40, 8, -60);
            // A kinematic body moves only by its transform, so the follower positions it and
            // physics never pushes it.
            drone.AddComponent<Rigidbody>().isKinematic = true;
            drone.AddComponent<PathCreation.Examples.PathFollower>().pathCreator = path;
        }

        // The end of race screen: the result, the race board (one row a car), leaderboard, rewards.
        static void BuildScoreBoard()
        {
            var root = Obj("ScoreBoard");
            root.AddComponent<Canvas>();
            var board = root.AddComponent<ScoreBoardController>();
            root.AddComponent<UIAudioController>();
            var t = root.transform;
            var main = Panel("MainPanel", t);
            Label("Title", main.transform, "RACE FINISHED");
            Btn("NextButton", main, board.SwitchToNextPanel, "Continue");
            // The race board starts inactive; the main, leaderboard, reward and loading panels
            // start active.
            var race = Panel("RaceBoardPanel", t, false);
            Btn("RaceBoardNext", race, board.SwitchToNextPanel, "Continue");
            // The race board gets one row for each of LevelParameters.MaxCarsInRace cars; every
            // per-row array uses that length.
            int rows = LevelParameters.MaxCarsInRace;
            board.Numbers = new Text[rows];
            board.DriverName = new Text[rows];
            board.CarName = new Text[rows];
            board.BestTime = new Text[rows];
            board.TimeText = new Text[rows];
            board.EliminatedTexts = new Text[rows];
            board.Tiles = new Image[rows];
            board.RecordTimeIcons = new Image[rows];
            for (int i = 0; i < rows; i++)
            {
                board.Tiles[i] = Add<Image>("Row" + (i + 1), race.transform);
                var r = board.Tiles[i].transform;
                // Row numbers are fixed text: "1.", "2." and so on.
                board.Numbers[i] = Label("Number", r, (i + 1) + ".");
                board.DriverName[i] = Label("Driver", r, "");
                board.CarName[i] = Label("Car", r, "");
                board.BestTime[i] = Label("BestLap", r, "");
                board.TimeText[i] = Label("Time", r, "");
                board.EliminatedTexts[i] = Label("Eliminated", r, "ELIMINATED");
                // The ELIMINATED text exists on every row but starts disabled.
                board.EliminatedTexts[i].enabled = false;
                board.RecordTimeIcons[i] = Add<Image>("RecordIcon", r);
            }
            var leaderboard = Panel("LeaderboardPanel", t);
            Leaderboards.Build(leaderboard.transform, false);
            Btn("LeaderboardNext", leaderboard, board.SwitchToNextPanel, "Continue");
            var reward = Panel("RewardPanel", t);
            Btn("RewardNext", reward, board.SwitchToNextPanel, "Continue");
            Set(board, "mainPanel", main);
            Set(board, "currentActivePanel", main);
            Set(board, "RaceBoardPanel", race);
            Set(board, "LeaderboardPanel", leaderboard);
            Set(board, "RewardPanel", reward);
            Set(board, "loadingPanel", Panel("LoadingPanel", t));
            var rt = reward.transform;
            // One car image is created for each of LevelParameters.MaxCarsNumber cars.
            board.CarRewandImages = new Image[LevelParameters.MaxCarsNumber];
            for (int i = 0; i < board.CarRewandImages.Length; i++)
            {
                board.CarRewandImages[i] = Add<Image>("CarImage" + i, rt);
            }
            board.RewandCarPanel = Obj("CarPanel", rt);
            board.CarRewandNames = Label("CarName", board.RewandCarPanel.transform, "");
            board.RewandTrackPanel = Obj("TrackPanel", rt);
            board.TrackVariantsRewandImage = Add<Image>("TrackImage", board.RewandTrackPanel.transform);
            board.TrackRewandNames = Label("TrackName", board.RewandTrackPanel.transform, "");
            board.RewandMoneyPanel = Obj("MoneyPanel", rt);
            board.MoneyRewandValue = Label("Money", board.RewandMoneyPanel.transform, "");
            board.RewandStarsPanel = Obj("StarsPanel", rt);
            board.StarsCurrentTrackRewandNames = Label("StarsTrack", board.RewandStarsPanel.transform, "");
            board.StarsTab = new[] { Obj("Star1", board.RewandStarsPanel.transform), Obj("Star2", board.RewandStarsPanel.transform), Obj("Star3", board.RewandStarsPanel.transform) };
            board.RewandAnim = rt.gameObject.AddComponent<Animator>();
        }

        // Track objects: a colour collectible and a boost zone of its colour, an ice patch, the
        // infield's reset zone, the neon lap clock and the first race's tutorial triggers.
        static void BuildTrackObjects(GameState gs)
        {
            var objects = Obj("TrackObjects").transform;
            // The collectible spans x 38.5..41.5; the boost zone sits 25 m further on.
            var collectible = Box("ColorCollectible", objects, P(40, 1.5f, -60), new Vector3(3, 3, 2 * HalfWidth), true);
            collectible.gameObject.AddComponent<Light>();
            Look<SpriteRenderer>("Sprite", collectible.transform);
            collectible.gameObject.AddComponent<ColorChangeCollectible>().CurrentColNr = 2;
            // Its glow: particles drawn into it from above, eased (linear) and at a steady speed (move).
            Attractor<particleAttractorLinear>("GlowLinear", collectible.transform, new Vector3(0, 3, 0)).target = collectible.transform;
            Attractor<particleAttractorMove>("GlowMove", collectible.transform, new Vector3(0, 3, 3)).target = collectible.transform;

            // At 0.2 m thick and centred 0.1 m up, its bottom lies on the ground; it spans x
            // 61..71. It carries both the BoostZone tag and NitroZoneLayer.
            var boost = Box("BoostZone", objects, P(66, 0.1f, -60), new Vector3(10, 0.2f, 2 * HalfWidth), true, NitroZoneLayer);
            boost.tag = "BoostZone";
            Look<SpriteRenderer>("Sprite", boost.transform);
            boost.gameObject.AddComponent<ColorBoostZone>().ColorNr = 2;

            // It covers x -15..15 on the north straight, which cars heading -x cross just before
            // the ramp at -60..-70.
            var ice = Box("IcePatch", objects, P(0, 0.5f, 60), new Vector3(30, 1, 2 * HalfWidth), true);
            Set(ice.gameObject.AddComponent<DragModificatorOnTrack>(), "currentSurface", DragModificatorOnTrack.Surface.ice);

            // 480 × 70 m around Centre reaches z ±35. The straights' inner edges are at ±52, so 17
            // m of infield stays outside it; along x it ends at ±240, short of the ends' inner
            // edges at ±282.
            Box("InfieldReset", objects, P(0, 1, 0), new Vector3(2 * Straight - 20, 2, 70), true).gameObject.AddComponent<ResetCollision>();

            // It sits where Checkpoint0 is. At 16 × 4 × 40 it covers the east side's road between
            // the corners' tangent points, z -20..20.
            var clock = Box("NeonClock", objects, P(Straight + Radius, 2, 0), new Vector3(2 * HalfWidth, 4, 2 * Side), true).gameObject.AddComponent<NeonClockController>();
            var segments = new MeshRenderer[7];
            for (int i = 0; i < segments.Length; i++)
            {
                segments[i] = Look<MeshRenderer>("Digit" + i, clock.transform);
            }
            var digits = new Texture[10];
            for (int d = 0; d < digits.Length; d++)
            {
                // Ten 1 × 1 textures named "0" to "9", one per digit index.
                digits[d] = new Texture2D(1, 1) { name = d.ToString() };
            }
            Set(clock, "segments", segments);
            Set(clock, "comas", Add<MeshRenderer>("Comas", clock.transform));
            Set(clock, "digitsTextures", digits);

            BuildTrackside(objects);

            var tutorial = Obj("Tutorial", objects);
            Set(gs, "TutorialGO", tutorial);
            // x -40..-10 overlaps the start grid, whose rows run from x -10 back to -45.
            var gas = Box("TutorialGas", tutorial.transform, P(-25, 2, -60), new Vector3(30, 4, 2 * HalfWidth), true).gameObject.AddComponent<TutorialTrigger>();
            Set(gas, "tutorialNr", 0);
            // x 1..9 begins just past the finish line's trigger, which spans -1..1.
            var line = Box("TutorialLine", tutorial.transform, P(5, 2, -60), new Vector3(8, 4, 2 * HalfWidth), true).gameObject.AddComponent<TutorialTrigger>();
            Set(line, "tutorialNr", 1);
            // x 20..36 ends before the colour collectible at 38.5.
            var colour = Box("TutorialCollectible", tutorial.transform, P(28, 2, -60), new Vector3(16, 4, 2 * HalfWidth), true).gameObject.AddComponent<TutorialTrigger>();
            Set(colour, "tutorialNr", 2);
        }
    }
}
