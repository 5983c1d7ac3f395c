/*
 * Runs one race scene from the confirmed scene load to the results screen. OnSceneLoaded picks the
 * race mode and subscribes to controller events. PerformStart spawns bots and then players through
 * CarSeter, builds each player's HUD, camera and FMOD listener, and starts the pre-race wait and
 * countdown; the cars stay frozen until the countdown ends. During the race, cars report progress,
 * laps and finishes back here. CarsList holds one CarInfo per car and is kept sorted by distance,
 * while FinishedCarsList records the finish order. TickingMachine drives Tick, Timer, pause and
 * resume, and Rewired controller events rebuild input rules or pause the game when a pad is lost.
 * When a player finishes, the scoreboard and victory screen are filled. A single-player result is
 * then written into LevelParameters: stars, best times, leaderboard uploads, unlocks, money and
 * achievements, followed by a save.
 */
using System;
using FMODUnity;
using Rewired;
using SGP;
using WeldaVan;
using WeldaVan.Application;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Utility;
using UnityStandardAssets.Vehicles.Car;

public class GameState : MonoBehaviour
{
    /// <summary>
    /// Set through RegisterCarSeter. PerformStart uses it to choose the bot cars, and SpawnBots and
    /// SpawnPlayers use it to create every car in the race.
    /// </summary>
    public CarSeter CarSeter;
    /// <summary>
    /// Holds one entry per car, added by RegisterCar and rebuilt empty by InitRace. It is re-sorted
    /// by RealDistance, farthest first, whenever progress arrives, so a list index is a race
    /// position and not an Id. Always look a car up by comparing Id with CarController.CarID.
    /// </summary>
    public System.Collections.Generic.List<GameState.CarInfo> CarsList;
    public GlobalHudController globalHud;
    public WaypointCircuit Circuit;
    public RadioController radio;

    public GameObject PlayerHud_prefab;
    public GameObject PlayerCamera;
    public GameObject GlobalHud_prefab;
    public GameObject GlobalHud_VariantMulti_prefab;
    public ScoreBoardController ScoreBoardController;
    public PauseMenuController PauseMenuController;
    public JoystickDisconnectedPanelController JoystickDisconnectedPanelController;
    private CarsRecorder carsRecorder;
    private MiniMap_EnviroObject mapEnviroObj;

    /// <summary>
    /// Indexed by player number 0–3. Each slot is filled from that player's camera in
    /// SetHudAndCameraAndAudioMode, then enabled and handed to every car in SetAudioMode; slots
    /// left null are skipped.
    /// </summary>
    public FMODUnity.StudioListener[] AudioListeners = new FMODUnity.StudioListener[4];
    /// <summary>
    /// The countdown's starting value. CountDown sets it back to 5 at its start and again whenever
    /// the game is paused mid-count.
    /// </summary>
    int countdownInSeconds = 5;
    public int CheckpointsNumber;
    bool IsPause;
    bool GenerateAutoDemoBot;
    [SerializeField] float inactiveMouseTrashhold = 5f;
    [HideInInspector] public LevelParameters.BotSkillsLevelEnum BotSkills = LevelParameters.BotSkillsLevelEnum.Medium;
    /// <summary>
    /// Culling masks indexed by owner number. The first array serves the single-screen camera, and
    /// playersMultiLayerMasks serves each splitscreen camera.
    /// </summary>
    [SerializeField] LayerMask[] playersLayerMasks = new LayerMask[4];
    [SerializeField] LayerMask[] playersMultiLayerMasks = new LayerMask[4];
    float mouseUseTimeTrashhold = 5f;
    /// <summary>
    /// Bot driver names, indexed by the car's registration number (IDnr) in RegisterCar rather than
    /// by a separate bot counter.
    /// </summary>
    string[] BotNames = new string[] { "Rich", "Vlad", "Jen", "Sergio", "Eva", "Lin", "Bart", "Sly", "Sara", "Lolek" };

    public string[] CarNames = new string[] {"MainMenu.CarName.126p",
                                            "MainMenu.CarName.125p",
                                            "MainMenu.CarName.polonez",
                                            "MainMenu.CarName.syrena",
                                            "MainMenu.CarName.zuk",
                                            "MainMenu.CarName.dacia",
                                            "MainMenu.CarName.bulgalp8",
                                            "MainMenu.CarName.rocar",
                                            "MainMenu.CarName.bulgalpA110",
                                            "MainMenu.CarName.130RS",
                                            "MainMenu.CarName.rapid",
                                            "MainMenu.CarName.favorit",
                                            "MainMenu.CarName.tatra",
                                            "MainMenu.CarName.trabant",
                                            "MainMenu.CarName.wartburg",
                                            "MainMenu.CarName.melkus",
                                            "MainMenu.CarName.p70",
                                            "MainMenu.CarName.moskwicz",
                                            "MainMenu.CarName.uaz",
                                            "MainMenu.CarName.samara",
                                            "MainMenu.CarName.wolga"
                                            };

    /// <summary>
    /// Player HUDs indexed by owner number. A slot stays null for a player who has no HUD, which is
    /// why SetHudSettup and DisplayTutorialOnHud test it before use.
    /// </summary>
    public CarHudController[] hud_Controll = new CarHudController[4];
    /// <summary>
    /// Counts one collected item. InitRace sets the count back to zero at the start of each race.
    /// </summary>
    public void RegisterCollectibe()
    {
        ColectibleCount++;
    }
    /// <summary>
    /// One car's race record. Id is the number RegisterCar returned, and CarOwner copies the car's
    /// CarOwnerID: 0 and up for players, below 0 for bots. RealDistance equals Lap * 10 +
    /// LapProgress and is the sort key for CarsList.
    /// </summary>
    [System.Serializable]
    public class CarInfo
    {
        public int Id;
        public string DriverName;
        public CarController Car;
        public float LapProgress;
        public int Lap;
        public float RealDistance;
        public int CarOwner;
        public bool IsAlive;
        public float RaceTime;
        public float BestLapTime;
        public float SecondBestLapTime;
        public float LapTime;
        public bool isFinished;
    }
    Vector3 LastMousePosition;
    float inactiveMouseTimer;
    bool isCursorJustLocked;

    /// <summary>
    /// Only subscribes to the loader and creates the enemy list. All race setup waits until
    /// OnSceneLoaded fires, and PerformStart later clears and refills the list for challenge races.
    /// </summary>
    void Awake()
    {
        MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        EnemyCarsNumbersTab = new System.Collections.Generic.List<int>();
    }

    /// <summary>
    /// Handler for MELMERENSceneManager.LoadingConfirmed, which Awake subscribes and OnDestroy
    /// removes. It sets the mode, global HUD and input rules, then hands over to PerformStart.
    /// </summary>
    private void OnSceneLoaded(Scene scene)
    {
        Debug.Log("OnSceneLoaded");
        Debug.Log(MELMERENSceneManager.CurrentScene);
        Debug.Log(SceneManager.GetActiveScene().buildIndex);
        // Only the scene the loader reports as current, or the scene that is already active,
        // starts the race. Any other scene confirmed by the loader is ignored, so setup does not
        // run twice.
        if (scene.buildIndex == MELMERENSceneManager.CurrentScene || scene.buildIndex == SceneManager.GetActiveScene().buildIndex)
        {
            SceneManager.SetActiveScene(scene);

            // A mode chosen in the menus (anything other than Null) wins. Otherwise the serialized
            // startGameMode is used, so a race scene can also start without the menus having set a
            // mode.
            if (LevelParameters.SelectedRaceMode != LevelParameters.RaceModeEnum.Null)
            {
                SetGameMode(LevelParameters.SelectedRaceMode);
            }
            else
            {
                SetGameMode(startGameMode);
            }
            // The mode must exist and know this GameState before anything reads Laps, IsMulti or
            // PlayersNr from it below.
            CurrentMode.RegisterGamestate(this);
            MaxLaps = CurrentMode.Laps;

            if (CurrentMode.IsMulti)
            {
                // Splitscreen and single-screen races use separate global HUD prefabs. The
                // instance is kept only so the reference exists; the HUD itself is reached through
                // globalHud, which the HUD registers.
                globalHudMulti = Instantiate(GlobalHud_VariantMulti_prefab);
            }
            else
            {
                globalHudSingle = Instantiate(GlobalHud_prefab);
            }

            // Every active player gets both handlers, so adding or removing a controller reaches
            // DetectControllersChange. Players from PlayersNr upward are not watched.
            for (int i = 0; i < CurrentMode.PlayersNr; i++)
            {
                ReInput.players.GetPlayer(i).controllers.ControllerRemovedEvent += DetectControllersChange;
                ReInput.players.GetPlayer(i).controllers.ControllerAddedEvent += DetectControllersChange;
            }

            // Remembers how many players were subscribed, so OnDestroy removes exactly that many
            // handlers even if the mode changes later.
            initializedPlayers = CurrentMode.PlayersNr;
            EstablishPlayerSteeringRule();

            Debug.Log("PerformStart");
            PerformStart();
        }
    }

    int initializedPlayers;
    /// <summary>
    /// Undoes every subscription made in OnSceneLoaded and PerformStart, so the static events on
    /// TickingMachine and the loader hold no handler of this destroyed component. A collection is
    /// forced once the scene's race objects are released.
    /// </summary>
    void OnDestroy()
    {
        for (int i = 0; i < initializedPlayers; i++)
        {
            ReInput.players.GetPlayer(i).controllers.ControllerRemovedEvent -= DetectControllersChange;
            ReInput.players.GetPlayer(i).controllers.ControllerAddedEvent -= DetectControllersChange;
        }
        TickingMachine.Tick -= Timer;
        TickingMachine.Tick -= Tick;
        TickingMachine.OnPauseGame -= OnPauseGame;
        TickingMachine.OnResumeGame -= OnResumeGame;

        MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
        GC.Collect();
        Debug.Log("GameState - Destroyed");
    }

    /// <summary>
    /// Order matters here. Ticking handlers come first, then race indices are copied from
    /// LevelParameters, then the bot cars are chosen, then InitRace spawns the cars. PrepareRace
    /// can only build HUDs and cameras after CarsList is filled. The race then starts through the
    /// cutscene if there is one, or at once.
    /// </summary>
    private void PerformStart()
    {
        TickingMachine.Tick += Timer;
        TickingMachine.Tick += Tick;
        TickingMachine.OnPauseGame += OnPauseGame;
        TickingMachine.OnResumeGame += OnResumeGame;
        IsPause = false;
        // Clears any pause left over from an earlier scene, so the countdown and the Timer do not
        // start in a paused state.
        TickingMachine.ResetPause();

        GenerateAutoDemoBot = false;

        CurrentTrackIndex = LevelParameters.LastSelectedTrackIndex;
        CurrentTrackVariantIndex = LevelParameters.LastSelectedVariantIndex;
        CurrentChallangeRaceIndex = LevelParameters.LastSelectedChallangeIndex;
        CurrentGPRaceIndex = LevelParameters.LastSelectedGPRaceIndex;
        Debug.Log($"CurrentGPRaceIndex = {CurrentGPRaceIndex}");
        IsPhotomode = false;

        // A challenge race takes its list of enemy car numbers from the challenge's race
        // conditions. Every other gameplay mode matches the bots to the category of the first car
        // in the tuning table.
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
        {
            EnemyCarsNumbersTab.Clear();
            EnemyCarsNumbersTab.AddRange(SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].EnemyCarsNumbersTab);
        }
        else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
        {
            CarSeter.FindBotCarsFited2PlayerCarCat(LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab);
        }
        else
        {
            CarSeter.FindBotCarsFited2PlayerCarCat(LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab);
        }
        // InitRace must run before PrepareRace, because PrepareRace walks CarsList to attach HUDs
        // and cameras and to freeze the cars.
        InitRace();
        PrepareRace();
        // When a cutscene manager is registered, the start sequence plays first and Tick later
        // calls StartRace once StartRaceDelay has passed or player 0 presses a button.
        if (cutsceneManager)
        {
            cutsceneManager.PlayStartSequence();
        }
        else
        {
            StartRace();
        }
    }

    /// <summary>
    /// The tutorial object is hidden once the tutorial has been passed, and shown only in a quick
    /// race that has not passed it. In any other mode an unpassed tutorial keeps whatever active
    /// state the scene gave it.
    /// </summary>
    void PrepareForTutorial()
    {
        if (TutorialGO)
        {
            if (LevelParameters.ItIsTutorialPassed)
            {
                TutorialGO.SetActive(false);
            }
            else
            {
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace && !LevelParameters.ItIsTutorialPassed)
                {
                    TutorialGO.SetActive(true);
                }
            }
        }
    }

    [SerializeField] private GameObject TutorialGO;

    /// <summary>
    /// Sets up the pre-race state: a clean HUD, every car frozen until CountDown releases it,
    /// keyboard input mode, and a new listRotated buffer for SortCarListByRealDistanceRotated.
    /// </summary>
    private void PrepareRace()
    {
        SetHudAndCameraAndAudioMode(LevelParameters.HudSetupEnum.Clean);
        for (int i = 0; i < CarsList.Count; i++)
        {
            CarsList[i].Car.FrezeCar(true);
        }

        CurrentMode.ChangeInputMode(LevelParameters.SteeringControllerEnum.Keyboard);
        listRotated = new System.Collections.Generic.List<GameState.CarInfo>();
    }

    public CutsceneManager cutsceneManager;
    public PhotoModeManager photoModeManager;
    private int lastspawnedBotnameID;
    public void RegisterRadioController(RadioController value)
    {
        radio = value;
        radio.isGameStart = false;
        // The race's radio loads the saved station (and stores the profile), as the menu starts its own.
        radio.StartRadio();

    }

    /// <summary>
    /// Resets the per-race counters and rebuilds the car lists. Bots are spawned before players,
    /// which RegisterCar depends on when it picks bot names. CarsInRace starts as the full car
    /// count, and SetEliminationHudChange lowers it as cars are eliminated.
    /// </summary>
    private void InitRace()
    {
        AchCorrectlyDriving = 0;
        AchFavoriteColor = 0;
        AchClearLevel = 0;
        AchNoHit = 0;
        ColectibleCount = 0;
        AchSpeedyBoy = 0;
        CarsList = new System.Collections.Generic.List<GameState.CarInfo>();
        SpawnBots(CurrentMode.Bots);
        SpawnPlayers(CurrentMode.PlayersNr);
        CarsInRace = CarsList.Count;
        IsRaceEnding = false;
        carsOnFinishCount = 0;
        FinishedCarsList = new System.Collections.Generic.List<GameState.CarInfo>();
    }

    /// <summary>
    /// Receives the new count of remaining cars. Every car with a HUD gets the updated count, and
    /// every car except the eliminated one is told who dropped out, matched by CarID.
    /// </summary>
    public void SetEliminationHudChange(int newCarsInRace, CarController eliminatedCar)
    {
        CarsInRace = newCarsInRace;
        for (int i = 0; i < CarsList.Count; i++)
        {
            if (CarsList[i].Car.Hud)
            {
                CarsList[i].Car.Hud.UpdateCarsInRaceText(newCarsInRace);
                if (CarsList[i].Car.CarID != eliminatedCar.CarID)
                {
                    CarsList[i].Car.Hud.ShowSomeoneEliminatedText(eliminatedCar.CarName);
                }
            }
        }
    }


    /// <summary>
    /// Replaces the mode component on this GameObject. Only AutoDemo, TimeAttackMode and
    /// LastManStand add a new component. The value is saved back into LevelParameters, and the
    /// shared race settings are copied onto the new mode.
    /// </summary>
    public void SetGameMode(LevelParameters.RaceModeEnum value)
    {
        // DestroyImmediate removes the old mode at once instead of at the end of the frame, so two
        // mode components never sit side by side on this object.
        DestroyImmediate(CurrentMode);
        switch (value)
        {
            case LevelParameters.RaceModeEnum.AutoDemo:
                CurrentMode = gameObject.AddComponent<AutoDemoMode>();
                break;
            case LevelParameters.RaceModeEnum.TimeAttackMode:
                CurrentMode = gameObject.AddComponent<TimeAttackMode>();
                break;
            case LevelParameters.RaceModeEnum.LastManStand:
                CurrentMode = gameObject.AddComponent<LastManStandMode>();
                break;
        }
        LevelParameters.SelectedRaceMode = value;
        // Split screen, player count and ghost settings are copied from LevelParameters every time
        // the mode changes; a mode with no playable input (the auto demo) keeps its zero players.
        CurrentMode.IsMulti = LevelParameters.isSplitscreen;
        CurrentMode.PlayersNr = CurrentMode.IsPlayableInput ? LevelParameters.SelectedPlayers : 0;
        CurrentMode.IsGhost = LevelParameters.isGhost;
    }

    /// <summary>
    /// Called by TickingMachine every tick. Before the countdown starts, it counts the pre-race
    /// wait up to StartRaceDelay. Once IsCountDownStart is true, which StartRace sets, Tick does
    /// nothing more, so StartRace fires from here at most once.
    /// </summary>
    private void Tick(float DeltaTime)
    {
        if (!IsCountDownStart)
        {
            if (invokeStartTimer < StartRaceDelay)
            {
                // Any button pressed by player 0 jumps the timer to StartRaceDelay, so the next
                // tick skips the cutscene and starts the race.
                if (player_p1.GetAnyButtonDown())
                {
                    invokeStartTimer = StartRaceDelay;
                }
                else
                {
                    // During the last second of the wait, the gameplay cameras are switched on
                    // again on every tick. With StartRaceDelay 4, this begins once the timer
                    // reaches 3.
                    if (invokeStartTimer + 1f >= StartRaceDelay)
                    {
                        for (int i = 0; i < cutsceneManager.GameplayCameras.Count;i++)
                        {
                            if(cutsceneManager.GameplayCameras[i] != null)
                            {
                                cutsceneManager.GameplayCameras[i].SetActive(true);
                            }
                        }
                    }
                    invokeStartTimer += DeltaTime;
                }
            }
            else
            {
                // The wait is over: the cutscene is cut short if one exists, then the countdown
                // begins.
                if (cutsceneManager )
                {
                    cutsceneManager.SkipCurrentCutscene();
                }
                StartRace();
                Debug.Log("StartRace");
            }
        }
    }
    /// <summary>
    /// Pre-race time in seconds, advanced by the tick's DeltaTime and compared with StartRaceDelay.
    /// </summary>
    float invokeStartTimer;
    /// <summary>
    /// Length of the pre-race wait in seconds, set from outside the inspector. Player 0 can end it
    /// early with any button.
    /// </summary>
    [HideInInspector] public float StartRaceDelay;


    [HeaderAttribute("Game Mode Settings")]
    [SerializeField] public int MaxLaps;
    /// <summary>
    /// The active race mode component, set by SetGameMode. Laps, bot and player counts,
    /// splitscreen, ghost and hudSetup are all read from it.
    /// </summary>
    [SerializeField] public GameMode CurrentMode;
    [SerializeField] public int CurrentTrackIndex;
    [SerializeField] public int CurrentTrackVariantIndex;
    [SerializeField] public int CurrentGPRaceIndex;
    [SerializeField] public int CurrentChallangeRaceIndex;
    [HideInInspector] public System.Collections.Generic.List<int> EnemyCarsNumbersTab;

    /// <summary>
    /// Race clock in seconds. Timer adds to it while IsTimerRunning is set and the game is not
    /// paused, and CountDown sets it to zero at the start signal.
    /// </summary>
    public float GlobalTime;
    public float GhostmodePlayerLapTime;
    [HideInInspector] public bool IsTimerRunning;
    [HideInInspector] public bool IsCountDownStart;
    /// <summary>
    /// The next registration number. RegisterCar hands it out and then increments it, so Ids run 0,
    /// 1, 2 and so on in spawn order, bots first.
    /// </summary>
    int IDnr;
    /// <summary>
    /// Once true, positions are no longer re-sorted, controller changes are ignored, and a bot's
    /// finish refreshes the scoreboard.
    /// </summary>
    public bool IsRaceEnding;
    public int CarsInRace;
    [SerializeField] public int PlayerCarNumber;
    [SerializeField] public int BotsNumber;
    public bool IsDeviceChanged;

    LevelParameters.RaceModeEnum startGameMode;
    public SoundsController globalSoundsController;
    /// <summary>
    /// Buffer for SortCarListByRealDistanceRotated: CarsList in reverse, nearest to the start
    /// first. PrepareRace creates it.
    /// </summary>
    System.Collections.Generic.List<GameState.CarInfo> listRotated;
    private GameObject globalHudMulti;
    private GameObject globalHudSingle;
    /// <summary>
    /// Cars in the order they crossed the finish. In a ghost race only cars with owner -1 are
    /// added. EndOfRace uses a car's index here for its finishing position.
    /// </summary>
    public System.Collections.Generic.List<GameState.CarInfo> FinishedCarsList;
    int carsOnFinishCount;
    public int AchCorrectlyDriving;
    public int AchFavoriteColor;
    public int AchClearLevel;
    public int AchNoHit;
    public int AchSpeedyBoy;
    public int ColectibleCount;

    /// <summary>
    /// Calls StartRecording and then StartPlaying on the recorder, so RegisterCarRecorder must have
    /// run before this.
    /// </summary>
    public void StartRecordingAndPlayOldRecord()
    {
        carsRecorder.StartRecording();
        carsRecorder.StartPlaying();

    }
    /// <summary>
    /// The Register methods below let scene objects hand themselves to GameState. Each one stores
    /// the reference and overwrites any earlier one.
    /// </summary>
    public void RegisterCarRecorder(CarsRecorder recorder)
    {
        carsRecorder = recorder;
    }
    public void RegisterJoystickDisconnectedPanelController(JoystickDisconnectedPanelController controller)
    {
        this.JoystickDisconnectedPanelController = controller;
    }
    public void RegisterMapEnviroObject(MiniMap_EnviroObject enviroObject)
    {
        mapEnviroObj = enviroObject;
    }
    public void RegisterGlobalSoundsController(SoundsController controller)
    {
        globalSoundsController = controller;
    }

    /// <summary>
    /// Rewired player 0, refreshed in EstablishPlayerSteeringRule. Tick reads it to let player 0
    /// skip the pre-race wait.
    /// </summary>
    Rewired.Player player_p1;
    Rewired.Player player_p2;
    public bool IsPhotomode;

    /// <summary>
    /// Handles a controller being added to or removed from a subscribed player. Nothing happens
    /// while the race is ending or the game is paused. Within that check, a removed pad pauses the
    /// game unless that player's car has already finished or been eliminated.
    /// </summary>
    private void DetectControllersChange(ControllerAssignmentChangedEventArgs args)
    {
        Debug.Log("DetectControllersChange()");
        if (IsRaceEnding)
        {
            return;
        }
        if (IsPause)
        {
            return;
        }
        // In Rewired, state is true when a controller was assigned to the player. The rule sets
        // are then rebuilt so the new pad takes over.
        if (args.state)
        {
            EstablishPlayerSteeringRule();
        }
        else
        {

            // If the player who lost the pad has a car that is finished or eliminated, the method
            // returns and the race carries on without a pause.
            for (int i = 0; i < CarsList.Count; i++)
            {
                if (CarsList[i].CarOwner == args.player.id)
                {
                    if (CarsList[i].isFinished || !CarsList[i].IsAlive)
                    {
                        return;
                    }
                }
            }
            // Flags the pause as caused by a missing controller before pausing. The steering rules
            // are rebuilt for the reduced set of pads, and the disconnect panel opens on that
            // player's HUD.
            TickingMachine.ImInNoController = true;
            TickingMachine.SetPause(true);
            EstablishPlayerSteeringRule();
            hud_Controll[args.player.id].joystickDisconnected.Show(args.player.id);

        }
    }

    /// <summary>
    /// Rebuilds every active player's controller-map rule sets from how many pads are connected,
    /// then applies them. It runs at setup, when a controller changes, and on resume, so its result
    /// always follows the current pads.
    /// </summary>
    public void EstablishPlayerSteeringRule()
    {
        Debug.Log("@@@@ Ruleset EstablishPlayerSteeringRule");

        player_p1 = ReInput.players.GetPlayer(0);
        // Clears the old rule sets first, so repeated calls do not stack rules on top of one
        // another.
        for (int i = 0; i < CurrentMode.PlayersNr; i++)
        {
            ReInput.players.GetPlayer(i).controllers.maps.mapEnabler.ruleSets.Clear();
        }

        // The sum covers Rewired players 0–3 whatever PlayersNr is. A pad held by an inactive
        // player therefore still counts toward the total.
        int joystickCountSum = ReInput.players.GetPlayer(0).controllers.joystickCount + ReInput.players.GetPlayer(1).controllers.joystickCount +
                                ReInput.players.GetPlayer(2).controllers.joystickCount + ReInput.players.GetPlayer(3).controllers.joystickCount;
        Debug.Log("@@@@ joystickCountSum = " + joystickCountSum);

        // There are at least as many pads as players, so every active player gets the pad rule
        // set. Example: one player and two pads gives player 0 "inSingle_pad".
        if (joystickCountSum >= CurrentMode.PlayersNr) // every player has a pad
        {
            for (int i = 0; i < CurrentMode.PlayersNr; i++)
            {
                ReInput.players.GetPlayer(i).controllers.maps.mapEnabler.ruleSets.Add(ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inSingle_pad"));
                Debug.Log("@@@@ gracz = " + i + " inSingle_pad");
            }
        }
        else
        {
            // Fewer pads than players: first, each active player holding exactly one pad gets the
            // pad rule set.
            for (int i = 0; i < CurrentMode.PlayersNr; i++)
            {
                if (ReInput.players.GetPlayer(i).controllers.joystickCount == 1)// context 2, only one player
                {
                    ReInput.players.GetPlayer(i).controllers.maps.mapEnabler.ruleSets.Add(ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inSingle_pad"));
                    Debug.Log("@@@@ gracz = " + i + " inSingle_pad");
                }
            }
            // Any remaining gap is filled with keyboard rule sets given to the last players. A gap
            // of 1 gives the last player "inSingle_keyboard_p1". A gap of 2 splits the keyboard
            // between the last two players. A gap of three or more adds no keyboard rule set.
            if (CurrentMode.PlayersNr - joystickCountSum != (0)) // in that moment there is a player without joystick
            {
                if (CurrentMode.PlayersNr - joystickCountSum == 1) // context 3, singleplayer and one player without pad
                {
                    // The last player's index. Example: with 2 players and 1 pad, the gap is 1, so
                    // player 1 takes the keyboard while player 0 holds the pad.
                    int playerIndex = Mathf.Clamp((CurrentMode.PlayersNr - 1), 0, CurrentMode.PlayersNr);
                    ReInput.players.GetPlayer(playerIndex).controllers.maps.mapEnabler.ruleSets.Add(ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inSingle_keyboard_p1"));
                    Debug.Log("@@@@ gracz bez pada = " + (CurrentMode.PlayersNr - 1) + " inSingle_keyboard_p1");
                }
                else if (CurrentMode.PlayersNr - joystickCountSum == 2) // context 4 a player without pad is either player 1 or 2
                {
                    // The last two player indices. Example: with 2 players and no pads, player 0
                    // gets "inSplitscreen_p1" and player 1 gets "inSplitscreen_p2".
                    int playerIndex = Mathf.Clamp((CurrentMode.PlayersNr - 2), 0, CurrentMode.PlayersNr);
                    int playerIndex2 = Mathf.Clamp((CurrentMode.PlayersNr - 1), 0, CurrentMode.PlayersNr);
                    ReInput.players.GetPlayer(playerIndex).controllers.maps.mapEnabler.ruleSets.Add(ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inSplitscreen_p1"));
                    ReInput.players.GetPlayer(playerIndex2).controllers.maps.mapEnabler.ruleSets.Add(ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inSplitscreen_p2"));
                    Debug.Log("@@@@ gracz bez pada = " + playerIndex + " inSplitscreen_p1");
                    Debug.Log("@@@@ gracz bez pada = " + playerIndex2 + " inSplitscreen_p2");
                }
            }
        }
        // Apply changes
        for (int i = 0; i < CurrentMode.PlayersNr; i++)
        {
            // Rule-set changes take effect only once Apply runs on each player's map enabler.
            ReInput.players.GetPlayer(i).controllers.maps.mapEnabler.Apply();
        }
    }


    /// <summary>
    /// Spawns one player car for each player index from 0 to value minus 1. InitRace calls it after
    /// SpawnBots.
    /// </summary>
    private void SpawnPlayers(int value)
    {
        for (int i = 0; i < value; ++i)
        {
            CarSeter.SetPlayerCar(i);
        }
    }
    /// <summary>
    /// Creates the player HUDs and cameras, links them to the cars, the minimap, the cutscene and
    /// the audio, and sets the HUD layout. A single-screen race gets one view, while splitscreen
    /// gets one view per player-owned car.
    /// </summary>
    private void SetHudAndCameraAndAudioMode(LevelParameters.HudSetupEnum newHudSetup)
    {
        if (!CurrentMode.IsMulti)
        {
            for (int i = 0; i < CarsList.Count; i++)
            {
                // Single screen: only the first car owned by player 0, or by owner -3 (the auto
                // demo car), gets a view, and it always uses HUD slot 0. The break below stops the
                // loop after that car.
                if (CarsList[i].CarOwner == 0 || CarsList[i].CarOwner == -3)
                {
                    int owner = 0;
                    var hud = Instantiate(PlayerHud_prefab);
                    hud.SetActive(true);
                    hud_Controll[owner] = hud.GetComponent<CarHudController>();
                    var pCamera = Instantiate(PlayerCamera);
                    var camController = pCamera.GetComponent<CarCameraController>();
                    CarsList[i].Car.RegisterCarHud(hud_Controll[owner]);
                    CarsList[i].Car.RegisterCarCamera(camController);
                    camController.RegisterCar(CarsList[i].Car.transform);

                    hud_Controll[owner].RegisterCarCamera(camController);
                    globalHud.RegisterHudCamera(camController.Camera);
                    pCamera.layer = 5;
                    hud.layer = 5;
                    // Picks the culling mask for this view by owner slot.
                    camController.Camera.cullingMask = playersLayerMasks[owner];
                    if(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID == 2)
                    {
                        camController.TerrainLayer_RenderDist = 0;
                    }

                    AudioListeners[owner] = pCamera.GetComponentInChildren<FMODUnity.StudioListener>(true);

                    // With only one listener slot filled, this call enables slot 0 and registers
                    // it with every car.
                    SetAudioMode();
                    hud_Controll[owner].SetHudSettup(newHudSetup);
                    globalHud.SetHudSettup(newHudSetup, CurrentMode.PlayersNr);


                    // A scene without a cutscene manager starts the race at once (PerformStart).
                    if (cutsceneManager)
                    {
                        // Added cameras are the ones Tick switches back on near the end of the
                        // pre-race wait. A scene without a cutscene manager starts the race at
                        // once (see PerformStart).
                        cutsceneManager.GameplayCameras.Add(pCamera);
                    }
                    if(photoModeManager != null)
                    {
                        photoModeManager.GameplayCamera = pCamera;
                    }

                    // The minimap gets the track layout and then every car. The second argument
                    // marks player 0's own car.
                    hud_Controll[owner].Minimap.RegisterEnviroMap(mapEnviroObj.TrackLayout, mapEnviroObj.Size, mapEnviroObj.MapPositionPivot, mapEnviroObj.MapScalePivot);
                    for (int carInfoIndex = 0; carInfoIndex < CarsList.Count; carInfoIndex++)
                    {
                        hud_Controll[owner].Minimap.RegisterMiniMapWorldObject(CarsList[carInfoIndex].Car.MiniMapWorldObject, CarsList[carInfoIndex].CarOwner == 0);
                    }

                    break;
                }
            }
        }

        //   -------------------   SPLITSCREEN   ---------------------

        else
        {
            // Splitscreen: every car with owner 0 or above gets its own HUD and camera, indexed by
            // owner. SetSplitscreen lays the camera out using its owner number and the player
            // count.
            for (int i = 0; i < CarsList.Count; i++)
            {
                if (CarsList[i].CarOwner >= 0)
                {
                    int owner = CarsList[i].CarOwner;
                    var hud = Instantiate(PlayerHud_prefab);
                    hud.SetActive(true);
                    hud_Controll[owner] = hud.GetComponent<CarHudController>();
                    var pCamera = Instantiate(PlayerCamera);
                    var camController = pCamera.GetComponent<CarCameraController>();
                    CarsList[i].Car.RegisterCarHud(hud_Controll[owner]);
                    CarsList[i].Car.RegisterCarCamera(camController);
                    camController.RegisterCar(CarsList[i].Car.transform);
                    hud_Controll[owner].RegisterCarCamera(camController);
                    pCamera.layer = 8;
                    hud.layer = 8;
                    camController.Camera.cullingMask = playersMultiLayerMasks[owner];
                    camController.SetSplitscreen(owner, CurrentMode.PlayersNr);
                    if(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID == 2)
                    {
                        camController.TerrainLayer_RenderDist = 0;
                    }

                    // Render distance, LOD bias and post-processing are set for each splitscreen
                    // camera. The single-screen branch does not call this.
                    SetXbox_PerfoSettings(camController);

                    hud_Controll[owner].SetHudSettup(newHudSetup);

                    AudioListeners[owner] = pCamera.GetComponentInChildren<FMODUnity.StudioListener>(true);

                    if (cutsceneManager)
                    {
                        cutsceneManager.GameplayCameras.Add(pCamera);
                    }
                    hud_Controll[owner].Minimap.RegisterEnviroMap(mapEnviroObj.TrackLayout, mapEnviroObj.Size, mapEnviroObj.MapPositionPivot, mapEnviroObj.MapScalePivot);
                    for (int carInfoIndex = 0; carInfoIndex < CarsList.Count; carInfoIndex++)
                    {
                        // Each player's minimap marks only the car that player owns.
                        hud_Controll[owner].Minimap.RegisterMiniMapWorldObject(CarsList[carInfoIndex].Car.MiniMapWorldObject, CarsList[carInfoIndex].CarOwner == owner);
                    }
                }

            }
            // The global HUD registers its own child camera. In single-screen mode it registers
            // the player camera instead.
            globalHud.RegisterHudCamera(globalHud.GetComponentInChildren<Camera>());
            SetAudioMode();
            globalHud.SetHudSettup(newHudSetup, CurrentMode.PlayersNr);
        }
    }


    public void RegisterPhotoModeManager (PhotoModeManager value)
    {
        photoModeManager = value;
        Debug.Log("RegisterPhotoModeManager");
    }

    void SetSwitch_PerfoSettings(CarCameraController cam_Controll)
    {
    }

    /// <summary>
    /// Tunes a splitscreen camera by player count. Three or four players shorten the render
    /// distance, and four players also change the LOD bias. Every camera gets post-processing, fast
    /// approximate antialiasing, and a volume trigger on its own transform.
    /// </summary>
    void SetXbox_PerfoSettings(CarCameraController cam_Controll)
    {
        if (LevelParameters.SelectedPlayers == 4)
        {
            cam_Controll.NoSkyLayers_RenderDist = LevelParameters.RenderDistInXboxSplitscreen4p;
        }
        if (LevelParameters.SelectedPlayers == 3)
        {
            cam_Controll.NoSkyLayers_RenderDist = LevelParameters.RenderDistInXboxSplitscreen3p;
        }

        // lodBias
        if (LevelParameters.SelectedPlayers == 4)
        {
            // QualitySettings.lodBias is global in Unity, so this setting reaches every camera,
            // not just the one passed in.
            QualitySettings.lodBias = LevelParameters.XboxSplitscreenFourPlayers_LodBias;
        }
        cam_Controll.Camera.GetUniversalAdditionalCameraData().renderPostProcessing = true;
        cam_Controll.Camera.GetUniversalAdditionalCameraData().antialiasing = AntialiasingMode.FastApproximateAntialiasing;
        cam_Controll.Camera.GetUniversalAdditionalCameraData().volumeTrigger = cam_Controll.Camera.transform;
    }
    /// <summary>
    /// Enables and numbers each filled listener slot from 0 to PlayersNr minus 1, then registers
    /// every listener with every car. Example: two players and five cars give ten registrations.
    /// </summary>
    private void SetAudioMode()
    {
        for (int i = 0; i < CurrentMode.PlayersNr; i++)
        {
            if (AudioListeners[i] == null)
            {
                continue;
            }
            AudioListeners[i].enabled = true;
            AudioListeners[i].ListenerNumber = i;
            for (int carInfoIndex = 0; carInfoIndex < CarsList.Count; carInfoIndex++)
            {
                CarsList[carInfoIndex].Car.RegisterAudioListeners(AudioListeners[i], i);
            }
        }
    }


    /// <summary>
    /// Spawns value bots. With an AutoDemo HUD setup, only the first bot is created with
    /// SetBot(true), because the flag is cleared right after.
    /// </summary>
    private void SpawnBots(int value)
    {
        if (value != 0)
        {
            if (CurrentMode.hudSetup == LevelParameters.HudSetupEnum.AutoDemo)
            {
                GenerateAutoDemoBot = true;
            }
            for (int i = 0; i < value; ++i)
            {
                if (GenerateAutoDemoBot)
                {
                    CarSeter.SetBot(true);
                    GenerateAutoDemoBot = false;
                }
                else
                {
                    CarSeter.SetBot(false);
                }
            }
        }
    }
    /// <summary>
    /// Applies a HUD layout to every existing, active player HUD and then to the global HUD. Null
    /// slots and disabled HUDs are skipped.
    /// </summary>
    public void SetHudSettup(LevelParameters.HudSetupEnum value)
    {
        for (int i = 0; i < hud_Controll.Length; i++)
        {
            if (hud_Controll[i] != null && hud_Controll[i].isActiveAndEnabled)
            {
                hud_Controll[i].SetHudSettup(value);
            }
        }
        if (globalHud)
        {
            globalHud.SetHudSettup(value, CurrentMode.PlayersNr);
        }
    }
    /// <summary>
    /// Starts the countdown phase. It sets IsCountDownStart, so Tick stops calling it, applies the
    /// HUD layout and tutorial, starts every engine, tags player HUDs with their owner, and
    /// launches CountDown. The cars stay frozen until the countdown ends.
    /// </summary>
    public void StartRace()
    {
        IsCountDownStart = true;
        // ?? binds tighter than ?:, so a null GraphicsHUD counts as true. The mode's own HUD setup
        // is used unless the profile sets GraphicsHUD to false, which gives a clean HUD.
        SetHudSettup(MELMERENPlayerProfile.Profile.GraphicsHUD ?? true ? CurrentMode.hudSetup : LevelParameters.HudSetupEnum.Clean);
        PrepareForTutorial();
        for (int i = 0; i < CarsList.Count; i++)
        {
            CarsList[i].Car.CarEngine.StartCarEngine();
            // Only player cars (owner 0 and up) have HUDs to tag. The player number is shown on
            // screen only in splitscreen.
            if (CarsList[i].CarOwner >= 0)
            {
                CarsList[i].Car.Hud.MyPlayerID = CarsList[i].CarOwner;
                if (CurrentMode.IsMulti)
                {

                    CarsList[i].Car.Hud.ShowPlayerID();
                }
            }
        }
        StartCoroutine(CountDown());
    }
    /// <summary>
    /// Called every tick by TickingMachine. It adds Unity's frame delta to GlobalTime while the
    /// race clock runs and the game is not paused.
    /// </summary>
    void Timer(float deltaTime)
    {
        if (IsTimerRunning && !IsPause)
        {
            GlobalTime += Time.deltaTime;
        }
    }

    /// <summary>
    /// Counts down one second per step on the global HUD with a prepare sound each time, then gives
    /// the start signal. The clock is reset and started, every car is unfrozen with its start
    /// nitro, and the soundtrack begins.
    /// </summary>
    private System.Collections.IEnumerator CountDown()
    {
        var wait = new WaitForSeconds(1f);
        var pauseWait = new WaitForEndOfFrame();
        countdownInSeconds = 5;
        // Trace from 5: the HUD shows 4, 3, 2 and 1, one second apart, and the loop ends when the
        // value reaches 1. Zero is shown after the loop.
        while (countdownInSeconds > 1)
        {
            if (!IsPause)
            {
                countdownInSeconds--;
                globalHud.UpdateCountDown(countdownInSeconds);
                if (countdownInSeconds != 0)
                {
                    globalSoundsController.PlayOnceCountPrepare();
                }
                yield return wait;
            }
            else
            {
                // A pause during the countdown resets the value to 5 and waits a frame. After
                // resume, the count starts again from 4.
                countdownInSeconds = 5;
                yield return pauseWait;
            }
        }
        // The clock starts only here, so countdown time is never part of GlobalTime.
        IsTimerRunning = true;
        GlobalTime = 0;        
        globalHud.UpdateCountDown(0);
        globalSoundsController.PlayOnceCountStart();
        for (int i = 0; i < CarsList.Count; i++)
        {
            CarsList[i].Car.FrezeCar(false);
            CarsList[i].Car.SetNitroOnStart();
        }
        if (radio != null)
        {
            radio.StartSoundtrackFromCountdown();
        }
        else
        {
            Debug.Log("radio nie podpięte");
        }
    }
    /// <summary>
    /// TickingMachine pause callback. IsPause stops Timer, holds the countdown, and makes
    /// DetectControllersChange ignore controller changes.
    /// </summary>
    void OnPauseGame(float deltaTime)
    {
        IsPause = true;
    }
    /// <summary>
    /// Controllers may have changed while the game was paused, so the rule sets are rebuilt on
    /// resume.
    /// </summary>
    void OnResumeGame(float deltaTime)
    {
        IsPause = false;

        EstablishPlayerSteeringRule();
    }
    public void RegisterScoreBoardController(ScoreBoardController scoreBoard)
    {
        this.ScoreBoardController = scoreBoard;
    }
    public void RegisterCircuit(WaypointCircuit circuit)
    {
        Circuit = circuit;
    }
    public void RegisterGlobalHud(GlobalHudController gHud)
    {
        globalHud = gHud;
    }
    public void RegisterCarSeter(CarSeter seter)
    {
        CarSeter = seter;
    }

    /// <summary>
    /// Called for each spawned car. It records the car's lap state and owner, names it, and returns
    /// the Id the car is later matched by. Bots take a name from BotNames by registration number,
    /// and players take the name stored in the tuning table for their owner slot.
    /// </summary>
    public int RegisterCar(CarController car)
    {
        var carInfo = new GameState.CarInfo();
        carInfo.Car = car;
        carInfo.Lap = car.CurrentLap;
        carInfo.LapProgress = car.ProgressTracker.LapProgress;
        carInfo.Id = IDnr;
        if (car.CarOwnerID < 0)
        {
            // Bots (the auto demo's car, owner -3, too) are indexed by the global registration
            // counter, not by a bot-only counter. Bots are registered before players (see
            // InitRace), so a bot's index matches its count among the bots.
            carInfo.DriverName = BotNames[IDnr];
        }
        else
        {
            // Player names come from the tuning table entry at the car's owner index.
            carInfo.DriverName = LevelParameters.NearestRace_CarsTuningTab[car.CarOwnerID].PlayerName;
        }
        carInfo.RealDistance = 0;
        carInfo.CarOwner = car.CarOwnerID;
        carInfo.IsAlive = true;
        // Race and lap times start at 100000 and distance at 0. Real values replace them as the
        // car reports in.
        carInfo.RaceTime = 100000;
        carInfo.LapTime = 0;
        carInfo.BestLapTime = 100000;
        carInfo.SecondBestLapTime = 100000;
        carInfo.isFinished = false;
        CarsList.Add(carInfo);
        // Returns the current number and then increments it. The first car gets 0, and the Id
        // stored above is the same number.
        return IDnr++;
    }
    /// <summary>
    /// Sorts farthest first, so index 0 is the race leader.
    /// </summary>
    public void SortCarListByRealDist()
    {
        CarsList.Sort((a, b) => b.RealDistance.CompareTo(a.RealDistance));
    }
    /// <summary>
    /// Sorts farthest first into CarsList, then copies it in reverse into listRotated, so
    /// listRotated runs from last place to first.
    /// </summary>
    void SortCarListByRealDistanceRotated()
    {
        listRotated.Clear();
        CarsList.Sort((a, b) => b.RealDistance.CompareTo(a.RealDistance));
        for (int i = CarsList.Count - 1; i >= 0; i--)
        {
            listRotated.Add(CarsList[i]);
        }
    }
    /// <summary>
    /// Stores a car's lap and progress and recomputes its distance. Unless the race is ending, it
    /// re-sorts and sends the car its 1-based position. The car is found by Id, so its index before
    /// and after sorting can differ.
    /// </summary>
    public void UpdateCarDistance(ref CarController MyCar, int lap, float lapProgress)
    {
        int i = 0;
        for (; i < CarsList.Count; ++i)
        {
            if (CarsList[i].Id == MyCar.CarID)
            {
                CarsList[i].Lap = lap;
                CarsList[i].LapProgress = lapProgress;
                // Example: lap 2 with lapProgress 0.4 gives 20.4, which ranks ahead of any car on
                // lap 1.
                CarsList[i].RealDistance = lap * 10 + lapProgress;
                break;
            }
        }
        if (!IsRaceEnding)
        {

            // Updates from a car with owner -1 do not re-sort the list. Its position is then read
            // from the order the last sort left.
            if (CarsList[i].CarOwner != -1)
            {
                SortCarListByRealDist();
            }
            // Finished or eliminated cars keep their last position. Otherwise the car is found
            // again after sorting, and its index plus 1 is its position.
            if (!CarsList[i].isFinished && CarsList[i].IsAlive)
            {
                for (int j = 0; j < CarsList.Count; ++j)
                {
                    if (CarsList[j].Id == MyCar.CarID)
                    {
                        MyCar.UpdatePlayerPosition(j + 1);
                        break;
                    }

                }
            }
        }
    }
    /// <summary>
    /// Marks a car as finished, unless it has already been eliminated, and records it in the finish
    /// order. It passes the finish to the mode and then stops the car. A player car goes on to
    /// EndOfRace, and a bot ends its AI behaviour.
    /// </summary>
    public void CarOnFinish(CarController car, float lineTime)
    {
        int i = 0;
        for (; i < CarsList.Count; ++i)
        {
            if (CarsList[i].Id == car.CarID)
            {
                // A car already out (eliminated) does not finish again.
                if (!CarsList[i].IsAlive) return;
                CarsList[i].isFinished = true;
                break;
            }
        }
        if (LevelParameters.SelectedRaceMode != LevelParameters.RaceModeEnum.LastManStand)
        {
            // Outside Last Man Standing, the position is the number of earlier finishers, read
            // before this car is added. The first car home gets 0.
            car.CurrentPlayerRacePosition = FinishedCarsList.Count;
            CarsList[i].Car.CurrentPlayerRacePosition = FinishedCarsList.Count;
        }
        CurrentMode.CarOnFinish(car, lineTime);
        // Outside ghost races, every finisher is recorded. In a ghost race, only cars with owner
        // -1 enter FinishedCarsList.
        if (!CurrentMode.IsGhost)
        {
            FinishedCarsList.Add(CarsList[i]);
        }
        else
        {
            if (car.CarOwnerID == -1)
            {
                FinishedCarsList.Add(CarsList[i]);
            }
        }
        car.CarEngine.StopCarEngineAfterFinish();
        car.resetScript.SetCarImmuneAfterFinish();
        // Owner 0 and up is a player and gets the finish sound and the results. A bot instead has
        // its AI's current behaviour reach its target.
        if(car.CarOwnerID > -1)
        {
            globalSoundsController.PlayFinishLineSound();

            EndOfRace(car);
        }
        else
        {
            car.CarAi.CurrentBehaviour.ReachTarget(true);
            // Once the race is ending, each later bot finish refreshes the scoreboard.
            if (IsRaceEnding)
            {
                EndOfRaceForBot(car);
            }
        }
    }

    /// <summary>
    /// The mode handles the lap first, then the car stores the crossing time and updates its lap
    /// display. The lap sound plays for every car except owner -1.
    /// </summary>
    public void CarNextLap(CarController car, float lineTime)
    {
        CurrentMode.CarNextLap(car, lineTime);
        car.GlobalTimeAtLastLap = lineTime;
        car.UpdatePlayerLaps();
        if (car.CarOwnerID != -1)
        {
            globalSoundsController.PlayOnceNewLapSound();
        }
    }
    /// <summary>
    /// Ends the race for one player. A single-screen race ends with the first player finish. In
    /// splitscreen it ends only when every player is finished or eliminated. The finished player's
    /// controller events are removed, the finish camera effect plays, and the scoreboard and
    /// victory screen are filled.
    /// </summary>
    public void EndOfRace(CarController finishedPlayerCar)
    {

        if (!CurrentMode.IsMulti)
        {
            IsRaceEnding = true;
            globalHud.SetHudSettup(LevelParameters.HudSetupEnum.Clean, CurrentMode.PlayersNr);
        }
        else
        {
            // Counts player cars (owner 0 and up) that are finished or eliminated and hides their
            // timers. Example: with 3 players where one finished and one was eliminated, the count
            // is 2 and the race goes on.
            int finishedOrDead = 0;
            for (int i = 0; i < CarsList.Count; i++)
            {
                if (CarsList[i].CarOwner >= 0 && (CarsList[i].isFinished || !CarsList[i].IsAlive))
                {
                    finishedOrDead += 1;
                    if (CarsList[i].Car.Hud != null)
                    {
                        CarsList[i].Car.Hud.HideTimer();
                    }
                }
            }
            // Only players count: bots (owners below 0) finish or die without ending the race.
            if (finishedOrDead == CurrentMode.PlayersNr)
            {
                IsRaceEnding = true;
                globalHud.SetHudSettup(LevelParameters.HudSetupEnum.Clean, CurrentMode.PlayersNr);
            }
        }
        // With these handlers gone, this player's pad can be unplugged after the finish without
        // pausing the race.
        ReInput.players.GetPlayer(finishedPlayerCar.CarOwnerID).controllers.ControllerRemovedEvent -= DetectControllersChange;
        ReInput.players.GetPlayer(finishedPlayerCar.CarOwnerID).controllers.ControllerAddedEvent -= DetectControllersChange;
        finishedPlayerCar.CarCamera.FinishLineCameraEffect();
        finishedPlayerCar.EnableCarInput(true);
        finishedPlayerCar.Hud.SetHudSettup(LevelParameters.HudSetupEnum.Clean);
        int carInCarsList = 0;
        for (; carInCarsList < CarsList.Count; ++carInCarsList)
        {
            if (CarsList[carInCarsList].Id == finishedPlayerCar.CarID)
            {
                break;
            }
        }
        if (finishedPlayerCar.CarOwnerID != -1)
        {
            this.ScoreBoardController.TriggerRulesetMulti(finishedPlayerCar.CarOwnerID);
        }

        // The scoreboard is shown for every player finish. In splitscreen it is filled for each
        // finishing player in turn.
        this.ScoreBoardController.gameObject.SetActive(true);
        // The player's index in the finish order. If the car is not in FinishedCarsList, as with a
        // player in a ghost race, the index ends up equal to the list's count.
        int carInFinishedCarsList = 0;
        for (; carInFinishedCarsList < FinishedCarsList.Count; ++carInFinishedCarsList)
        {
            if (FinishedCarsList[carInFinishedCarsList].Id == finishedPlayerCar.CarID)
            {
                break;
            }
        }
        if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
        {
            // Last Man Standing uses the car's CurrentPlayerRacePosition, which the mode sets,
            // instead of the finish order.
            this.ScoreBoardController.LoadInfoToScoreboard(FinishedCarsList, finishedPlayerCar.CarOwnerID, CarsList.Count);
            SetVictoryScreen(CarsList[carInCarsList].Car.CurrentPlayerRacePosition,
                CarsList[carInCarsList].DriverName, CarsList[carInCarsList].RaceTime, CarsList[carInCarsList].IsAlive,
                CarsList[carInCarsList].BestLapTime, CarsList[carInCarsList]);
        }
        else
        {
            // A ghost race shows the ghost's entry as one car more, as EndOfRaceForBot does.
            this.ScoreBoardController.LoadInfoToScoreboard(FinishedCarsList, finishedPlayerCar.CarOwnerID, CarsList.Count + (CurrentMode.IsGhost ? 1 : 0));
            // Finish order index plus 1 is the place shown. Example: the second car in
            // FinishedCarsList shows 2.
            SetVictoryScreen(carInFinishedCarsList + 1,
                CarsList[carInCarsList].DriverName, CarsList[carInCarsList].RaceTime, CarsList[carInCarsList].IsAlive,
                CarsList[carInCarsList].BestLapTime, CarsList[carInCarsList]);
        }
    }
    /// <summary>
    /// Records the outcome of a finished race. Splitscreen races, and cars not owned by player 0,
    /// get only the victory panel, the pass flag and the finishedMP achievement. A single-player
    /// race updates the car's statistics, stars, best times, leaderboards, unlocks, money and
    /// achievements, and saves when the race counts as passed.
    /// </summary>
    public void SetVictoryScreen(int playerPosition, string playerName, float raceTime, bool isAlive, float bestLapTime, CarInfo carInfo)
    {
        if (CurrentMode.IsMulti == true || carInfo.CarOwner != 0)
        {
            carInfo.Car.Hud.SetVictory(playerPosition, playerName, raceTime, isAlive);
            LevelParameters.DoIPassLastRace = true;
            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedMP");
            return;
        }

        if (LevelParameters.SelectedLapsNr == 9)
        {
            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished9Laps");
        }
        if (carInfo.CarOwner == 0)
        {
            // The car's total distance grows by the truncated RealDistance. Example: 30.7 adds 30.
            // Its race count also grows by one.
            LevelParameters.PlayerOwned_CarsTuningTab(carInfo.Car.PrefabID).Distance += (int)(carInfo.RealDistance);
            LevelParameters.PlayerOwned_CarsTuningTab(carInfo.Car.PrefabID).Races += 1;
        }

        // Passed stores the best podium place on this variant, with 0 meaning none yet.
        int previousPosition = LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).Passed;
        // Places 1 to 3 pass the race. Passed is updated only in Grand Prix, and only when it was
        // 0 or the new place is better: a stored 3 becomes 2, but a stored 2 stays 2 after a third
        // place.
        if (playerPosition <= 3)// jesli wygrany
        {
            LevelParameters.DoIPassLastRace = true;
            if (previousPosition == 0 || playerPosition < previousPosition)
            {
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
                {
                    LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).Passed = playerPosition;
                }
            }
            if (CurrentMode.IsMulti == false)
            {

                if (carInfo.CarOwner == 0)
                {
                    LevelParameters.PlayerOwned_CarsTuningTab(carInfo.Car.PrefabID).Podiums += 1;
                }
            }
        }
        else
        {
            LevelParameters.DoIPassLastRace = false;
        }
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
        {

            // A lap time equal to or better than the stored challenge best replaces it and flags a
            // new high score.
            if (LevelParameters.ChallengePlayerBestTimes[CurrentChallangeRaceIndex] >= bestLapTime)
            {
                Debug.Log("Ukończono Challange");
                Debug.Log("pobity best time w challendzu");
                LevelParameters.ChallengePlayerBestTimes[CurrentChallangeRaceIndex] = bestLapTime;
                LevelParameters.DoIBeatMyHighscore = true;
                
                // A new best of 20 seconds or less is stored but marked as not to be sent. Any
                // slower time is marked as pending and uploaded, and the mark is cleared when the
                // upload reports success.
                if (bestLapTime <= 20f)
                {
                    Debug.Log($"Cheat czas okrazenia <20s nie wrzucam na LB");
                    LevelParameters.ChallengeBestTimes_NeedsSend[CurrentChallangeRaceIndex] = false;
                }
                else
                {
                    LevelParameters.ChallengeBestTimes_NeedsSend[CurrentChallangeRaceIndex] = true;
                Highscore highscore = new Highscore(bestLapTime, carInfo.Car.PrefabID);
                PlayfabHighscoreUtility.UpdateMyHighscore(LevelParameters.LeaderboardName(CurrentTrackIndex, CurrentTrackVariantIndex, true), highscore, () =>
                {
                    Debug.Log("Challenge Highscore updated!");
                    LevelParameters.ChallengeBestTimes_NeedsSend[CurrentChallangeRaceIndex] = false;
                    PlayfabHighscoreUtility.GetFreshChallengeLeaderboard(CurrentTrackIndex, CurrentTrackVariantIndex);
                });
                }

                // Star thresholds are checked from brown to gold, and each one that passes
                // overwrites the last. Example: best lap 45 with brown 60, silver 50 and gold 40
                // leaves 2 stars. FreshStarsAchieved is set only when the stored count goes up.
                if (SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].TimeforBrown >= bestLapTime)
                {
                    Debug.Log("dajemy gwiazdkę 1");
                    if(1 > LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex])
                    {
                        LevelParameters.FreshStarsAchieved = true;
                    }
                    LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex] = 1;

                }
                if (SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].TimeforSilver >= bestLapTime)
                {
                    Debug.Log("dajemy gwiazdkę 2");
                    if(2 > LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex])
                    {
                        LevelParameters.FreshStarsAchieved = true;
                    }
                    LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex] = 2;
                }
                if (SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].TimeforGold >= bestLapTime)
                {
                    Debug.Log("dajemy gwiazdkę 3");
                    if(3 > LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex])
                    {
                        LevelParameters.FreshStarsAchieved = true;
                    }
                    LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex] = 3;
                }
           }
           // Counts the challenges whose best time differs from 60000. All of them unlock one
           // achievement, and exactly one unlocks another.
           int ukończone = 0;

           for (int i = 0; i < LevelParameters.ChallengePlayerBestTimes.Length; i++)
           {
               if(LevelParameters.ChallengePlayerBestTimes[i] != 60000)
               {
                   ukończone++;
               }
           }

        if (ukończone == LevelParameters.ChallengePlayerBestTimes.Length) //licze ukończone
        {
            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedAllChallange");
        }
        if(ukończone == 1)
        {
            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedFirstChallange");
        }
        }

        else
        {
            // A Grand Prix compares total race time, not lap time. Any time equal to or below the
            // variant's stored best replaces it.
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                Debug.Log("Ukończono GranPrix z czasem = "+ raceTime);
                if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestGPRaceTime >= raceTime)
                {
                    LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestGPRaceTime = raceTime;
                }

                    // Stars depend on passing (a podium) and on the race time meeting each
                    // threshold, from brown to gold, with the best one met being kept.
                    if (LevelParameters.DoIPassLastRace)
                    {
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].TimeforBrown >= raceTime)
                        {
                            Debug.Log("dajemy gwiazdkę 1");
                            if(1 > LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
                            {
                                LevelParameters.FreshStarsAchieved = true;
                            }
                            LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP = 1;

                        }
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].TimeforSilver >= raceTime)
                        {
                            Debug.Log("dajemy gwiazdkę 2");
                            if(2 > LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
                            {
                                LevelParameters.FreshStarsAchieved = true;
                            }
                            LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP = 2;

                        }
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].TimeforGold >= raceTime)
                        {
                            Debug.Log("dajemy gwiazdkę 3");
                            if(3 > LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
                            {
                                LevelParameters.FreshStarsAchieved = true;
                            }
                            LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP = 3;
                        }
                    }
                    int finished = 0;
                    // Counts variants with 3 GP stars over every global variant except the last.
                    // If all of them qualify, the full-gold achievement fires.
                    for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length - 1; i++)
                    {
                        if (LevelParameters.VariantsData(i).CurrentStarsInGP == 3)
                        {
                            finished++;
                        }
                    }
                    if (finished == SceneManagment.instance.GlobalTrackVariants.Length - 1)
                    {
                    if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedFullGPOnGold");
                    }
                    // Fixed GP race indices, and the last entry in the GP table, unlock the
                    // milestone achievements.
                    if (CurrentGPRaceIndex == 4)
                    {
                        if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished5GP");
                    }
                    if (CurrentGPRaceIndex == 9)
                    {
                        if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished10GP");
                    }
                    if (CurrentGPRaceIndex == 14)
                    {
                        if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished15GP");
                    }
                    if (CurrentGPRaceIndex == SceneManagment.instance.GrandPrix_RaceContionTab.Length - 1)
                    {
                        if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedFullGP");
                    }
            }
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
            {
                if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.TimeAttackMode)
                {
                    // Time attack marks the quick-race variant, indexed by
                    // LastSelected_My_GlobalVariantID_QR, as completed. It then counts all
                    // completed variants, and the achievements fire at counts of 1, 5, 10 and 15.
                    LevelParameters.CompletedTimeAttack_QR_globalVariants[LevelParameters.LastSelected_My_GlobalVariantID_QR] = true;
                    int counter = 0;
                    for (int i = 0; i < LevelParameters.CompletedTimeAttack_QR_globalVariants.Length; i++)
                    {
                        if (LevelParameters.CompletedTimeAttack_QR_globalVariants[i])
                        {
                            counter++;
                        }
                    }
                    switch (counter)
                    {
                        case 1:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedQR");
                            break;
                        case 5:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished5QR_ta");
                            break;
                        case 10:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished10QR_ta");
                            break;
                        case 15:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished15QR_ta");
                            break;
                    }
                }
                if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
                {
                    // Last Man Standing marks the variant by LastSelected_My_GlobalVariantID.
                    // Counts of 5 to 7, 10 to 12 and 15 to 17 each fire the matching milestone,
                    // and 1 fires finishedQR.
                    LevelParameters.CompletedLastManStand_QR_globalVariants[LevelParameters.LastSelected_My_GlobalVariantID] = true;
                    int counter = 0;
                    for (int i = 0; i < LevelParameters.CompletedLastManStand_QR_globalVariants.Length; i++)
                    {
                        if (LevelParameters.CompletedLastManStand_QR_globalVariants[i])
                        {
                            counter++;
                        }
                    }
                    Debug.Log("lastMan counter = " + counter);
                    switch (counter)
                    {
                        case 1:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finishedQR");
                            break;
                        case 5:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished5QR_lm");
                            break;
                        case 6:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished5QR_lm");
                            break;
                        case 7:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished5QR_lm");
                            break;
                        case 10:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished10QR_lm");
                            break;
                        case 11:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished10QR_lm");
                            break;
                        case 12:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished10QR_lm");
                            break;
                        case 15:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished15QR_lm");
                            break;
                        case 16:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished15QR_lm");
                            break;
                        case 17:
                            if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("finished15QR_lm");
                            break;
                        }
                }
            }
            // Outside challenges, a lap equal to or better than this variant's player best
            // replaces it. BestTime_NeedsSend then holds the car's PrefabID until the upload
            // succeeds, or is set straight to -1 for laps of 20 seconds or less.
            if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestLapTime >= bestLapTime)//jesli pobity player best time na tym wariancie
            {

                Debug.Log("pobity best time");
                LevelParameters.DoIBeatMyHighscore = true;
                LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestLapTime = bestLapTime;
                LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).BestTime_NeedsSend = carInfo.Car.PrefabID;

                if (bestLapTime <= 20f)
                {

                    Debug.Log($"Cheat czas okrazenia <20s nie wrzucam na LB");
                    LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).BestTime_NeedsSend = -1;
                }
                else
                {
                    Highscore highscore = new Highscore(bestLapTime, carInfo.Car.PrefabID);

                    Debug.Log($"wysyłam Update na LB : name = {LevelParameters.LeaderboardName(CurrentTrackIndex, CurrentTrackVariantIndex, false)} z czasem = {highscore.Time}");
                    PlayfabHighscoreUtility.UpdateMyHighscore(LevelParameters.LeaderboardName(CurrentTrackIndex, CurrentTrackVariantIndex, false), highscore, () =>
                    {
                        Debug.Log("Highscore updated!");
                        LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).BestTime_NeedsSend = -1;
                        PlayfabHighscoreUtility.GetFreshLeaderboard(CurrentTrackIndex, CurrentTrackVariantIndex);
                    });
                }
                // Only the local copy of the world best is lowered here when the player beats it.
                if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).WorldBestTime >= bestLapTime)//jesli to world bet time 
                {
                    Debug.Log("pobity worldbest time");
                    LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).WorldBestTime = bestLapTime;
                }
            }
            // Optimal time and the car's per-track best on this track and variant are lowered
            // whenever the new value is equal or better, whatever the place.
            if (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerOptimalTime >= carInfo.Car.MyOptimalTime)
            {
                LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerOptimalTime = carInfo.Car.MyOptimalTime;
            }
            if (LevelParameters.PlayerOwned_CarsTuningTab(carInfo.Car.PrefabID).BestTimesOnTrackVariants[CurrentTrackIndex, CurrentTrackVariantIndex] >= bestLapTime)
            {
                LevelParameters.PlayerOwned_CarsTuningTab(carInfo.Car.PrefabID).BestTimesOnTrackVariants[CurrentTrackIndex, CurrentTrackVariantIndex] = bestLapTime;
            }
        }
        // Money, unlocks and saving happen only for a passing result, meaning a podium in this
        // single-player branch.
        if (LevelParameters.DoIPassLastRace)
        {
            SavePrize();
        }
        carInfo.Car.Hud.SetVictory(playerPosition, playerName, raceTime, isAlive);
    }

    /// <summary>
    /// Grand Prix: tries to unlock the race's car and the next race, sets FreshTrackUnlock, adds
    /// money and saves, and returns true if either unlock happened. Any other mode adds money only
    /// when the current challenge has stars, saves, and returns false.
    /// </summary>
    public bool SavePrize()
    {
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
        {
            // Both unlocks run before the check, so a car unlock never stops the next race from
            // unlocking.
            bool hasCarUnlocked = UnlockMyNewCar();
            bool itIsUnlockNextRace = UnlockNextRace();
            LevelParameters.FreshTrackUnlock = itIsUnlockNextRace;
            if (hasCarUnlocked | itIsUnlockNextRace)
            {
                EarnTheMoney();
                LevelParameters.SaveGameData();
                return true;
            }
            else
            {
                EarnTheMoney();
                LevelParameters.SaveGameData();
                return false;
            }
        }
        else
        {
            if (LevelParameters.ChallengePlayerStars[LevelParameters.LastSelectedChallangeIndex] != 0)
            {
                EarnTheMoney();
            }
            LevelParameters.SaveGameData();
            return false;
        }
    }
    /// <summary>
    /// Returns true only when the race names a car (not -1) that was still locked. It unlocks that
    /// car and fires allCars once every entry in UnlockedCars is true.
    /// </summary>
    private bool UnlockMyNewCar()
    {
        if (SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].CarToUnlock_ID != -1)
        {
            if (!LevelParameters.UnlockedCars[SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].CarToUnlock_ID])
            {
                LevelParameters.UnlockedCars[SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].CarToUnlock_ID] = true;

                int finished = 0;

                for (int i = 0; i < LevelParameters.UnlockedCars.Length; i++)
                {
                    if (LevelParameters.UnlockedCars[i])
                    {
                        finished++;
                    }
                }
                if (finished == LevelParameters.UnlockedCars.Length)
                {
                    if(AchievementsManager.OnAchievementUnlock != null) AchievementsManager.OnAchievementUnlock.Invoke("allCars");
                }
                return true;
            }
        }
        return false;

    }
    /// <summary>
    /// Money depends on the star count: stars 1, 2 and 3 select MoneyToEarn1, 2 and 3, and zero
    /// stars earns nothing. RepeatingMoneyDiscount adjusts the amount by the stored podium count. A
    /// payout above 100 adds one to that count, and anything else resets it to 0. The daily
    /// challenge adds a fixed bonus on top.
    /// </summary>
    private void EarnTheMoney()
    {
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
        {
            int earnedMoney = 0;
            switch (LevelParameters.ChallengePlayerStars[CurrentChallangeRaceIndex])
            {
                case 1:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].MoneyToEarn1, LevelParameters.PodiumsInChallange[CurrentChallangeRaceIndex]);
                    break;
                case 2:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].MoneyToEarn2, LevelParameters.PodiumsInChallange[CurrentChallangeRaceIndex]);
                    break;
                case 3:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[CurrentChallangeRaceIndex].MoneyToEarn3, LevelParameters.PodiumsInChallange[CurrentChallangeRaceIndex]);
                    break;

            }
            LevelParameters.Money += earnedMoney;
            Debug.Log($"CurrentChallangeRaceIndex {CurrentChallangeRaceIndex}== LevelParameters.DailyChallangeIndex {LevelParameters.DailyChallangeIndex}");
            if (CurrentChallangeRaceIndex == LevelParameters.DailyChallangeIndex)
            {
                LevelParameters.Money += LevelParameters.DailyChallengeBonus;
            }
            if (earnedMoney > 100)
            {
                LevelParameters.PodiumsInChallange[CurrentChallangeRaceIndex] += 1;
            }
            else
            {
                LevelParameters.PodiumsInChallange[CurrentChallangeRaceIndex] = 0;
            }
        }
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
        {
            int earnedMoney = 0;
            switch (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
            {
                case 1:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].MoneyToEarn1, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP);
                    break;
                case 2:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].MoneyToEarn2, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP);
                    break;
                case 3:
                    earnedMoney = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].MoneyToEarn3, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP);
                    break;
            }
            LevelParameters.Money += earnedMoney;
            if (earnedMoney > 100)
            {
                LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP += 1;
            }
            else
            {
                LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP = 0;
            }
        }
    }
    /// <summary>
    /// Unlocks the Grand Prix race that follows the current one and returns whether its variant was
    /// locked before. With IsSTEAM_DEMO set and the selected GP index at or past MaxDemoGPIndex,
    /// nothing is unlocked but true is returned. A race with no follower (-1) also returns true.
    /// </summary>
    private bool UnlockNextRace()
    {
        if (AchievementsManager.IsSTEAM_DEMO && LevelParameters.LastSelectedGPRaceIndex >= AchievementsManager.MaxDemoGPIndex)
        {
            return true;
        }
        if (SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].RaceToUnlock_ID == -1)//jeżeli nie ma nastepnego wyścigu to return
        {
            Debug.Log($"Nie ma wyścigu do odblokowania w wyścigu o ID {CurrentGPRaceIndex}");
            return true;
        }
        else
        {
            int nextRace = SceneManagment.instance.GrandPrix_RaceContionTab[CurrentGPRaceIndex].RaceToUnlock_ID;
            int nextRaceVariant = (int)SceneManagment.instance.GrandPrix_RaceContionTab[nextRace].My_Variant;
            // Reads the locked state before setting IsUnlocked, so the return value reports a
            // fresh unlock. Replaying a race whose follower is already open returns false.
            bool wasItLocked = !LevelParameters.VariantsData(nextRaceVariant).Unlocked(nextRaceVariant);
            LevelParameters.VariantsData(nextRaceVariant).IsUnlocked = true;
            Debug.Log($"Było zablokowane = {wasItLocked} Własnie odblokowałem = {LevelParameters.VariantsData(nextRaceVariant).IsUnlocked} nast wyścig= {nextRace} tor = {SceneManagment.instance.GlobalTrackVariants[nextRaceVariant].Track_ID} i wariant = {SceneManagment.instance.GlobalTrackVariants[nextRaceVariant].Variant_ID}");
            return wasItLocked;
        }

    }
    /// <summary>
    /// Refreshes the scoreboard after a bot finishes while the race is ending. A ghost race counts
    /// one car more than CarsList holds, matching EndOfRace.
    /// </summary>
    public void EndOfRaceForBot(CarController botCar)
    {
        if (CurrentMode.IsGhost)
        {
            ScoreBoardController.LoadInfoToScoreboard(FinishedCarsList, botCar.CarOwnerID, CarsList.Count + 1);
        }
        else
        {
            ScoreBoardController.LoadInfoToScoreboard(FinishedCarsList, botCar.CarOwnerID, CarsList.Count);
        }
    }


    /// <summary>
    /// visual checkpoints totalcount
    /// </summary>
    public void RegisterCheckpoint()
    {
        CheckpointsNumber++;
    }
    /// <summary>
    /// Besides storing the menu, hands its GameObject to TickingMachine for pausing.
    /// </summary>
    public void RegisterPauseMenuController(PauseMenuController value)
    {
        PauseMenuController = value;
        TickingMachine.RegisterPauseGO(value.gameObject);
    }
    public void RegisterCutsceneManager(CutsceneManager value)
    {
        cutsceneManager = value;
    }
    /// <summary>
    /// Shows or hides a tutorial hint on one player's HUD. It works only in an unpassed quick-race
    /// tutorial with TutorialGO set and a HUD in that slot. Hint numbers 0 to 6 map to gas, line,
    /// collectible, brake, camera change, reset and handbrake, and any other number does nothing.
    /// </summary>
    public void DisplayTutorialOnHud(int tutNr, int carOwner, bool show)
    {
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace && !LevelParameters.ItIsTutorialPassed && TutorialGO != null && hud_Controll[carOwner])
        {
            switch (tutNr)
            {
                case 0:
                    hud_Controll[carOwner].ShowGasTutorial(show);
                    break;
                case 1:
                    hud_Controll[carOwner].ShowLineTutorial(show);
                    break;
                case 2:
                    hud_Controll[carOwner].ShowCollectibleTutorial(show);
                    break;
                case 3:
                    hud_Controll[carOwner].ShowBrakeTutorial(show);
                    break;
                case 4:
                    hud_Controll[carOwner].ShowCameraChangeTutorial(show);
                    break;
                case 5:
                    hud_Controll[carOwner].ShowResetTutorial(show);
                    break;
                case 6:
                    hud_Controll[carOwner].ShowHandbrakeTutorial(show);
                    break;
                default:
                    break;
            }
        }
    }
}
