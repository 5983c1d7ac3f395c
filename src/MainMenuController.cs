/*
 * Runs the main menu of a racing game as a state machine over PanelController objects. One panel
 * is shown at a time: it is held in currentActivePanel and mirrored as a MainMenuPanelEnum in
 * CurrentPanel, and every forward step records the previous panel so the back action can walk the
 * chain. FixedTick, subscribed to TickingMachine.TickNonPause, polls four Rewired players for
 * Submit, Cancel and Horizontal and routes them by CurrentPanel, while UI buttons call the public
 * Button methods. All input shares one cooldown timestamp, LastMove. Menu choices are written into
 * the static LevelParameters, which PlayScene turns into two scene loads, and OnSceneLoaded reads
 * the same values back after a race to reopen the menu where the player left it.
 */
using System;
using Assets.SimpleLocalization;
using Cinemachine;
using FMODUnity;
using Rewired;
using SGP;
using WeldaVan.Application;
using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour on the menu root. In OnSceneLoaded it finds its input module, legend controllers
/// and audio controller on its own object and children, so those components must live under it.
/// </summary>
public class MainMenuController : MonoBehaviour
{
    /// <summary>
    /// One value per menu screen. SetCurrentPanelEnum is the only code here that maps a panel
    /// object to one of these values, and it never yields ChallangeCarDetailPanel,
    /// GameModeSplitscreenPanel, SettingsPanel_Game, SettingsPanel_Video or SettingsPanel_Audio.
    /// </summary>
    public enum MainMenuPanelEnum
    {
        PressToStartPanel,
        MainPanel,
        SettingsPanel,
        QuickRacePanel,
        QuickRaceGamemodePanel,
        QuickRaceTrackPanel,
        ChallangeCategoryPanel,
        ChallangeTrackDetailPanel,
        ChallangeCarDetailPanel,
        CarSelectPanel,
        GameModeSplitscreenPanel,
        QuitPanel,
        LoadingPanel,
        CreditsPanel,
        LeaderboardsPanel,
        DemoThanksPanel,
        TuningPartsPanel,
        SettingsControlsMapper,
        SettingsPanel_Game,
        SettingsPanel_Video,
        SettingsPanel_Audio,
        GranPrix_MainPanel,
        GranPrix_DetailPanel,
        CongratulationsPanel,
        SplitscreenControllerPopupPanel,
        DemoAvaliablePanel
    }

    [SerializeField]
    private bool IsDebugBuild;

    [SerializeField]
    private bool IsPGA_Build;

    [SerializeField]
    private LevelParameters.RaceModeEnum startGameMode;

    private int steeringControllerLength;

    [Header("Game")]
    [SerializeField]
    public float InputCooldownTime = 0.15f;

    [HideInInspector]
    public int maxLaps = 9;

    /// <summary>
    /// Upper bound for ChangePlayers, so players run from 1 to 4. This matches the four cached
    /// Rewired players and the four race slots in LevelParameters.NearestRace_CarsTuningTab.
    /// </summary>
    private int maxPlayers = 4;

    /// <summary>
    /// Lap count shown on the quick race track card. ChangeLaps and ChangeRaceMode keep it equal to
    /// LevelParameters.SelectedLapsNr.
    /// </summary>
    public int Laps;

    /// <summary>
    /// Number of bot levels that ChangeBotSkillsLevel steps through. The value 3 gives indices 0 to
    /// 2, which map to Easy, Medium and Hard.
    /// </summary>
    private int usableBotSkillLevels = 3;

    private int inputModeNr;

    [SerializeField]
    private float SplashscreenTimelineLenght = 12f;

    /// <summary>
    /// The race mode component currently attached to this GameObject. SetRaceMode destroys it and
    /// adds a fresh one of the chosen type.
    /// </summary>
    public GameMode currentRaceMode;

    private StandaloneInputModule standaloneInputModule;

    public EventSystem EventSystem;

    /// <summary>
    /// Holds every InputLegendController under this object, inactive ones included, so
    /// UpdateInputMode also relabels panels that are hidden at the time.
    /// </summary>
    private InputLegendController[] InputLegendControllerTab;

    [SerializeField]
    public MainMenuPanelEnum CurrentPanel;

    [SerializeField]
    private PanelController playAtStartPanel;

    [SerializeField]
    public PanelController currentActivePanel;

    [SerializeField]
    private PanelController mainPanel;

    [SerializeField]
    private PanelController quitPanel;

    [SerializeField]
    private PanelController carSelectPanel;

    [SerializeField]
    private PanelController GranPrix_MainPanel;

    [SerializeField]
    private PanelController GranPrix_DetailPanel;

    /// <summary>
    /// Taken from GranPrix_DetailPanel in OnSceneLoaded. It fills the GP detail cards and supplies
    /// the start race button that gets focus after a GP car pick.
    /// </summary>
    private GrandPrixDetailsPanelController GP_DetailController;

    [SerializeField]
    private PanelController LoadingPanel;

    [SerializeField]
    public PanelController SettingsPanel;

    [SerializeField]
    public PanelController ControlsMappingPanel;

    [SerializeField]
    private PanelController QuickRace_Panel;

    [SerializeField]
    private PanelController QuickRace_GameMode_Panel;

    [SerializeField]
    private PanelController QuickRace_Track_Panel;

    [SerializeField]
    private PanelController Challenge_Category_Panel;

    [SerializeField]
    private PanelController Challenge_TrackDetail_Panel;

    [SerializeField]
    private PanelController CreditsPanel;

    [SerializeField]
    private PanelController LeaderboardsPanel;

    [SerializeField]
    private PanelController TuningPartsPanel;

    [SerializeField]
    private PanelController CongratulationsPanel;

    [SerializeField]
    private PanelController Splitscreen_ControllerPopup_Panel;

    [SerializeField]
    public VisualTuningPanelController VisualTuningPanel;

    [HideInInspector]
    public TrackDetailsPanelController trackDetailControler;

    [SerializeField]
    private Animator lockedCarWarningAnim;

    [SerializeField]
    private GameObject carSelectQuickRaceGO;

    [SerializeField]
    private GameObject carSelectCameraGO;

    [SerializeField]
    private GameObject trackSelectGO;

    /// <summary>
    /// Localization keys indexed by car id. The 21 entries cover ids 0 to 20, the same ids used by
    /// UnlockedCars and menuQuickRaceCarsTab, and every lookup passes the key through
    /// LocalizationManager.Localize.
    /// </summary>
    public string[] CarNames = new string[21]
    {
        "MainMenu.CarName.126p", "MainMenu.CarName.125p", "MainMenu.CarName.polonez", "MainMenu.CarName.syrena", "MainMenu.CarName.124sc", "MainMenu.CarName.dacia", "MainMenu.CarName.bulgalp8", "MainMenu.CarName.ferrat", "MainMenu.CarName.bulgalpA110", "MainMenu.CarName.130RS",
        "MainMenu.CarName.rapid", "MainMenu.CarName.favorit", "MainMenu.CarName.tatra", "MainMenu.CarName.trabant", "MainMenu.CarName.wartburg", "MainMenu.CarName.melkus", "MainMenu.CarName.p70", "MainMenu.CarName.moskwicz", "MainMenu.CarName.uaz", "MainMenu.CarName.samara",
        "MainMenu.CarName.wolga"
    };

    /// <summary>
    /// Menu car models indexed by car id. SetMenuCarsUncovered walks one model for each
    /// UnlockedCars entry, so this array needs at least as many entries as UnlockedCars.
    /// </summary>
    public MenuCarController[] menuQuickRaceCarsTab;

    public GameObject[] menuCarsPrefabsTab;

    public int[] carrierSpawnedCarsNrTab;

    [SerializeField]
    public UIText carSelectLeftArrow;

    [SerializeField]
    public UIText carSelectRightArrow;

    [SerializeField]
    private Text[] WalletValueText;

    [SerializeField]
    private GameObject activateOnStartObject;

    private int SlotNumber;

    /// <summary>
    /// Mirror of LevelParameters.isSplitscreen, kept in step by SetSplitscreen.
    /// </summary>
    private bool isSplitscreenSetted;

    /// <summary>
    /// Bot count last read or set here. ChangeBots copies it from LevelParameters.SelectedBotsNr
    /// and writes it back.
    /// </summary>
    public int Bots;

    /// <summary>
    /// Index 0 to 2 of the selected bot level. ChangeBotSkillsLevel rebuilds it from
    /// LevelParameters.SelectedBotSkillsLevel on each call.
    /// </summary>
    public int BotsSkillLevels;

    [SerializeField]
    private MenuCameraScript menuCameraQuickRaceMovement;

    [SerializeField]
    private MenuCameraSwitch menuCameraSwitch;

    private int colorNr;

    /// <summary>
    /// Array of MaxTuningSlots zeros. ButtonTuningCarParts passes it as both the parts argument and
    /// the colours argument to show a car with no tuning.
    /// </summary>
    private int[] cleanTab = new int[LevelParameters.MaxTuningSlots];

    /// <summary>
    /// Time before which menu input is ignored. Checks test LastMove &lt; Time.time, so input
    /// counts only once the stamp has passed. FixedTick, the button handlers and the value
    /// switchers all share this one field.
    /// </summary>
    public float LastMove;

    public UIAudioController AudioController;

    /// <summary>
    /// Set by other code. While it is true, Cancel in FixedTick does not step back a panel.
    /// </summary>
    public bool IsSomeDropdownOpen;

    public RadioController radio;

    /// <summary>
    /// Rewired players 0 to 3, fetched in Start. FixedTick reads buttons from all four, so any of
    /// them can drive the menu.
    /// </summary>
    private Player player;

    private Player player2;

    private Player player3;

    private Player player4;

    /// <summary>
    /// OnEnable sets every button in this array back to interactable.
    /// </summary>
    public Button[] ButtonsToHideInDemo;

    [SerializeField]
    private QuickRacePanelManager quickRacePanelMan;

    [SerializeField]
    private UI_ChallengesButtonSwitchPanel challengesButtonSwitch;

    [SerializeField]
    private ChallangeDetailFiller challangeDetailFiller;

    /// <summary>
    /// Localization keys indexed by race mode number. Its length minus one is the highest index
    /// ChangeRaceMode allows.
    /// </summary>
    [SerializeField]
    public string[] RaceModeNames;

    [SerializeField]
    private UI_FX_PlayerChosenOverlay fx_playerChosenOverlay;

    [SerializeField]
    private GameObject[] currentPlayerLabels;

    public GameObject CanvasFolder;

    /// <summary>
    /// Collected from CanvasFolder in OnSceneLoaded and paired by order with the entries of
    /// GrandPrix_RaceContionTab.
    /// </summary>
    public GrandPrixWorldCanvasController[] GPCanvases;

    /// <summary>
    /// When the F3 unlock runs, LastHeatUse is set to Time.time plus this many seconds.
    /// </summary>
    private const float HeatCooldown = 60f;

    private float LastHeatUse;

    [SerializeField]
    private GameObject cheatInfoText;

    [SerializeField]
    private GameObject demoMarkOnStart;

    [SerializeField]
    private GameObject demoMarkOnCredits;

    [SerializeField]
    private PanelController DemoThanksPanel;

    [SerializeField]
    private PanelController DemoAvailableInFullPanel;

    [SerializeField]
    private GameObject demoWhishlistAndDiscordButtons;

    /// <summary>
    /// Set by OnXboxSaveReady and cleared in Start.
    /// </summary>
    private bool isXboxSaveReady;

    /// <summary>
    /// Becomes true once the splash delay has run out. OnXboxSaveReady uses it to open the menu at
    /// once when the save arrives after the delay.
    /// </summary>
    private bool isStartscreenTimePassed;

    /// <summary>
    /// Quick race track index that ChangeTrack steps with wrap-around. Each value selects a pair of
    /// entries in Quick_RaceContionTab.
    /// </summary>
    public int trackClickCounter;

    /// <summary>
    /// Variant within the current track. ChangeTrackVariant steps it and adds it to
    /// trackClickCounter * 2 to pick an entry.
    /// </summary>
    public int variantClickCounter;

    /// <summary>
    /// Global variant id the track browser currently shows, locked or not. Submit on the quick race
    /// track panel goes back only when this variant is unlocked.
    /// </summary>
    private int TempGlobalVariant;

    /// <summary>
    /// Target for the delayed selection in InvokedSelect. A later SetButtonSelected call within the
    /// delay replaces it, and both pending invokes then select the newer target.
    /// </summary>
    private GameObject ButtonToSelect;

    /// <summary>
    /// Removes both static subscriptions. A static event would otherwise keep calling into this
    /// component after it has been destroyed.
    /// </summary>
    private void OnDestroy()
    {
        MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
        TickingMachine.TickNonPause -= FixedTick;
    }

    /// <summary>
    /// Subscribes to MELMERENSceneManager.LoadingConfirmed so the real setup in OnSceneLoaded runs
    /// once the load is confirmed. It then sets the start-only object and the demo marks.
    /// </summary>
    private void Awake()
    {
        Debug.Log("Awake");
        MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        // A LastScene of -1 means no scene ran before this one. The whole class treats that case
        // as first launch.
        if (MELMERENSceneManager.LastScene == -1)
        {
            activateOnStartObject.SetActive(value: true);
        }
        else
        {
            activateOnStartObject.SetActive(value: false);
        }
        // Demo builds show the demo marks on the start and credits screens and turn on the extra
        // demo buttons. Full builds hide all three.
        if (AchievementsManager.IsSTEAM_DEMO)
        {
            demoMarkOnStart.SetActive(value: true);
            demoMarkOnCredits.SetActive(value: true);
            demoWhishlistAndDiscordButtons.SetActive(value: true);
        }
        else
        {
            demoMarkOnStart.SetActive(value: false);
            demoMarkOnCredits.SetActive(value: false);
            demoWhishlistAndDiscordButtons.SetActive(value: false);
        }
        Debug.Log("Awake end");
    }

    /// <summary>
    /// Caches components and wires the GP canvases, then branches. After a race (LastScene not -1)
    /// it restores the menu for the mode just played. On first launch it waits for the splash
    /// timeline instead.
    /// </summary>
    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
    {
        Debug.Log("OnSceneLoaded");
        QualitySettings.lodBias = LevelParameters.Standard_LodBias;
        steeringControllerLength = Enum.GetValues(typeof(LevelParameters.SteeringControllerEnum)).Length;
        standaloneInputModule = GetComponentInChildren<StandaloneInputModule>();
        InputLegendControllerTab = GetComponentsInChildren<InputLegendController>(includeInactive: true);
        menuCameraQuickRaceMovement = carSelectQuickRaceGO.GetComponent<MenuCameraScript>();
        menuCameraSwitch = trackSelectGO.GetComponent<MenuCameraSwitch>();
        AudioController = GetComponent<UIAudioController>();
        carrierSpawnedCarsNrTab = new int[6];
        GP_DetailController = GranPrix_DetailPanel.GetComponent<GrandPrixDetailsPanelController>();
        GPCanvases = CanvasFolder.GetComponentsInChildren<GrandPrixWorldCanvasController>();
        Debug.Log("OnSceneLoaded_1");
        LastHeatUse = 0f;
        // Pairs GP race j with canvas j and that canvas's virtual camera, which then follows the
        // canvas's LockedPanel. GPCanvases needs at least as many entries as
        // GrandPrix_RaceContionTab, or the indexing throws.
        for (int j = 0; j < SceneManagment.instance.GrandPrix_RaceContionTab.Length; j++)
        {
            SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas = GPCanvases[j];
            SceneManagment.instance.GrandPrix_RaceContionTab[j].camera = GPCanvases[j].GetComponentInChildren<CinemachineVirtualCamera>();
            SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas.My_ID = j;
            SceneManagment.instance.GrandPrix_RaceContionTab[j].camera.m_Follow = SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas.LockedPanel.transform;
        }
        if (MELMERENSceneManager.LastScene != -1)
        {
            // Blocks input for twice the cooldown after the reload, 0.3 s at the default of 0.15.
            LastMove = Time.time + InputCooldownTime * 2f;
            Debug.Log("LastScene != -1");
            // FixedTick only starts running after this subscription. On first launch the
            // subscription is made in InvokedFirstTimeMenuOpen instead.
            TickingMachine.TickNonPause += FixedTick;
            radio.StartRadio();
            currentActivePanel = mainPanel;
            SetCurrentPanelEnum(mainPanel);
            SetBackgroundCar();
            // Back from a Grand Prix race. The player's GP car and its owned tuning go into slot
            // 0, the GP map reopens, and the result of the last race decides what is shown next.
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                UnityEngine.Debug.Log("wróciliśmy z kariery");
                LevelParameters.LastSelectedTrackIndex = 0;
                LevelParameters.LastSelectedVariantIndex = 0;
                LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
                // Copies each part and colour slot of the owned car into race slot 0.
                for (int i = 0; i < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; i++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[i] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[i];
                    LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[i] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[i];
                }
                trackSelectGO.SetActive(value: true);
                activateOnStartObject.SetActive(value: false);
                SetGameplayMode(2);
                SetRaceMode(LevelParameters.RaceModeEnum.TimeAttackMode);
                // Opening the GP map points the camera at LastSelectedGPRaceIndex and reloads
                // every race canvas before the result handling below runs.
                SwitchToNextPanel(GranPrix_MainPanel);
                if (LevelParameters.DoIBeatMyHighscore)
                {
                    LevelParameters.DoIBeatMyHighscore = false;
                }
                UnityEngine.Debug.Log("DoIPassLastRace = " + LevelParameters.DoIPassLastRace);
                // A failed race leaves the camera on that same race and skips stars, unlocks and
                // end screens.
                if (!LevelParameters.DoIPassLastRace)
                {
                    menuCameraSwitch.SetNumber(LevelParameters.LastSelectedGPRaceIndex);
                    return;
                }
                UnityEngine.Debug.Log("LevelParameters.LastSelectedGPRaceIndex " + LevelParameters.LastSelectedGPRaceIndex + " != " + (SceneManagment.instance.GrandPrix_RaceContionTab.Length - 1));
                // New stars are pinged on the race just finished. The flag is cleared in either
                // case, so the ping plays only once.
                if (LevelParameters.FreshStarsAchieved)
                {
                    SceneManagment.instance.GrandPrix_RaceContionTab[LevelParameters.LastSelectedGPRaceIndex].canvas.PingStarsAnim();
                }
                LevelParameters.FreshStarsAchieved = false;
                // Not the final race, so the camera can move on. In a demo, passing a race at or
                // past AchievementsManager.MaxDemoGPIndex clears FreshTrackUnlock and opens the
                // thanks panel instead.
                if (LevelParameters.LastSelectedGPRaceIndex < SceneManagment.instance.GrandPrix_RaceContionTab.Length - 1)
                {
                    if (AchievementsManager.IsSTEAM_DEMO && LevelParameters.LastSelectedGPRaceIndex >= AchievementsManager.MaxDemoGPIndex)
                    {
                        LevelParameters.FreshTrackUnlock = false;
                        SetPanelDeactive(currentActivePanel);
                        SwitchToNextPanel(DemoThanksPanel);
                        LastMove = Time.time + InputCooldownTime;
                    }
                    else
                    {
                        menuCameraSwitch.SetNumber(LevelParameters.LastSelectedGPRaceIndex);
                        // Runs 3 s later. While FreshTrackUnlock stays set, FixedTick ignores
                        // Submit, Cancel and Horizontal, so navigation is held until
                        // InvokedFlagOff clears the flag about 5.5 s after the reload.
                        Invoke("InvokedShowFreshUnlocked", 3f);
                    }
                }
                else
                {
                    UnityEngine.Debug.Log("zaliczyliśmy właśnie ostatni wyścig w GP odpal congratulations");
                    LevelParameters.FreshTrackUnlock = false;
                    // Final race passed. The congratulations panel opens only when the variant's
                    // PodiumsInGP is 0 or 1; with a higher count the GP map simply stays open.
                    if(LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP <= 1)
                    {
                        SetPanelDeactive(currentActivePanel);
                        SwitchToNextPanel(CongratulationsPanel);
                        LastMove = Time.time + InputCooldownTime;
                    }
                }
            }
            else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
            {
                // Back from a challenge. PlayScene put the challenge's required car in slot 0, so
                // slot 0 gets the player's own car and tuning back before the challenge list
                // reopens.
                UnityEngine.Debug.Log("wróciliśmy z wyzwania");
                LevelParameters.LastSelectedTrackIndex = 0;
                LevelParameters.LastSelectedVariantIndex = 0;
                LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
                for (int k = 0; k < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; k++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[k] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[k];
                    LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[k] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[k];
                }
                SwitchToNextPanel(Challenge_Category_Panel);
                if (LevelParameters.FreshStarsAchieved)
                {
                    LevelParameters.FreshStarsAchieved = false;
                }
            }
            else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
            {
                // Back from a quick race. Each player's last car is taken from the four race
                // slots, so confirming the same car again in ButtonTuningCarParts keeps its
                // tuning; the quick race selections saved by PlayScene are then restored.
                UnityEngine.Debug.Log("wróciliśmy z quickrace");
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[0] = LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[1] = LevelParameters.NearestRace_CarsTuningTab[1].CarPrefab;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[2] = LevelParameters.NearestRace_CarsTuningTab[2].CarPrefab;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[3] = LevelParameters.NearestRace_CarsTuningTab[3].CarPrefab;
                SwitchToNextPanel(QuickRace_Panel);
                LevelParameters.LastSelectedTrackIndex = LevelParameters.LastSelectedQRTrackIndex;
                LevelParameters.LastSelectedVariantIndex = LevelParameters.LastSelectedQRVariantIndex;
                // The browser counters resume at the saved track and variant, so ChangeTrack and
                // ChangeTrackVariant step on from there.
                variantClickCounter = LevelParameters.LastSelectedQRVariantIndex;
                trackClickCounter = LevelParameters.LastSelectedQRTrackIndex;
                LevelParameters.SelectedLapsNr = LevelParameters.SelectedQRLapsNr;
                LevelParameters.SelectedBotsNr = LevelParameters.SelectedQRBotsNr;
                LevelParameters.SelectedRaceMode = LevelParameters.SelectedQRRaceMode;
                UnityEngine.Debug.Log("LevelParameters.SelectedLapsNr = " + LevelParameters.SelectedLapsNr);
            }
            else
            {
                // Any other gameplay mode returns to the main panel with the camera at its start
                // position.
                mainPanel.gameObject.SetActive(value: true);
                currentActivePanel = mainPanel;
                menuCameraSwitch.SetStartPosCam();
                SetCurrentPanelEnum(mainPanel);
            }
        }
        else
        {
            // First launch. The menu waits SplashscreenTimelineLenght seconds (12 by default)
            // before InvokedFirstTimeMenuOpen shows the press-to-start panel.
            isStartscreenTimePassed = false;
            Invoke("InvokedFirstTimeMenuOpen", SplashscreenTimelineLenght);
        }
    }

    /// <summary>
    /// Runs 3 s after a GP return with a passed race that is not the last. It plays the unlock
    /// sound and animation on the next race when one was unlocked, moves the camera to that race in
    /// either case, and schedules the flag reset 2.5 s later.
    /// </summary>
    private void InvokedShowFreshUnlocked()
    {
        if (LevelParameters.FreshTrackUnlock)
        {
            AudioController.PlayOnceMapUnlock();
            // Index + 1 always exists, because OnSceneLoaded schedules this only when
            // LastSelectedGPRaceIndex is below the last race.
            SceneManagment.instance.GrandPrix_RaceContionTab[LevelParameters.LastSelectedGPRaceIndex + 1].canvas.PingUnlockedAnim();
        }
        menuCameraSwitch.SetNumber(LevelParameters.LastSelectedGPRaceIndex + 1);
        Invoke("InvokedFlagOff", 2.5f);
    }

    /// <summary>
    /// Clearing FreshTrackUnlock lets FixedTick handle Submit, Cancel and Horizontal again.
    /// </summary>
    private void InvokedFlagOff()
    {
        LevelParameters.FreshStarsAchieved = false;
        LevelParameters.FreshTrackUnlock = false;
    }

    /// <summary>
    /// Hides both settings panels and caches the four Rewired players, switching each to the inMenu
    /// map rule set. It then clears the pause state, sets the root back links, and hides the car
    /// select camera and every menu car.
    /// </summary>
    private void Start()
    {
        SettingsPanel.gameObject.SetActive(value: false);
        ControlsMappingPanel.gameObject.SetActive(value: false);
        EventSystem = EventSystem.current;
        LastMove = Time.time;
        isXboxSaveReady = false;
        player = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);
        player3 = ReInput.players.GetPlayer(2);
        player4 = ReInput.players.GetPlayer(3);
        // The same rule set instance goes to every player. Each player clears its existing rule
        // sets first so only inMenu applies, and Apply puts the new rules into effect.
        ControllerMapEnabler.RuleSet inMenuRuleSet = ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inMenu");
        Debug.Log("@@@@ Ruleset inMenu");
        if (player != null)
        {
            player.controllers.maps.mapEnabler.ruleSets.Clear();
            player.controllers.maps.mapEnabler.ruleSets.Add(inMenuRuleSet);
            player.controllers.maps.mapEnabler.Apply();
        }
        if (player2 != null)
        {
            player2.controllers.maps.mapEnabler.ruleSets.Clear();
            player2.controllers.maps.mapEnabler.ruleSets.Add(inMenuRuleSet);
            player2.controllers.maps.mapEnabler.Apply();
        }

        if (player3 != null)
        {
            player3.controllers.maps.mapEnabler.ruleSets.Clear();
            player3.controllers.maps.mapEnabler.ruleSets.Add(inMenuRuleSet);
            player3.controllers.maps.mapEnabler.Apply();
        }
        if (player4 != null)
        {
            player4.controllers.maps.mapEnabler.ruleSets.Clear();
            player4.controllers.maps.mapEnabler.ruleSets.Add(inMenuRuleSet);
            player4.controllers.maps.mapEnabler.Apply();
        }

        TickingMachine.ResetPause();
        // Back from the quit panel leads to the main panel. The main panel points at itself, which
        // ends the chain.
        quitPanel.PrevPanelController = mainPanel;
        mainPanel.PrevPanelController = mainPanel;
        carSelectCameraGO.SetActive(value: false);
        for (int i = 0; i < menuQuickRaceCarsTab.Length; i++)
        {
            menuQuickRaceCarsTab[i].gameObject.SetActive(value: false);
        }
        cheatInfoText.SetActive(value: false);
        Debug.Log("Koniec startu");
    }

    /// <summary>
    /// Each time the menu object is enabled, every button in ButtonsToHideInDemo becomes
    /// interactable again.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < ButtonsToHideInDemo.Length; i++)
        {
            ButtonsToHideInDemo[i].interactable = true;
        }
    }

    /// <summary>
    /// Called by the radio to register itself. isGameStart tells the radio whether this is the
    /// first launch.
    /// </summary>
    public void RegisterRadioController(RadioController value)
    {
        radio = value;
        radio.isGameStart = MELMERENSceneManager.LastScene == -1;
    }

    private void SetSplitscreen(int players)
    {
        // Splitscreen is on for two or more players: 1 gives false, and 2 to 4 give true.
        isSplitscreenSetted = players > 1;
        LevelParameters.isSplitscreen = players > 1;
    }

    private void OnXboxSaveReady(bool value)
    {
        // If the splash delay has already passed, the menu opens now. Otherwise the pending Invoke
        // from OnSceneLoaded opens it when the delay ends.
        isXboxSaveReady = true;
        if (isStartscreenTimePassed)
        {
            InvokedFirstTimeMenuOpen();
        }
    }

    /// <summary>
    /// First-launch setup. It shows press-to-start, resets per-player picks and quick race
    /// defaults, makes sure the first three cars and variant 0 are unlocked, then starts ticking
    /// and the radio.
    /// </summary>
    private void InvokedFirstTimeMenuOpen()
    {
        isStartscreenTimePassed = true;
        Debug.Log("_InvokedFirstTimeMenuOpen()");
        playAtStartPanel.gameObject.SetActive(value: true);
        SetPanelDeactive(mainPanel);
        currentActivePanel = playAtStartPanel;
        menuCameraSwitch.SetStartPosCam();
        SetCurrentPanelEnum(playAtStartPanel);
        // -1 matches no car id, so ButtonTuningCarParts treats each player's next pick as a new
        // car.
        VisualTuningPanel.CurrentPlayerLastSelectedCarID[0] = -1;
        VisualTuningPanel.CurrentPlayerLastSelectedCarID[1] = -1;
        VisualTuningPanel.CurrentPlayerLastSelectedCarID[2] = -1;
        VisualTuningPanel.CurrentPlayerLastSelectedCarID[3] = -1;
        int j = 0;
        // Counts the leading GP races whose variant is unlocked and stops at the first locked one.
        // Example: races 0 to 2 unlocked and race 3 locked give j = 3, so the GP map opens on race
        // 2; with no race unlocked, j stays 0 and race 0 is used.
        for (j = 0; j < SceneManagment.instance.GrandPrix_RaceContionTab.Length && LevelParameters.VariantsData((int)SceneManagment.instance.GrandPrix_RaceContionTab[j].My_Variant).Unlocked((int)SceneManagment.instance.GrandPrix_RaceContionTab[j].My_Variant); j++)
        {
        }
        LevelParameters.LastSelectedGPRaceIndex = ((j != 0) ? (j - 1) : 0);
        LevelParameters.DoIPassLastRace = false;
        Laps = 3;
        Bots = 3;
        LevelParameters.SelectedPlayers = 1;
        SetSplitscreen(LevelParameters.SelectedPlayers);
        colorNr = 2;
        LevelParameters.LastSelectedRaceMode = 0;
        LevelParameters.LastSelected_My_GlobalVariantID = 0;
        LevelParameters.UnlockedCars[0] = true;
        LevelParameters.UnlockedCars[1] = true;
        LevelParameters.UnlockedCars[2] = true;
        LevelParameters.VariantsData(0).IsUnlocked = true;
        // Demo builds lock cars 5 to 19, because the loop stops before 20.
        if (AchievementsManager.IsSTEAM_DEMO)
        {
            for (int i = 5; i < 20; i++)
            {
                LevelParameters.UnlockedCars[i] = false;
            }
        }
        // On first launch FixedTick starts receiving ticks only from this point.
        TickingMachine.TickNonPause += FixedTick;
        SetBackgroundCar();
        // Random.Range with int bounds excludes the upper bound, so the daily index lies between 0
        // and Length - 2.
        LevelParameters.DailyChallangeIndex = UnityEngine.Random.Range(0, SceneManagment.instance.Challange_RaceContionTab.Length - 1);
        // Clearing isLoadingScene lets FixedTick process input. FixedTick returns at once while
        // this flag is set.
        TickingMachine.isLoadingScene = false;
        radio.StartRadio();
    }
    /// <summary>
    /// Shows only the car that LastSelected_My_TunedCarID points to, dressed with its owned tuning.
    /// It also copies that car and its tuning into race slot 0, so the next race starts with it.
    /// </summary>
    private void SetBackgroundCar()
    {
        for (int i = 0; i < menuQuickRaceCarsTab.Length; i++)
        {
            menuQuickRaceCarsTab[i].gameObject.SetActive(value: false);
        }
        menuQuickRaceCarsTab[LevelParameters.LastSelected_My_TunedCarID].gameObject.SetActive(value: true);
        menuQuickRaceCarsTab[LevelParameters.LastSelected_My_TunedCarID].VisualTuning.SetFullTuningOnCar(LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements, LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor);
        LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
        for (int j = 0; j < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; j++)
        {
            LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[j] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[j];
            LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[j] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[j];
        }
    }

    /// <summary>
    /// Per-tick input router. It checks in this order: loading flag, main menu camera fix,
    /// cooldown. Then the first matching branch of Reset, Cancel, the F3 unlock or the Submit and
    /// Horizontal group is handled.
    /// </summary>
    private void FixedTick(float DeltaTime)
    {
        if (TickingMachine.isLoadingScene)
        {
            return;
        }
        // Runs before the cooldown check, so the main panel's camera is restored even while input
        // is blocked.
        if (CurrentPanel == MainMenuPanelEnum.MainPanel && !menuCameraSwitch.IsMainMenuCamActive())
        {
            menuCameraSwitch.SetMainMenuCam();
        }
        // Input is read only after LastMove has passed and only while this object is active in the
        // hierarchy.
        if (!(LastMove < Time.time) || !gameObject.activeInHierarchy)
        {
            return;
        }
        // Reset only takes the cooldown. Because it is first in the chain, it keeps the other
        // branches from acting on that tick.
        if (player.GetButtonDown("Reset") || player2.GetButtonDown("Reset") || player3.GetButtonDown("Reset") || player4.GetButtonDown("Reset"))
        {
            LastMove = Time.time + InputCooldownTime;
        }
        else if ((player.GetButtonDown("Cancel") || player2.GetButtonDown("Cancel") || player3.GetButtonDown("Cancel") || player4.GetButtonDown("Cancel")) && !LevelParameters.FreshTrackUnlock)
        {
            // Cancel on the controller popup falls back to one player and refreshes the quick race
            // cards before stepping back. The whole Cancel branch is skipped while
            // FreshTrackUnlock is set, and the press then falls through to the tests below.
            if (CurrentPanel == MainMenuPanelEnum.SplitscreenControllerPopupPanel)
            {
                AudioController.PlayOnceAccept();
                LevelParameters.SelectedPlayers = 1;
                SetSplitscreen(1);
                UpdateQRRaceCard();
                UpdateQRTrackCard();
            }
            // No back step happens while the GP camera is moving, while a dropdown is open, or
            // while the controls mapper is shown.
            if (!menuCameraSwitch.IsMoving && !IsSomeDropdownOpen && CurrentPanel != MainMenuPanelEnum.SettingsControlsMapper)
            {
                SwitchToPrevPanel();
                LastMove = Time.time + InputCooldownTime;
            }
        }
        else if (UnityEngine.Input.GetKeyDown(KeyCode.F3) || (MELMERENPlayerProfile.Profile.CurrentLanguageId == 2 && player.GetButton("UnlockHeat") && currentActivePanel == CreditsPanel))
        {
            // F3, or UnlockHeat on the credits panel with language id 2, unlocks every global
            // variant except the last, since the loop stops at Length - 1. Demo builds unlock only
            // variants below MaxDemoGPIndex.
            for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length - 1; i++)
            {
                if (!AchievementsManager.IsSTEAM_DEMO || i < AchievementsManager.MaxDemoGPIndex)
                {
                    LevelParameters.VariantsData(i).IsUnlocked = true;
                }
            }
            UnityEngine.Debug.Log("Haksem odblokowane do przedostatniej trasy i zaliczone na 0");
            LevelParameters.Money += 25000;
            // Cars 0 to 4 and 20 are unlocked in every build. Full builds also unlock cars 5 to 14
            // and 16 to 19, and set car 15 to locked.
            LevelParameters.UnlockedCars[0] = true;
            LevelParameters.UnlockedCars[1] = true;
            LevelParameters.UnlockedCars[2] = true;
            LevelParameters.UnlockedCars[3] = true;
            LevelParameters.UnlockedCars[4] = true;
            LevelParameters.UnlockedCars[20] = true;
            if (!AchievementsManager.IsSTEAM_DEMO)
            {
                LevelParameters.UnlockedCars[5] = true;
                LevelParameters.UnlockedCars[6] = true;
                LevelParameters.UnlockedCars[7] = true;
                LevelParameters.UnlockedCars[8] = true;
                LevelParameters.UnlockedCars[9] = true;
                LevelParameters.UnlockedCars[10] = true;
                LevelParameters.UnlockedCars[11] = true;
                LevelParameters.UnlockedCars[12] = true;
                LevelParameters.UnlockedCars[13] = true;
                LevelParameters.UnlockedCars[14] = true;
                LevelParameters.UnlockedCars[15] = false;
                LevelParameters.UnlockedCars[16] = true;
                LevelParameters.UnlockedCars[17] = true;
                LevelParameters.UnlockedCars[18] = true;
                LevelParameters.UnlockedCars[19] = true;
            }
            AudioController.PlayOnceRewardCoins();
            // LastHeatUse moves 60 s ahead, the info text appears and the cooldown starts.
            LastHeatUse = Time.time + HeatCooldown;
            cheatInfoText.SetActive(value: true);
            LastMove = Time.time + InputCooldownTime;
        }
        else
        {
            // Submit outside an unlock animation is handled per panel below. Each handled panel
            // returns; any other panel falls through to the Horizontal and car select tests.
            if ((player.GetButtonDown("Submit") || player2.GetButtonDown("Submit") || player3.GetButtonDown("Submit") || player4.GetButtonDown("Submit")) && !LevelParameters.FreshTrackUnlock)
            {
                // Submit on the congratulations screen opens the credits. Stepping back from the
                // credits then goes to the main panel through SwitchToPrevPanel's credits branch.
                if (CurrentPanel == MainMenuPanelEnum.CongratulationsPanel)
                {
                    UnityEngine.Debug.Log("były congratulations w GP odpal creditsy");
                    AudioController.PlayOnceAccept();
                    CongratulationsPanel.IsSkipThatAndBackToMainPanel = true;
                    SetPanelDeactive(currentActivePanel);
                    SwitchToNextPanel(CreditsPanel);
                    LastMove = Time.time + InputCooldownTime;
                    LevelParameters.DoIPassLastRace = false;
                    return;
                }
                if (CurrentPanel == MainMenuPanelEnum.PressToStartPanel)
                {
                    AudioController.PlayOnceAccept();
                    ButtonPressToStart();
                    return;
                }
                if (CurrentPanel == MainMenuPanelEnum.ChallangeCarDetailPanel)
                {
                    AudioController.PlayOnceAccept();
                    SwitchToNextPanel(Challenge_TrackDetail_Panel);
                    LastMove = Time.time + InputCooldownTime;
                    return;
                }
                // On the track browser, Submit goes back only once the shown variant is unlocked,
                // so a locked track cannot be confirmed.
                if (CurrentPanel == MainMenuPanelEnum.QuickRaceTrackPanel)
                {
                    if (LevelParameters.VariantsData(TempGlobalVariant).Unlocked(TempGlobalVariant))
                    {
                        SwitchToPrevPanel();
                        LastMove = Time.time + InputCooldownTime;
                    }
                    return;
                }
                if (CurrentPanel == MainMenuPanelEnum.QuickRaceGamemodePanel)
                {
                    // On the mode panel, Submit goes back unless the focused object is the panel's
                    // IfObjectSelected. With no such object set, it always goes back.
                    if (QuickRace_GameMode_Panel.IfObjectSelected == null || EventSystem.currentSelectedGameObject != QuickRace_GameMode_Panel.IfObjectSelected)
                    {
                        SwitchToPrevPanel();
                        LastMove = Time.time + InputCooldownTime;
                    }
                    return;
                }
                // Submit on the GP map opens the detail of the race under the camera.
                // SwitchToNextPanel refuses this and flashes the lock when that race is locked.
                if (CurrentPanel == MainMenuPanelEnum.GranPrix_MainPanel)
                {
                    AudioController.PlayOnceAccept();
                    SwitchToNextPanel(GranPrix_DetailPanel);
                    LastMove = Time.time + InputCooldownTime;
                    return;
                }
                if (CurrentPanel == MainMenuPanelEnum.DemoAvaliablePanel)
                {
                    // Both demo screens return to the main panel. The thanks screen also clears
                    // DoIPassLastRace.
                    AudioController.PlayOnceBack();
                    SwitchToNextPanel(mainPanel);
                    LastMove = Time.time + InputCooldownTime;
                    return;
                }
                if (CurrentPanel == MainMenuPanelEnum.DemoThanksPanel)
                {
                    AudioController.PlayOnceAccept();
                    SwitchToNextPanel(mainPanel);
                    LastMove = Time.time + InputCooldownTime;
                    LevelParameters.DoIPassLastRace = false;
                    return;
                }
            }
            if (player.GetButtonDown("Horizontal") || player2.GetButtonDown("Horizontal") || player3.GetButtonDown("Horizontal") || player4.GetButtonDown("Horizontal"))
            {
                // Right moves the GP camera one race on and swaps which race's virtual camera is
                // active. It works only on the GP map, outside an unlock, and after the cooldown.
                if (!(LastMove < Time.time) || !(currentActivePanel == GranPrix_MainPanel) || LevelParameters.FreshTrackUnlock)
                {
                    return;
                }
                // Stops at the last race. Example: with 6 races and currentNr 5, 5 + 1 is not
                // below 6, so nothing moves.
                if (menuCameraSwitch.currentNr + 1 < SceneManagment.instance.GrandPrix_RaceContionTab.Length)
                {
                    SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].camera.gameObject.SetActive(value: false);
                    SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr + 1].camera.gameObject.SetActive(value: true);
                    menuCameraSwitch.MoveRight();
                    LastMove = Time.time + InputCooldownTime;
                    AudioController.PlayOnceFocus();
                }
            }
            else if (player.GetNegativeButtonDown("Horizontal") || player2.GetNegativeButtonDown("Horizontal") || player3.GetNegativeButtonDown("Horizontal") || player4.GetNegativeButtonDown("Horizontal"))
            {
                // Left mirrors the right move and stops at race 0.
                if (!(LastMove < Time.time) || !(currentActivePanel == GranPrix_MainPanel) || LevelParameters.FreshTrackUnlock)
                {
                    return;
                }
                if (menuCameraSwitch.currentNr - 1 >= 0)
                {
                    SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].camera.gameObject.SetActive(value: false);
                    SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr - 1].camera.gameObject.SetActive(value: true);
                    menuCameraSwitch.MoveLeft();
                    LastMove = Time.time + InputCooldownTime;
                    AudioController.PlayOnceFocus();
                }
            }
            else
            {
                // The leaderboard button works on the challenge detail panel. On the quick race
                // track browser it works only for unlocked variants.
                if (CurrentPanel == MainMenuPanelEnum.ChallangeTrackDetailPanel && (player.GetButtonDown("Leaderboard") || player2.GetButtonDown("Leaderboard") || player3.GetButtonDown("Leaderboard") || player4.GetButtonDown("Leaderboard")))
                {
                    SwitchToNextPanel(LeaderboardsPanel);
                }
                // This test reads trackDetailControler.TempGlobalVariant, not this class's own
                // field of the same name.
                if (CurrentPanel == MainMenuPanelEnum.QuickRaceTrackPanel && (player.GetButtonDown("Leaderboard") || player2.GetButtonDown("Leaderboard") || player3.GetButtonDown("Leaderboard") || player4.GetButtonDown("Leaderboard")) && LevelParameters.VariantsData(trackDetailControler.TempGlobalVariant).Unlocked(trackDetailControler.TempGlobalVariant))
                {
                    SwitchToNextPanel(LeaderboardsPanel);
                }
                // Past this point, only Submit on the car select panel or the challenge list does
                // anything.
                if ((CurrentPanel != MainMenuPanelEnum.CarSelectPanel && CurrentPanel != MainMenuPanelEnum.ChallangeCategoryPanel) || (!player.GetButtonDown("Submit") && !player2.GetButtonDown("Submit") && !player3.GetButtonDown("Submit") && !player4.GetButtonDown("Submit")))
                {
                    return;
                }
                // The car under the car select camera is checked against UnlockedCars. A locked
                // car plays the warning; an unlocked car opens tuning.
                if (!LevelParameters.UnlockedCars[menuCameraQuickRaceMovement.CurrentCameraPosNr])
                {
                    AudioController.PlayOnceBack();
                    lockedCarWarningAnim.SetTrigger("PlayAnim");
                }
                else
                {
                    ButtonTuningCarParts();
                }
            }
        }
    }

    private void SetActiveCars()
    {
        SetMenuCarsUncovered();
        SetActiveCarrierOwnedCars();
    }

    /// <summary>
    /// Opens the tuning panel for the car under the camera and records it as the current player's
    /// pick. In splitscreen, picking a car other than that player's last one wipes the player's
    /// race slot tuning and shows the model bare. In single player nothing is wiped.
    /// </summary>
    public void ButtonTuningCarParts()
    {
        if (LevelParameters.SelectedPlayers > 1 && menuCameraQuickRaceMovement.CurrentCameraPosNr != VisualTuningPanel.CurrentPlayerLastSelectedCarID[LevelParameters.currentPlayer])
        {
            for (int i = 0; i < LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements.Length; i++)
            {
                LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements[i] = 0;
                LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor[i] = 0;
            }
            for (int j = 0; j < LevelParameters.MaxTuningSlots; j++)
            {
                cleanTab[j] = 0;
            }
            // cleanTab serves as both the parts argument and the colours argument.
            menuQuickRaceCarsTab[menuCameraQuickRaceMovement.CurrentCameraPosNr].VisualTuning.SetFullTuningOnCar(cleanTab, cleanTab);
        }
        SetPanelDeactive(currentActivePanel);
        SwitchToNextPanel(TuningPartsPanel);
        VisualTuningPanel.CurrentPlayerLastSelectedCarID[LevelParameters.currentPlayer] = menuCameraQuickRaceMovement.CurrentCameraPosNr;
    }

    /// <summary>
    /// Confirms the current player's car; a locked car only plays the warning. In splitscreen,
    /// control passes to the next player until the last one confirms, and two back steps then leave
    /// car selection. Example with 3 players: confirms by players 0 and 1 hand on to players 1 and
    /// 2, and player 2's confirm (index SelectedPlayers - 1) ends selection.
    /// </summary>
    public void ButtonSelectCar()
    {
        if (LastMove > Time.time)
        {
            return;
        }
        if (!LevelParameters.UnlockedCars[menuCameraQuickRaceMovement.CurrentCameraPosNr])
        {
            AudioController.PlayOnceBack();
            lockedCarWarningAnim.SetTrigger("PlayAnim");
            return;
        }
        quickRacePanelMan.SetPlayersOnCarsCard(LevelParameters.SelectedPlayers);
        for (int i = 0; i < LevelParameters.SelectedPlayers; i++)
        {
            string key = CarNames[LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab];
            quickRacePanelMan.FillCarCard(i, LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab, LocalizationManager.Localize(key), LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
        }

        LastMove = Time.time + InputCooldownTime;
        if (LevelParameters.SelectedPlayers > 1)
        {
            if (LevelParameters.currentPlayer < LevelParameters.SelectedPlayers - 1)
            {
                AudioController.PlayOnceAccept();
                // The back step runs before currentPlayer advances. Its label update uses the old
                // player, which the lines below replace.
                SwitchToPrevPanel();
                LevelParameters.currentPlayer++;
                // Spawns the overlay for the new player, and the camera jumps to the car stored in
                // that player's race slot, shown with its tuning.
                Instantiate(fx_playerChosenOverlay).Setup(LevelParameters.currentPlayer);
                menuCameraQuickRaceMovement.SwitchPlayersCarSelection(LevelParameters.currentPlayer, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab);
                menuQuickRaceCarsTab[LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab].VisualTuning.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].TuningElements, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].ElementsColor);
                SetCurrentPanelEnum(currentActivePanel);
                foreach (GameObject label in currentPlayerLabels)
                {
                    label.SetActive(value: false);
                }
                currentPlayerLabels[LevelParameters.currentPlayer].SetActive(value: true);
            }
            else
            {
                // Last player confirmed, so two back steps leave car selection.
                AudioController.PlayOnceRaceBegin();
                SwitchToPrevPanel();
                SwitchToPrevPanel();
            }
        }
        else
        {
            menuCameraQuickRaceMovement.SwitchPlayersCarSelection(LevelParameters.currentPlayer, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab);
            AudioController.PlayOnceRaceBegin();
            SwitchToPrevPanel();
            SwitchToPrevPanel();
            // In Grand Prix, focus goes to the detail panel's start race button.
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                SetButtonSelected(GP_DetailController.StartRaceButton);
            }
        }
    }

    /// <summary>
    /// Hands the tuning panel the VisualTuning of the menu model with this car id.
    /// </summary>
    public void SetCurrentCarForTuning(int CarID)
    {
        VisualTuningPanel.SetCurrentCar(menuQuickRaceCarsTab[CarID].VisualTuning);
    }

    /// <summary>
    /// Replaces the race mode component on this object. The old component is destroyed at once,
    /// then a component matching the value is added. Values other than the three handled here add
    /// nothing.
    /// </summary>
    public void SetRaceMode(LevelParameters.RaceModeEnum value)
    {
        DestroyImmediate(currentRaceMode);
        switch (value)
        {
            case LevelParameters.RaceModeEnum.AutoDemo:
                currentRaceMode = gameObject.AddComponent<AutoDemoMode>();
                break;
            case LevelParameters.RaceModeEnum.TimeAttackMode:
                currentRaceMode = gameObject.AddComponent<TimeAttackMode>();
                break;
            case LevelParameters.RaceModeEnum.LastManStand:
                currentRaceMode = gameObject.AddComponent<LastManStandMode>();
                break;
        }
    }

    /// <summary>
    /// Maps the menu's race mode index to a mode: 0 is Time Attack and 1 is Last Man Standing. Each
    /// choice is also stored in LevelParameters.SelectedRaceMode; other values change nothing.
    /// </summary>
    public void SetRaceMode(int newMode)
    {
        switch (newMode)
        {
            case 0:
                SetRaceMode(LevelParameters.RaceModeEnum.TimeAttackMode);
                LevelParameters.SelectedRaceMode = LevelParameters.RaceModeEnum.TimeAttackMode;
                break;
            case 1:
                SetRaceMode(LevelParameters.RaceModeEnum.LastManStand);
                LevelParameters.SelectedRaceMode = LevelParameters.RaceModeEnum.LastManStand;
                break;
        }
    }

    /// <summary>
    /// Steps the race mode index within RaceModeNames. For Last Man Standing, laps are set to bots
    /// plus extra players, at least 1, when that fits within maxLaps. Example: 3 bots and 2 players
    /// give 3 + 1 = 4 laps; 9 bots and 2 players give 10, which exceeds 9, so laps stay unchanged.
    /// </summary>
    public int ChangeRaceMode(bool UpDown)
    {
        LevelParameters.LastSelectedRaceMode = UpDownSwitcher(UpDown, LevelParameters.LastSelectedRaceMode, RaceModeNames.Length - 1);
        SetRaceMode(LevelParameters.LastSelectedRaceMode);
        if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand && LevelParameters.SelectedBotsNr + (LevelParameters.SelectedPlayers - 1) <= maxLaps)
        {
            Laps = LevelParameters.SelectedBotsNr + (LevelParameters.SelectedPlayers - 1);
            if (Laps <= 0)
            {
                Laps = 1;
            }
            LevelParameters.SelectedLapsNr = Laps;
            UpdateQRTrackCard();
        }
        return LevelParameters.LastSelectedRaceMode;
    }

    /// <summary>
    /// Steps value by one toward maxvalue (up) or minvalue (down) without wrapping, and only after
    /// the cooldown. Every call past the cooldown restarts it, even at a bound where nothing
    /// changes and no sound plays. Example: value 9 with max 9 stepped up returns 9 silently; value
    /// 3 returns 4 with the accept sound.
    /// </summary>
    public int UpDownSwitcher(bool UpDown, int value, int maxvalue, int minvalue = 0)
    {
        if (LastMove < Time.time)
        {
            if (UpDown)
            {
                if (value < maxvalue)
                {
                    value++;
                    AudioController.PlayOnceAccept();
                }
            }
            else if (value > minvalue)
            {
                value--;
                AudioController.PlayOnceAccept();
            }
            LastMove = Time.time + InputCooldownTime;
        }
        return value;
    }

    /// <summary>
    /// Wrapping counterpart of UpDownSwitcher that edits value in place. It ignores the cooldown
    /// and plays the accept sound on every call. Example with max 4: up from 4 gives 0, and down
    /// from 0 gives 4.
    /// </summary>
    private void UpDownSwitcherCarusel(bool upDown, ref int value, int maxValue, int minValue = 0)
    {
        if (upDown)
        {
            if (value + 1 <= maxValue)
            {
                value++;
                AudioController.PlayOnceAccept();
            }
            else
            {
                value = minValue;
                AudioController.PlayOnceAccept();
            }
        }
        else if (value - 1 >= minValue)
        {
            value--;
            AudioController.PlayOnceAccept();
        }
        else
        {
            value = maxValue;
            AudioController.PlayOnceAccept();
        }
    }

    /// <summary>
    /// Moves the track browser with wrap-around over 0 to MaxTracksNumber - 1. Quick_RaceContionTab
    /// holds two entries per track, so track 3 reads entries 6 and 7. If either variant is
    /// unlocked, the selection moves to the track's first variant; a fully locked track is shown
    /// through TempGlobalVariant but leaves the selection as it was.
    /// </summary>
    public int ChangeTrack(bool UpDown)
    {
        UpDownSwitcherCarusel(UpDown, ref trackClickCounter, LevelParameters.MaxTracksNumber - 1);
        TempGlobalVariant = (int)SceneManagment.instance.Quick_RaceContionTab[trackClickCounter * 2].My_Variant;
        int secondVariant = (int)SceneManagment.instance.Quick_RaceContionTab[trackClickCounter * 2 + 1].My_Variant;
        if (LevelParameters.VariantsData(TempGlobalVariant).Unlocked(TempGlobalVariant) || LevelParameters.VariantsData(secondVariant).Unlocked(secondVariant))
        {
            LevelParameters.LastSelected_My_GlobalVariantID = TempGlobalVariant;
            LevelParameters.LastSelectedTrackIndex = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Track_ID;
            LevelParameters.LastSelectedVariantIndex = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Variant_ID;
        }
        return trackClickCounter;
    }

    /// <summary>
    /// Steps the variant within 0 to MaxTrackVariantsNumber - 1 without wrapping and reads entry
    /// trackClickCounter * 2 + variantClickCounter. Example: track 3 with variant 1 reads entry 7.
    /// The selection changes only when that variant is unlocked.
    /// </summary>
    public int ChangeTrackVariant(bool UpDown)
    {
        variantClickCounter = UpDownSwitcher(UpDown, variantClickCounter, LevelParameters.MaxTrackVariantsNumber - 1);
        TempGlobalVariant = (int)SceneManagment.instance.Quick_RaceContionTab[trackClickCounter * 2 + variantClickCounter].My_Variant;
        if (LevelParameters.VariantsData(TempGlobalVariant).Unlocked(TempGlobalVariant))
        {
            LevelParameters.LastSelected_My_GlobalVariantID = TempGlobalVariant;
            LevelParameters.LastSelectedVariantIndex = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Variant_ID;
        }
        return variantClickCounter;
    }

    /// <summary>
    /// Sends the new controller type to every input legend, including legends on inactive panels.
    /// </summary>
    public void UpdateInputMode(LevelParameters.SteeringControllerEnum newControllerType)
    {
        for (int i = 0; i < InputLegendControllerTab.Length; i++)
        {
            InputLegendControllerTab[i].SetLegend(newControllerType);
        }
    }

    /// <summary>
    /// Matches the panel by reference to its enum value. A panel not held in one of these fields
    /// leaves CurrentPanel at its old value.
    /// </summary>
    public void SetCurrentPanelEnum(PanelController newPanel)
    {
        if (newPanel == playAtStartPanel)
        {
            CurrentPanel = MainMenuPanelEnum.PressToStartPanel;
        }
        else if (newPanel == mainPanel)
        {
            CurrentPanel = MainMenuPanelEnum.MainPanel;
        }
        else if (newPanel == SettingsPanel)
        {
            CurrentPanel = MainMenuPanelEnum.SettingsPanel;
        }
        else if (newPanel == ControlsMappingPanel)
        {
            CurrentPanel = MainMenuPanelEnum.SettingsControlsMapper;
        }
        else if (newPanel == GranPrix_MainPanel)
        {
            CurrentPanel = MainMenuPanelEnum.GranPrix_MainPanel;
        }
        else if (newPanel == GranPrix_DetailPanel)
        {
            CurrentPanel = MainMenuPanelEnum.GranPrix_DetailPanel;
        }
        else if (newPanel == LeaderboardsPanel)
        {
            CurrentPanel = MainMenuPanelEnum.LeaderboardsPanel;
        }
        else if (newPanel == carSelectPanel)
        {
            CurrentPanel = MainMenuPanelEnum.CarSelectPanel;
        }
        else if (newPanel == quitPanel)
        {
            CurrentPanel = MainMenuPanelEnum.QuitPanel;
        }
        else if (newPanel == LoadingPanel)
        {
            CurrentPanel = MainMenuPanelEnum.LoadingPanel;
        }
        else if (newPanel == CreditsPanel)
        {
            CurrentPanel = MainMenuPanelEnum.CreditsPanel;
        }
        else if (newPanel == CongratulationsPanel)
        {
            CurrentPanel = MainMenuPanelEnum.CongratulationsPanel;
        }
        else if (newPanel == TuningPartsPanel)
        {
            CurrentPanel = MainMenuPanelEnum.TuningPartsPanel;
        }
        else if (newPanel == QuickRace_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.QuickRacePanel;
        }
        else if (newPanel == QuickRace_GameMode_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.QuickRaceGamemodePanel;
        }
        else if (newPanel == QuickRace_Track_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.QuickRaceTrackPanel;
        }
        else if (newPanel == Challenge_Category_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.ChallangeCategoryPanel;
        }
        else if (newPanel == Challenge_TrackDetail_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.ChallangeTrackDetailPanel;
        }
        else if (newPanel == Splitscreen_ControllerPopup_Panel)
        {
            CurrentPanel = MainMenuPanelEnum.SplitscreenControllerPopupPanel;
        }
        else if (newPanel == DemoThanksPanel)
        {
            CurrentPanel = MainMenuPanelEnum.DemoThanksPanel;
        }
        else if (newPanel == DemoAvailableInFullPanel)
        {
            CurrentPanel = MainMenuPanelEnum.DemoAvaliablePanel;
        }
    }

    /// <summary>
    /// The back action. It refuses on the loading and press-to-start screens, plays the back or
    /// accept sound, and refreshes the quick race or GP summary when leaving a selection panel. It
    /// then handles special panels before following PrevPanelController.
    /// </summary>
    public void SwitchToPrevPanel()
    {
        cheatInfoText.SetActive(value: false);
        if (CurrentPanel == MainMenuPanelEnum.LoadingPanel || CurrentPanel == MainMenuPanelEnum.PressToStartPanel)
        {
            return;
        }
        LastMove = Time.time + InputCooldownTime;
        // Leaving the quit, credits or either demo screen plays the accept sound. Every other back
        // step plays the back sound.
        if (CurrentPanel != MainMenuPanelEnum.QuitPanel && CurrentPanel != MainMenuPanelEnum.CreditsPanel && CurrentPanel != MainMenuPanelEnum.DemoThanksPanel && CurrentPanel != MainMenuPanelEnum.DemoAvaliablePanel)
        {
            AudioController.PlayOnceBack();
        }
        else
        {
            AudioController.PlayOnceAccept();
        }
        // Leaving car select, or the quick race mode or track panel, commits slot 0's car as the
        // player's car and refreshes the summary cards.
        if (CurrentPanel == MainMenuPanelEnum.CarSelectPanel || CurrentPanel == MainMenuPanelEnum.QuickRaceGamemodePanel || CurrentPanel == MainMenuPanelEnum.QuickRaceTrackPanel)
        {
            LevelParameters.LastSelected_My_TunedCarID = LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab;
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
            {
                quickRacePanelMan.SetPlayersOnCarsCard(LevelParameters.SelectedPlayers);
                if (LevelParameters.SelectedPlayers == 1)
                {
                    string key = CarNames[LevelParameters.LastSelected_My_TunedCarID];
                    quickRacePanelMan.FillCarCard(0, LevelParameters.LastSelected_My_TunedCarID, LocalizationManager.Localize(key), LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements, LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor);
                }
                else
                {
                    for (int k = 0; k < LevelParameters.SelectedPlayers; k++)
                    {
                        string key = CarNames[LevelParameters.NearestRace_CarsTuningTab[k].CarPrefab];
                        quickRacePanelMan.FillCarCard(k, LevelParameters.NearestRace_CarsTuningTab[k].CarPrefab, LocalizationManager.Localize(key), LevelParameters.NearestRace_CarsTuningTab[k].TuningElements, LevelParameters.NearestRace_CarsTuningTab[k].ElementsColor);
                    }
                    if (CurrentPanel == MainMenuPanelEnum.QuickRaceGamemodePanel)
                    {
                        // Leaving the mode panel in splitscreen needs enough pads across the four
                        // players: 3 players need at least 1 joystick and 4 players need at least
                        // 2. Example: 4 players with one pad opens the controller popup instead of
                        // stepping back.
                        int joystickCount = player.controllers.joystickCount + player2.controllers.joystickCount + player3.controllers.joystickCount + player4.controllers.joystickCount;
                        if (LevelParameters.SelectedPlayers == 3 && joystickCount < 1)
                        {
                            SwitchToNextPanel(Splitscreen_ControllerPopup_Panel);
                            LastMove = Time.time + InputCooldownTime;
                            return;
                        }
                        if (LevelParameters.SelectedPlayers == 4 && joystickCount < 2)
                        {
                            SwitchToNextPanel(Splitscreen_ControllerPopup_Panel);
                            LastMove = Time.time + InputCooldownTime;
                            return;
                        }
                    }
                }
                quickRacePanelMan.FillRaceCard((int)LevelParameters.SelectedRaceMode, LocalizationManager.Localize(RaceModeNames[(int)LevelParameters.SelectedRaceMode]), LevelParameters.SelectedBotsNr, LevelParameters.SelectedPlayers, GetDifficultyName((int)LevelParameters.SelectedBotSkillsLevel));
                quickRacePanelMan.FillTrackCard(LevelParameters.LastSelectedTrackIndex, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].My_Name, Laps, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Layout);
            }
            // In Grand Prix, the car card and the detail panel's car name follow slot 0.
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                string key = CarNames[LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab];
                quickRacePanelMan.FillCarCard(0, LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab, LocalizationManager.Localize(key), LevelParameters.NearestRace_CarsTuningTab[0].TuningElements, LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor);
                GP_DetailController.SelectedCarName.text = LocalizationManager.Localize(key);
            }
        }
        // Leaving car select hides its scene objects and returns to the panel it was opened from.
        // Quick race and challenge also reset to the main menu camera; Grand Prix keeps its
        // camera.
        if (CurrentPanel == MainMenuPanelEnum.CarSelectPanel)
        {
            carSelectQuickRaceGO.SetActive(value: false);
            carSelectCameraGO.SetActive(value: false);
            SetPanelDeactive(currentActivePanel);
            currentActivePanel = currentActivePanel.PrevPanelController;
            currentActivePanel.gameObject.SetActive(value: true);
            switch (LevelParameters.SelectedGameplayMode)
            {
                case LevelParameters.GameplayModeEnum.QuickRace:
                    menuCameraSwitch.SetMainMenuCam();
                    break;
                case LevelParameters.GameplayModeEnum.Challange:
                    menuCameraSwitch.SetMainMenuCam();
                    break;
            }
            SetCurrentPanelEnum(currentActivePanel);
            return;
        }
        // Leaving tuning brings back the car select view and its player label, then falls through
        // to the generic back step below.
        if (CurrentPanel == MainMenuPanelEnum.TuningPartsPanel)
        {
            AudioController.PlayOnceAccept();
            carSelectCameraGO.SetActive(value: true);
            SetMenuCarsUncovered();
            carSelectQuickRaceGO.SetActive(value: true);
            carSelectCameraGO.SetActive(value: true);
            trackSelectGO.SetActive(value: false);
            foreach (GameObject label in currentPlayerLabels)
            {
                label.SetActive(value: false);
            }
            currentPlayerLabels[LevelParameters.currentPlayer].SetActive(value: true);
        }
        if (CurrentPanel == MainMenuPanelEnum.QuickRacePanel)
        {
            // When the quick race panel closes, the variant chosen there is kept as the quick race
            // variant.
            LevelParameters.LastSelected_My_GlobalVariantID_QR = LevelParameters.LastSelected_My_GlobalVariantID;
        }
        // Credits opened from anywhere other than settings go straight to the main panel and clear
        // the credits panel's skip flag.
        if (CurrentPanel == MainMenuPanelEnum.CreditsPanel && CreditsPanel.PrevPanelController != SettingsPanel)
        {
            CreditsPanel.IsSkipThatAndBackToMainPanel = false;
            SetPanelDeactive(currentActivePanel);
            mainPanel.gameObject.SetActive(value: true);
            currentActivePanel = mainPanel;
            // Without this the menu would still take the main panel for the credits.
            SetCurrentPanelEnum(currentActivePanel);
            menuCameraSwitch.SetMainMenuCam();
        }
        else if (CurrentPanel == MainMenuPanelEnum.GranPrix_MainPanel)
        {
            // Leaving the GP map returns to the main panel and turns splitscreen off.
            SetPanelDeactive(currentActivePanel);
            mainPanel.gameObject.SetActive(value: true);
            currentActivePanel = mainPanel;
            SetSplitscreen(1);
            SetCurrentPanelEnum(currentActivePanel);
            menuCameraSwitch.SetMainMenuCam();
        }
        else
        {
            // Going back from GP detail shows the track select scene again before the generic
            // step.
            if (CurrentPanel == MainMenuPanelEnum.GranPrix_DetailPanel)
            {
                trackSelectGO.SetActive(value: true);
            }
            // Back on the main panel asks to quit instead of stepping further.
            if (CurrentPanel == MainMenuPanelEnum.MainPanel)
            {
                AudioController.PlayOnceAccept();
                SwitchToNextPanel(quitPanel);
                LastMove = Time.time + InputCooldownTime;
            }
            else
            {
                // Generic step, driven by flags on the previous panel.
                // IsSkipThatAndBackToMainPanel jumps to main, IsSkipThatAndBackToPrevPanel skips
                // the previous panel and lands on the one before it, and otherwise the previous
                // panel reopens. Example: A opened B, B opened C, and B is set to skip back to its
                // previous panel; back from C then lands on A.
                if (currentActivePanel.PrevPanelController.IsSkipThatAndBackToMainPanel)
                {
                    SetPanelDeactive(currentActivePanel);
                    mainPanel.gameObject.SetActive(value: true);
                    currentActivePanel = mainPanel;
                    menuCameraSwitch.SetMainMenuCam();
                }
                else if (currentActivePanel.PrevPanelController.IsSkipThatAndBackToPrevPanel)
                {
                    currentActivePanel.PrevPanelController.PrevPanelController.gameObject.SetActive(value: true);
                    SetPanelDeactive(currentActivePanel);
                    currentActivePanel = currentActivePanel.PrevPanelController.PrevPanelController;
                }
                else
                {
                    currentActivePanel.PrevPanelController.gameObject.SetActive(value: true);
                    SetPanelDeactive(currentActivePanel);
                    currentActivePanel = currentActivePanel.PrevPanelController;
                }
                SetCurrentPanelEnum(currentActivePanel);
            }
        }
    }

    /// <summary>
    /// Leaves the press-to-start screen for the main panel without a back link, so the player
    /// cannot return to it.
    /// </summary>
    public void ButtonPressToStart()
    {
        if (LastMove < Time.time)
        {
            SwitchToNextPanelNoBackAndCloseCurent(mainPanel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    /// <summary>
    /// Closes the current panel and opens the next one as a new chain root.
    /// </summary>
    public void SwitchToNextPanelNoBackAndCloseCurent(PanelController nextPanel)
    {
        SetPanelDeactive(currentActivePanel);
        SwitchToNextPanelNoBack(nextPanel);
    }

    /// <summary>
    /// Refills the quick race track card from the selected global variant and the saved quick race
    /// lap count, SelectedQRLapsNr.
    /// </summary>
    public void UpdateQRTrackCard()
    {
        quickRacePanelMan.FillTrackCard(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].My_Name, LevelParameters.SelectedQRLapsNr, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Layout);
    }

    /// <summary>
    /// Refills the race card from the selected mode, bots, players and bot level name.
    /// </summary>
    public void UpdateQRRaceCard()
    {
        quickRacePanelMan.FillRaceCard((int)LevelParameters.SelectedRaceMode, LocalizationManager.Localize(RaceModeNames[(int)LevelParameters.SelectedRaceMode]), LevelParameters.SelectedBotsNr, LevelParameters.SelectedPlayers, GetDifficultyName((int)LevelParameters.SelectedBotSkillsLevel));
    }

    /// <summary>
    /// Forward navigation. It hides the current panel, links the next one back to it, shows it, and
    /// updates the enum, wallets and focus, then runs setup for panels that need it. Leaving the GP
    /// map is refused, with a lock flash, while the race under the camera is locked.
    /// </summary>
    public void SwitchToNextPanel(PanelController nextPanel)
    {
        Debug.Log("SwitchToNextPanel() " + nextPanel.gameObject.name);
        if (CurrentPanel == MainMenuPanelEnum.GranPrix_MainPanel)
        {
            // The chosen race's canvas is shown before the lock test, so it stays visible when the
            // switch is refused.
            SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].canvas.gameObject.SetActive(value: true);
            if (!LevelParameters.VariantsData((int)SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].My_Variant).Unlocked((int)SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].My_Variant))
            {
                SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].canvas.FlashLocked();
                return;
            }
        }
        SetPanelDeactive(currentActivePanel);
        nextPanel.PrevPanelController = currentActivePanel;
        nextPanel.gameObject.SetActive(value: true);
        currentActivePanel = nextPanel;
        SetCurrentPanelEnum(nextPanel);
        for (int i = 0; i < WalletValueText.Length; i++)
        {
            WalletValueText[i].text = $"{LevelParameters.Money}{LevelParameters.GameCurrency}";
        }
        // Focus goes to the panel's FirstSelected, except in challenge mode and on the GP map.
        if (LevelParameters.SelectedGameplayMode != LevelParameters.GameplayModeEnum.Challange && CurrentPanel != MainMenuPanelEnum.GranPrix_MainPanel)
        {
            SetButtonSelected(nextPanel.FirstSelected);
        }
        // Car select shows its scene view and starts with player 0 on their car. That is the owned
        // car in single player and the car in slot 0 otherwise.
        if (nextPanel == carSelectPanel)
        {
            SetMenuCarsUncovered();
            carSelectQuickRaceGO.SetActive(value: true);
            carSelectCameraGO.SetActive(value: true);
            LevelParameters.currentPlayer = 0;
            if (LevelParameters.SelectedPlayers == 1)
            {
                menuCameraQuickRaceMovement.SwitchPlayersCarSelection(0, LevelParameters.LastSelected_My_TunedCarID);
            }
            else
            {
                Debug.Log("LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab = " + LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab);
                menuCameraQuickRaceMovement.SwitchPlayersCarSelection(0, LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab);
            }
            trackSelectGO.SetActive(value: false);
            foreach (GameObject label in currentPlayerLabels)
            {
                label.SetActive(value: false);
            }
            currentPlayerLabels[LevelParameters.currentPlayer].SetActive(value: true);
            return;
        }
        // Tuning hides the car select scene and its camera.
        if (nextPanel == TuningPartsPanel)
        {
            carSelectQuickRaceGO.SetActive(value: false);
            carSelectCameraGO.SetActive(value: false);
            return;
        }
        if (nextPanel == QuickRace_Track_Panel)
        {
            UnityEngine.Debug.Log("LevelParameters.SelectedLapsNr = " + LevelParameters.SelectedLapsNr);
        }
        // Opening the quick race panel restores the selections saved for quick race, fills all
        // three summary cards, and marks quick race as the gameplay mode.
        if (nextPanel == QuickRace_Panel)
        {
            LevelParameters.LastSelectedTrackIndex = LevelParameters.LastSelectedQRTrackIndex;
            LevelParameters.LastSelectedVariantIndex = LevelParameters.LastSelectedQRVariantIndex;
            LevelParameters.SelectedLapsNr = LevelParameters.SelectedQRLapsNr;
            // The lap count the summary's track card shows (a menu loaded after a race starts at 0).
            Laps = LevelParameters.SelectedQRLapsNr;
            LevelParameters.SelectedBotsNr = LevelParameters.SelectedQRBotsNr;
            LevelParameters.SelectedRaceMode = LevelParameters.SelectedQRRaceMode;
            LevelParameters.LastSelected_My_GlobalVariantID = LevelParameters.LastSelected_My_GlobalVariantID_QR;
            quickRacePanelMan.SetPlayersOnCarsCard(LevelParameters.SelectedPlayers);
            if (LevelParameters.SelectedPlayers == 1)
            {
                string key = CarNames[LevelParameters.LastSelected_My_TunedCarID];
                Debug.Log("FillCarCard  LevelParameters.LastSelected_My_TunedCarID.ElementsColor[0] = " + LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[0]);
                quickRacePanelMan.FillCarCard(0, LevelParameters.LastSelected_My_TunedCarID, LocalizationManager.Localize(key), LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements, LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor);
            }
            else
            {
                for (int i = 0; i < LevelParameters.SelectedPlayers; i++)
                {
                    string key = CarNames[LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab];
                    Debug.Log("FillCarCard    LevelParameters.GameplayCarsConfigTab[i].ElementsColor[0] = " + LevelParameters.NearestRace_CarsTuningTab[i].ElementsColor[0]);
                    quickRacePanelMan.FillCarCard(i, LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab, LocalizationManager.Localize(key), LevelParameters.NearestRace_CarsTuningTab[i].TuningElements, LevelParameters.NearestRace_CarsTuningTab[i].ElementsColor);
                }
            }
            UpdateQRRaceCard();
            UpdateQRTrackCard();
            LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.QuickRace;
            return;
        }
        // The GP map starts on LastSelectedGPRaceIndex, reloads each race canvas with its index,
        // and hides them all. SwitchToNextPanel shows one again when the player leaves the map.
        if (nextPanel == GranPrix_MainPanel)
        {
            menuCameraSwitch.currentNr = LevelParameters.LastSelectedGPRaceIndex;
            menuCameraSwitch.MoveToTable();
            trackSelectGO.SetActive(value: true);
            for (int j = 0; j < SceneManagment.instance.GrandPrix_RaceContionTab.Length; j++)
            {
                SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas.My_ID = j;
                SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas.Reload();
                SceneManagment.instance.GrandPrix_RaceContionTab[j].canvas.gameObject.SetActive(value: false);
            }
            return;
        }
        if (nextPanel == GranPrix_DetailPanel)
        {
            // GP races are single player, so the player count is forced to 1 before the detail is
            // filled.
            LevelParameters.SelectedPlayers = 1;
            SetSplitscreen(1);
            UpdateGPDetail();
            return;
        }
        if (nextPanel == Challenge_Category_Panel)
        {
            // The stored index is read back from the switch after SetCard.
            challengesButtonSwitch.SetCard(LevelParameters.LastSelectedChallangeIndex);
            LevelParameters.LastSelectedChallangeIndex = challengesButtonSwitch.currentSelectedIndex;
            return;
        }
        if (nextPanel == Challenge_TrackDetail_Panel)
        {
            // Challenges are single player. The detail shows track, required car, best time, medal
            // times and the three discounted rewards, marked as daily when this is the daily
            // challenge.
            LevelParameters.SelectedPlayers = 1;
            SetSplitscreen(1);
            LevelParameters.LastSelected_My_GlobalVariantID = (int)SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].My_Variant;
            string key = CarNames[SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].RequaredCar];
            challangeDetailFiller.FillTrackCard(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName, SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].RaceName, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Layout, LocalizationManager.Localize(key), SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].RequaredCar);
            challangeDetailFiller.SetTimes(LevelParameters.ChallengePlayerBestTimes[LevelParameters.LastSelectedChallangeIndex], LevelParameters.ChallengePlayerBestTimes[LevelParameters.LastSelectedChallangeIndex]);
            challangeDetailFiller.SetPassTimes(SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].TimeforGold, SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].TimeforSilver, SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].TimeforBrown);
            challangeDetailFiller.SetRewand(LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].MoneyToEarn1, LevelParameters.PodiumsInChallange[LevelParameters.LastSelectedChallangeIndex]), LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].MoneyToEarn2, LevelParameters.PodiumsInChallange[LevelParameters.LastSelectedChallangeIndex]), LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].MoneyToEarn3, LevelParameters.PodiumsInChallange[LevelParameters.LastSelectedChallangeIndex]), LevelParameters.LastSelectedChallangeIndex == LevelParameters.DailyChallangeIndex);
        }
    }

    /// <summary>
    /// Fills the GP detail for the race under the camera: car card and slot 0 from the owned car,
    /// track card and medal times, reward icons and money, and best times.
    /// </summary>
    private void UpdateGPDetail()
    {
        string key = CarNames[LevelParameters.LastSelected_My_TunedCarID];
        GP_DetailController.SelectedCarName.text = LocalizationManager.Localize(key);
        quickRacePanelMan.SetPlayersOnCarsCard(LevelParameters.SelectedPlayers);
        LevelParameters.LastSelected_My_GlobalVariantID = (int)SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].My_Variant;
        int unlockedRaceVariant = -1;
        quickRacePanelMan.FillCarCard(0, LevelParameters.LastSelected_My_TunedCarID, LocalizationManager.Localize(key), LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements, LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor);
        LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
        for (int i = 0; i < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; i++)
        {
            LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[i] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[i];
        }
        for (int j = 0; j < LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor.Length; j++)
        {
            LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[j] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[j];
        }
        GP_DetailController.FillTrackCard(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName, SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].RaceName, SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].Laps, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Layout);
        GP_DetailController.SetPassTimes(SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].TimeforGold, SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].TimeforSilver, SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].TimeforBrown);
        // A RaceToUnlock_ID of -1 means this race unlocks no other race, and unlockedRaceVariant
        // stays -1. The unlock icon check then stops at the ID test before it is used.
        if (SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].RaceToUnlock_ID != -1)
        {
            unlockedRaceVariant = (int)SceneManagment.instance.GrandPrix_RaceContionTab[SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].RaceToUnlock_ID].My_Variant;
        }
        // The car icon shows when the race unlocks a car not yet unlocked, and the track icon when
        // the race it unlocks is still locked. The money values go in the order MoneyToEarn3, 2,
        // 1, each reduced by RepeatingMoneyDiscount for the podiums already won on this variant.
        GP_DetailController.SetRewandIcon(SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].CarToUnlock_ID != -1 && !LevelParameters.UnlockedCars[SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].CarToUnlock_ID], SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].RaceToUnlock_ID != -1 && !LevelParameters.VariantsData(unlockedRaceVariant).Unlocked(unlockedRaceVariant), LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].MoneyToEarn3, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP), LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].MoneyToEarn2, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP), LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].MoneyToEarn1, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP));
        int track_ID = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID;
        int variant_ID = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Variant_ID;
        // The car's best time comes from its BestTimesOnTrackVariants table, indexed by track id
        // and variant id.
        GP_DetailController.SetTimes(LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestLapTime, LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab).BestTimesOnTrackVariants[track_ID, variant_ID], LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestGPRaceTime, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).WorldBestTime);
    }

    /// <summary>
    /// Shifts the challenge cards one step either way and stores the new index. It sets a double
    /// cooldown itself instead of checking the current one.
    /// </summary>
    public void ButtonChangeChallangeCard(bool value)
    {
        LastMove = Time.time + InputCooldownTime * 2f;
        if (value)
        {
            challengesButtonSwitch.ShiftCards(1);
        }
        else
        {
            challengesButtonSwitch.ShiftCards(-1);
        }
        AudioController.PlayOnceAccept();
        LevelParameters.LastSelectedChallangeIndex = challengesButtonSwitch.currentSelectedIndex;
    }

    /// <summary>
    /// Returns the localized name for bot level 0, 1 or 2, and an empty string for any other value.
    /// </summary>
    public string GetDifficultyName(int botSkillNr)
    {
        string result;
        switch (botSkillNr)
        {
            case 0:
                result = LocalizationManager.Localize("MainMenu.BotLevelEasy");
                break;
            case 1:
                result = LocalizationManager.Localize("MainMenu.BotLevelMedium");
                break;
            case 2:
                result = LocalizationManager.Localize("MainMenu.BotLevelHard");
                break;
            default:
                result = "";
                break;
        }
        return result;
    }

    /// <summary>
    /// Makes the panel its own PrevPanelController, so a generic back step simply reopens it.
    /// Opening the main panel this way also resets the main menu camera.
    /// </summary>
    public void SwitchToNextPanelNoBack(PanelController nextPanel)
    {
        nextPanel.PrevPanelController = nextPanel;
        nextPanel.gameObject.SetActive(value: true);
        currentActivePanel = nextPanel;
        if (nextPanel == mainPanel)
        {
            menuCameraSwitch.SetMainMenuCam();
        }
        SetCurrentPanelEnum(nextPanel);
        SetButtonSelected(currentActivePanel.FirstSelected);
    }

    /// <summary>
    /// Maps the menu index to a gameplay mode: 0 is challenge, 1 is quick race and 2 is Grand Prix.
    /// Other values leave the mode as it is.
    /// </summary>
    public void SetGameplayMode(int newGameplayMode)
    {
        switch (newGameplayMode)
        {
            case 0:
                LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.Challange;
                break;
            case 1:
                LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.QuickRace;
                break;
            case 2:
                LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.GranPrix;
                break;
        }
    }

    /// <summary>
    /// Converts the stored level to an index 0 to 2, steps it within that range, and writes it
    /// back. Example: Medium stepped up becomes 2, Hard; Hard stepped up stays Hard.
    /// </summary>
    public int ChangeBotSkillsLevel(bool UpDown)
    {
        switch (LevelParameters.SelectedBotSkillsLevel)
        {
            case LevelParameters.BotSkillsLevelEnum.Easy:
                BotsSkillLevels = 0;
                break;
            case LevelParameters.BotSkillsLevelEnum.Medium:
                BotsSkillLevels = 1;
                break;
            case LevelParameters.BotSkillsLevelEnum.Hard:
                BotsSkillLevels = 2;
                break;
        }
        BotsSkillLevels = UpDownSwitcher(UpDown, BotsSkillLevels, usableBotSkillLevels - 1);
        switch (BotsSkillLevels)
        {
            case 0:
                LevelParameters.SelectedBotSkillsLevel = LevelParameters.BotSkillsLevelEnum.Easy;
                break;
            case 1:
                LevelParameters.SelectedBotSkillsLevel = LevelParameters.BotSkillsLevelEnum.Medium;
                break;
            case 2:
                LevelParameters.SelectedBotSkillsLevel = LevelParameters.BotSkillsLevelEnum.Hard;
                break;
        }
        return BotsSkillLevels;
    }

    /// <summary>
    /// Steps laps between 1 and maxLaps, starting from the stored lap count.
    /// </summary>
    public int ChangeLaps(bool UpDown)
    {
        Laps = LevelParameters.SelectedLapsNr;
        Laps = UpDownSwitcher(UpDown, Laps, maxLaps, 1);
        LevelParameters.SelectedLapsNr = Laps;
        return Laps;
    }

    /// <summary>
    /// The bot maximum is LevelParameters.maxBotsInMulti with more than one player, and maxBots
    /// otherwise.
    /// </summary>
    public int ChangeBots(bool UpDown)
    {
        Bots = LevelParameters.SelectedBotsNr;
        if (LevelParameters.SelectedPlayers > 1)
        {
            Bots = UpDownSwitcher(UpDown, Bots, LevelParameters.maxBotsInMulti);
        }
        else
        {
            Bots = UpDownSwitcher(UpDown, Bots, LevelParameters.maxBots);
        }
        LevelParameters.SelectedBotsNr = Bots;
        return Bots;
    }

    /// <summary>
    /// Steps the player count between 1 and 4, then adjusts bots and car picks to match the new
    /// count.
    /// </summary>
    public int ChangePlayers(bool UpDown)
    {
        LevelParameters.SelectedPlayers = UpDownSwitcher(UpDown, LevelParameters.SelectedPlayers, maxPlayers, 1);
        SetSplitscreen(LevelParameters.SelectedPlayers);
        if (LevelParameters.SelectedPlayers > 1)
        {
            // When the bot count exceeds the multiplayer limit, or when there are 4 players, Bots
            // is lowered and the new count is sent to the track detail.
            if (LevelParameters.SelectedBotsNr > LevelParameters.maxBotsInMulti)
            {
                Bots = LevelParameters.maxBotsInMulti;
                trackDetailControler.PingBots(Bots);
            }
            if (LevelParameters.SelectedPlayers == 4)
            {
                Bots = 0;
                trackDetailControler.PingBots(Bots);
            }
            // Going up to 2 players starts multiplayer picking fresh. All four race slots get car
            // 0 with no tuning, every menu model is shown bare, and all picks reset to -1.
            if (UpDown && LevelParameters.SelectedPlayers == 2)
            {
                for (int i = 0; i < 4; i++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab = 0;
                    for (int j = 0; j < LevelParameters.NearestRace_CarsTuningTab[i].TuningElements.Length; j++)
                    {
                        LevelParameters.NearestRace_CarsTuningTab[i].TuningElements[j] = 0;
                        LevelParameters.NearestRace_CarsTuningTab[i].ElementsColor[j] = 0;
                    }
                }
                int[] carTuningElements = new int[LevelParameters.MaxTuningSlots];
                for (int k = 0; k < LevelParameters.MaxTuningSlots; k++)
                {
                    carTuningElements[k] = 0;
                }
                for (int l = 0; l < menuQuickRaceCarsTab.Length; l++)
                {
                    menuQuickRaceCarsTab[l].VisualTuning.SetFullTuningOnCar(carTuningElements, carTuningElements);
                }
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[0] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[1] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[2] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[3] = -1;
            }
            else if (!UpDown && LevelParameters.SelectedPlayers == 1)
            {
                LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
                for (int m = 0; m < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; m++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[m] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[m];
                    LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[m] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[m];
                }
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[0] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[1] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[2] = -1;
                VisualTuningPanel.CurrentPlayerLastSelectedCarID[3] = -1;
            }
        }
        else
        {
            // At one player, a down step restores slot 0 to the owned car and its tuning. The
            // picks are cleared in every case.
            if (!UpDown && LevelParameters.SelectedPlayers == 1)
            {
                LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = LevelParameters.LastSelected_My_TunedCarID;
                for (int n = 0; n < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; n++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[n] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).TuningElements[n];
                    LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[n] = LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.LastSelected_My_TunedCarID).ElementsColor[n];
                }
            }
            VisualTuningPanel.CurrentPlayerLastSelectedCarID[0] = -1;
            VisualTuningPanel.CurrentPlayerLastSelectedCarID[1] = -1;
            VisualTuningPanel.CurrentPlayerLastSelectedCarID[2] = -1;
            VisualTuningPanel.CurrentPlayerLastSelectedCarID[3] = -1;
        }
        return LevelParameters.SelectedPlayers;
    }

    public void ButtonMenuGrandPrix()
    {
        // Opens the GP map in Grand Prix mode with Time Attack rules.
        if (LastMove < Time.time)
        {
            SetGameplayMode(2);
            SetRaceMode(LevelParameters.RaceModeEnum.TimeAttackMode);
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(GranPrix_MainPanel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonCredits()
    {
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(CreditsPanel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuChallange()
    {
        if (LastMove < Time.time)
        {
            SetGameplayMode(0);
            SetRaceMode(LevelParameters.RaceModeEnum.TimeAttackMode);
            SetPanelDeactive(currentActivePanel);
            // Demo builds show the not-available panel instead of the challenge list.
            if (!AchievementsManager.IsSTEAM_DEMO)
            {
                SwitchToNextPanel(Challenge_Category_Panel);
            }
            else
            {
                SwitchToNextPanel(DemoAvailableInFullPanel);
            }
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuChallange_TrackDetail()
    {
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(Challenge_TrackDetail_Panel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuQuickRace()
    {
        if (LastMove < Time.time)
        {
            // Opens the quick race panel using the last chosen race mode index.
            SetGameplayMode(1);
            SetRaceMode(LevelParameters.LastSelectedRaceMode);
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(QuickRace_Panel);
            LastMove = Time.time + InputCooldownTime;
            SetActiveCars();
            SetMenuCarsUncovered();
            SetActiveCarrierOwnedCars();
        }
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:milliseconds. Example: 75.25 gives 01:15:250. From 6000
    /// seconds on it returns the dashed placeholder.
    /// </summary>
    public string FloatToTime(float toConvert)
    {
        if (toConvert >= 6000f)
        {
            return "--:--:---";
        }
        return $"{Mathf.Floor(toConvert / 60f):00}:{Mathf.Floor(toConvert) % 60f:00}:{Mathf.Floor(toConvert * 1000f % 1000f):000}";
    }

    public void ButtonMenuQuickRace_Gamemode()
    {
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(QuickRace_GameMode_Panel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuQuickRace_Track()
    {
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(QuickRace_Track_Panel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuChallange_SelectChallange()
    {
        if (LastMove < Time.time)
        {
            AudioController.PlayOnceAccept();
            SetRaceMode(LevelParameters.RaceModeEnum.TimeAttackMode);
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(Challenge_TrackDetail_Panel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuChallange_PlayChallange()
    {
        // Shows the loading panel, then saves and starts loading the selected challenge.
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(LoadingPanel);
            PlaySelectedScene();
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuQuickRace_CarSelect()
    {
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            SwitchToNextPanel(carSelectPanel);
            LastMove = Time.time + InputCooldownTime;
        }
    }

    public void ButtonMenuQuickRace_StartRace()
    {
        // Saves and starts the selected quick race from the current selections.
        if (LastMove < Time.time)
        {
            SetPanelDeactive(currentActivePanel);
            UnityEngine.Debug.Log("START RACE button");
            PlaySelectedScene();
            LastMove = Time.time + InputCooldownTime;
        }
    }

    /// <summary>
    /// Unlike the other menu buttons, this one does not check the cooldown.
    /// </summary>
    public void ButtonLeaderboards()
    {
        AudioController.PlayOnceAccept();
        SetPanelDeactive(currentActivePanel);
        SwitchToNextPanel(LeaderboardsPanel);
    }

    public void ButtonSetGhostmode(bool value)
    {
        // With no race mode attached, SetRaceMode(0) first creates a Time Attack mode so the ghost
        // flag has a component to be set on.
        if (currentRaceMode == null)
        {
            SetRaceMode(0);
        }
        currentRaceMode.IsGhost = value;
        LevelParameters.isGhost = value;
    }
    /// <summary>
    /// Marks each menu car as uncovered or not from UnlockedCars, by car id.
    /// </summary>
    public void SetMenuCarsUncovered()
    {
        for (int i = 0; i < LevelParameters.UnlockedCars.Length; i++)
        {
            menuQuickRaceCarsTab[i].SetMenuCarUncovered(LevelParameters.UnlockedCars[i]);
        }
    }

    private void SetActiveCarrierOwnedCars()
    {
    }

    /// <summary>
    /// Turns the current selections into a race. For each gameplay mode it fixes the race settings
    /// and car slots, then loads the environment scene and the logic scene of the selected global
    /// variant.
    /// </summary>
    public void PlayScene()
    {
        int environmentSceneId = 0;
        int logicSceneId = 0;
        switch (LevelParameters.SelectedGameplayMode)
        {
            // Quick race keeps the chosen settings and copies them into the QR fields, which
            // OnSceneLoaded and the quick race panel restore afterwards.
            case LevelParameters.GameplayModeEnum.QuickRace:
                environmentSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID;
                logicSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].SceneID;
                LevelParameters.LastSelected_My_TunedCarID = LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab;
                LevelParameters.LastSelectedQRTrackIndex = LevelParameters.LastSelectedTrackIndex;
                LevelParameters.LastSelectedQRVariantIndex = LevelParameters.LastSelectedVariantIndex;
                LevelParameters.SelectedQRLapsNr = LevelParameters.SelectedLapsNr;
                LevelParameters.SelectedQRBotsNr = LevelParameters.SelectedBotsNr;
                LevelParameters.SelectedQRRaceMode = LevelParameters.SelectedRaceMode;
                LevelParameters.LastSelected_My_GlobalVariantID_QR = LevelParameters.LastSelected_My_GlobalVariantID;
                break;
            case LevelParameters.GameplayModeEnum.Challange:
                // Challenge settings come from the challenge table. Slot 0 gets the required car
                // with no tuning, and slots 1 to 3 are emptied.
                LevelParameters.LastSelectedTrackIndex = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID;
                LevelParameters.LastSelectedVariantIndex = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Variant_ID;
                LevelParameters.SelectedLapsNr = SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].Laps;
                LevelParameters.SelectedBotsNr = SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].Bots;
                LevelParameters.SelectedRaceMode = SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].GameMode;
                LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.Challange;
                LevelParameters.SelectedPlayers = 1;
                LevelParameters.isSplitscreen = false;
                LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab = SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].RequaredCar;
                for (int j = 0; j < LevelParameters.NearestRace_CarsTuningTab[0].TuningElements.Length; j++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[0].TuningElements[j] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[0].ElementsColor[j] = 0;
                }
                LevelParameters.NearestRace_CarsTuningTab[1].CarPrefab = 0;
                for (int k = 0; k < LevelParameters.NearestRace_CarsTuningTab[1].TuningElements.Length; k++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[1].TuningElements[k] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[1].ElementsColor[k] = 0;
                }
                LevelParameters.NearestRace_CarsTuningTab[2].CarPrefab = 0;
                for (int l = 0; l < LevelParameters.NearestRace_CarsTuningTab[1].TuningElements.Length; l++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[2].TuningElements[l] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[2].ElementsColor[l] = 0;
                }
                LevelParameters.NearestRace_CarsTuningTab[3].CarPrefab = 0;
                for (int m = 0; m < LevelParameters.NearestRace_CarsTuningTab[1].TuningElements.Length; m++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[3].TuningElements[m] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[3].ElementsColor[m] = 0;
                }
                environmentSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID;
                logicSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].SceneID;
                break;
            case LevelParameters.GameplayModeEnum.GranPrix:
                // Grand Prix takes laps, bots and mode from the race under the camera. It keeps
                // slot 0 and empties slots 1 to 3.
                LevelParameters.LastSelectedGPRaceIndex = menuCameraSwitch.currentNr;
                LevelParameters.LastSelectedTrackIndex = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID;
                LevelParameters.LastSelectedVariantIndex = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Variant_ID;
                LevelParameters.SelectedLapsNr = SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].Laps;
                LevelParameters.SelectedBotsNr = SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].Bots;
                LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.GranPrix;
                LevelParameters.SelectedRaceMode = SceneManagment.instance.GrandPrix_RaceContionTab[menuCameraSwitch.currentNr].GameMode;
                LevelParameters.SelectedPlayers = 1;
                LevelParameters.isSplitscreen = false;
                LevelParameters.LastSelected_My_TunedCarID = LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab;
                LevelParameters.NearestRace_CarsTuningTab[1].CarPrefab = 0;
                for (int i = 0; i < LevelParameters.NearestRace_CarsTuningTab[1].TuningElements.Length; i++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[1].TuningElements[i] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[1].ElementsColor[i] = 0;
                }
                LevelParameters.NearestRace_CarsTuningTab[2].CarPrefab = 0;
                for (int n = 0; n < LevelParameters.NearestRace_CarsTuningTab[2].TuningElements.Length; n++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[2].TuningElements[n] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[2].ElementsColor[n] = 0;
                }
                LevelParameters.NearestRace_CarsTuningTab[3].CarPrefab = 0;
                for (int slot = 0; slot < LevelParameters.NearestRace_CarsTuningTab[3].TuningElements.Length; slot++)
                {
                    LevelParameters.NearestRace_CarsTuningTab[3].TuningElements[slot] = 0;
                    LevelParameters.NearestRace_CarsTuningTab[3].ElementsColor[slot] = 0;
                }
                environmentSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID;
                logicSceneId = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].SceneID;
                break;
        }
        UnityEngine.Debug.Log($"SelectedTrackNr= {LevelParameters.LastSelectedTrackIndex} SelectedTrackVariant= {LevelParameters.LastSelectedVariantIndex} envScene= {environmentSceneId} logicScene= {logicSceneId}");
        UnityEngine.Debug.Log($"enviroScene= {environmentSceneId} logicScene= {logicSceneId}");
        // The environment scene is loaded first, then the logic scene.
        MELMERENSceneManager.LoadScene(environmentSceneId, false, false);
        MELMERENSceneManager.LoadScene(logicSceneId, true, true);
    }

    public void PlaySelectedScene()
    {
        // Saves first, so progress and selections are stored before the scene load starts.
        LevelParameters.SaveGameData();
        PlayScene();
    }

    public void ExitGame()
    {
        LevelParameters.SaveGameData();
        Application.Quit();
    }

    private void InvokedQuit()
    {
        // Quits without saving.
        Application.Quit();
    }

    /// <summary>
    /// Focuses GO 0.1 s later through InvokedSelect, and does nothing when GO already has focus.
    /// </summary>
    public void SetButtonSelected(GameObject GO)
    {
        if (!EventSystem)
        {
            EventSystem = EventSystem.current;
        }
        if (EventSystem.currentSelectedGameObject != GO)
        {
            ButtonToSelect = GO;
            Invoke("InvokedSelect", 0.1f);
        }
    }

    private void InvokedSelect()
    {
        // Clearing the selection first makes the second call a real change, even if the target
        // became selected during the delay.
        EventSystem.SetSelectedGameObject(null);
        EventSystem.SetSelectedGameObject(ButtonToSelect);
    }

    public void SetPanelDeactive(PanelController panel)
    {
        panel.gameObject.SetActive(value: false);
    }

    private void CreateProfile()
    {
        // Creates a test profile in SlotNumber, saves it and loads it back, with a double
        // cooldown. SlotNumber is never assigned in this class, so slot 0 is used.
        LastMove = Time.time + InputCooldownTime * 2f;
        LevelParameters.SinglePlayer_SetName("TEST_PLAYER");
        LevelParameters.ButtonCreateNewProfile(SlotNumber);
        LevelParameters.SaveGameData();
        LevelParameters.ButtonLoadGameData(SlotNumber);
    }

    public void ButtonSwitchToNextPanel(PanelController panel)
    {
        SwitchToNextPanel(panel);
    }

    public void MapingControllsButton()
    {
        SwitchToNextPanel(ControlsMappingPanel);
    }

    public void SettingsButton()
    {
        SwitchToNextPanel(SettingsPanel);
    }

    public void BackToSettingsButton()
    {
        // Runs the same back step as Cancel. It also works on the controls mapper, where Cancel is
        // ignored.
        SwitchToPrevPanel();
    }

    public void DiscordButton()
    {
        // Opens the community invite page in the system's URL handler.
        Application.OpenURL("https://discord.gg/EXAMPLE_INVITE");
    }

    public void WhishlistSteamButton()
    {
        // Opens the store page through a store URL.
        Application.OpenURL("steam://store/YOUR_APP_ID/");
    }
}
