/*
 * Keeps game-wide settings, menu selections and the loaded player's progress in static fields,
 * reached through one persistent instance that survives scene loads. Awake resets the selections,
 * allocates the four-slot race roster and the unlocked-car array, hooks controller detection to a
 * fifth-second tick, then loads the save. ProcessLoadedProfileData copies the save's arrays into
 * static working arrays and restarts the profile-settings coroutine; SaveGameData copies them back
 * and writes the file. Profile properties read and write through the loaded save and fall back to
 * defaults while none is loaded. Loading needs this instance and SceneManagment.instance to exist
 * first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;
using System.Linq;

using Rewired;
using System.Collections;
using PathCreation.Examples;
using UnityEngine.SceneManagement;
using SGP;

public class LevelParameters : MonoBehaviour {
    /// <summary>
    /// Set by the first Awake; ProcessLoadedProfileData calls through it, so a load before that
    /// Awake has run throws.
    /// </summary>
    public static LevelParameters instance = null;
    public static int DailyChallangeIndex = 0;
    public static bool IS_BuildForTrailer = false;
    public static int MaxTracksNumber = 10;
    public static int MaxCarsNumber = 21;
    public static int MaxTrackVariantsNumber = 2;
    public static int MaxChallenges = 20;
    public static int MaxCarsInRace = 12; 

    public static float RenderDistInSwitchSplitscreen4p = 300; 
    public static float RenderDistInSwitchSplitscreen3p = 300; 
    public static float RenderDistInSwitchSplitscreen2p = 700; 
    public static float RenderDistInXboxSplitscreen4p = 300; 
    public static float RenderDistInXboxSplitscreen3p = 300; 
    
    public static float SwitchSplitscreenFourPlayers_LodBias = 1f; 
    public static float XboxSplitscreenFourPlayers_LodBias = 1f; 
    public static float Standard_LodBias = 2.5f; 

    /// <summary>
    /// Value Money reports while no save is loaded.
    /// </summary>
    public static int MoneyForStart = 800;
    /// <summary>
    /// Fallback for LastSelected_My_TunedCarID while no save is loaded, so roster slot 0 starts
    /// with car 2 during the first Awake.
    /// </summary>
    public static int StartingCarID = 2;
    public static int LoadProfileButtonsCount = 4;
    public static int MaxTuningSlots = 17;
    public static int MaxCarColors = 48;
    public static int MaxTuningParts = 40;
    public static int maxBotsInMulti = 3;
    public static int maxBots = 9; 

    public static float YouWillBeEliminatedTime = 20; 
    public static string GameCurrency = "CR";
    public static int DailyChallengeBonus = 1000;
    public static float ChallengeAntyGrindDebuf = 0.5f;
    public static int MultiPlayerTuningBudget = 2000;

    public static bool IsSwitchDocked = false;
    public static double TargetGpuFrameTime_Handheld = 15.0;
    public static double TargetGpuFrameTime_Docked = 15.0;
    public static int ThreePlayers_ResWidth_Docked = 1600;
    public static int ThreePlayers_ResHeight_Docked = 900;
    public static int ThreePlayers_ResWidth_Handheld = 1152;
    public static int ThreePlayers_ResHeight_Handheld = 648;
    public static int maxResWidth_Docked = 1920;
    public static int maxResHeight_Docked = 1080;
    public static int maxResWidth_Handheld = 1280;
    public static int maxResHeight_Handheld = 720;
    public static int currentPlayer = 0;
    public static int[] AEM_IDs_ProhibitedOnSwitch = new int[] { 10 };
    public static int AchWinInRowCounter = 0;
    #region Statistic summary class
    /// <summary>
    /// Serializable so Unity can show and store CarStatsTab entries in the inspector; all four
    /// values are kept as display strings.
    /// </summary>
    [System.Serializable]
    public class CarsStats
    {
        public string Country;
        public string Power;
        public string Weight;
        public string Drive;
    }
    #endregion
    /// <summary>
    /// Four slots built in Awake, one per local player, named Player1 to Player4; slot 0 follows
    /// the player's current car and takes the name given to SinglePlayer_SetName.
    /// </summary>
    public static PlayerCarInfo[] NearestRace_CarsTuningTab;

    //Statystyki aut, używane chyba tylko na GUI
    public CarsStats[] CarStatsTab;

    public static int LastSelectedGPRaceIndex;
    public static int LastSelectedChallangeIndex;
    public static int LastSelectedRaceMode;
    //wybrane tu indeksy służą tylko do menu zwijającego 
    public static int LastSelectedTrackIndex;
    public static int LastSelectedVariantIndex;
    public static int LastSelectedQRTrackIndex;
    public static int LastSelectedQRVariantIndex;


    public static bool DoIWinLastRace = false;
    public static bool DoIPassLastRace = false;
    public static bool DoIBeatMyHighscore = false;

    public static bool ItIsBackFromTutorial = true;
    /// <summary>
    /// With no save loaded the getter gives false and the setter drops the value, so a write made
    /// before ProcessLoadedProfileData is lost.
    /// </summary>
    public static bool ItIsTutorialPassed { get { return _loadedPlayerData?.itIsTutorialPassed??false; } set { if (_loadedPlayerData != null) _loadedPlayerData.itIsTutorialPassed = value; } }

    public static bool IsUseSteeringWheel = false;
    public static bool WasLogicRestarted = false;

    public static bool UseRacingLineArrows = false;
    public static bool UseWindEffect = true;

    public static float SteerGamma = 3.0f;
    public static float SteeringLerpAngleForSec = 25;
    public static float SteeringLerpAngleForSecBack = 100; 

    public static float switchSteeringGamma = 2.0f;
    public static float xboxSteeringGamma = 2.0f;
    public static float keyboardSteeringGamma = 2.0f;

    public static int switchSteeringLerpAngleForSec = 25;
    public static int xboxSteeringLerpAngleForSec = 25;
    public static int keyboardSteeringLerpAngleForSec = 25;

    public static int switchSteeringLerpAngleForSecBack = 75;
    public static int xboxSteeringLerpAngleForSecBack = 75;
    public static int keyboardSteeringLerpAngleForSecBack = 75;

    private LevelParameters.SteeringControllerEnum lastControllerSettup = LevelParameters.SteeringControllerEnum.SwitchDouble;

    private bool CleanSaveOnStart;
    public GameObject[] CarPlayablePrefabsTab;
    public GameObject[] BotPrefabsTab;
    public GameObject[] GhostPrefabsTab;
    

    public enum RaceTypeEnum { LastManStand, TimeAttack, Circuit, FreeRide };
    public enum HudSetupEnum { Clean, AutoDemo, Default };
    public enum RaceModeEnum { TimeAttackMode, LastManStand, Null, AutoDemo};
    /// <summary>
    /// Quick-race choices are kept apart from the main ones: Awake sets this to TimeAttackMode
    /// while SelectedRaceMode starts at Null.
    /// </summary>
    public static LevelParameters.RaceModeEnum SelectedQRRaceMode;
    public enum SteeringControllerEnum { SteeringWheel, PS4LikePad, XboxLikePad, Keyboard, SwitchJoyCon_Vertical, SwitchDouble };
    public enum BotSkillsLevelEnum { Easy, Medium, Hard, Ghost, NoRubberbunding };
    public enum GameplayModeEnum { QuickRace, GranPrix, Challange, Freeride };
    public enum CameraEnum { BackViewCamera, FromBumper, FromHood, FromBackClose, FromBackFar, FromBackDoor, FromDoor, FromFrontBumperBack }
    public static LevelParameters.RaceModeEnum SelectedRaceMode;
    public static LevelParameters.SteeringControllerEnum SelectedController;
    public static LevelParameters.HudSetupEnum SelectedHudSetup;
    public static LevelParameters.GameplayModeEnum SelectedGameplayMode;
    public static LevelParameters.BotSkillsLevelEnum SelectedBotSkillsLevel;
    public static LevelParameters.CameraEnum SelectedCamera;


    public static int SelectedLapsNr;
    public static int SelectedBotsNr;
    public static bool isSplitscreen;
    public static bool isGhost;
    public static int SelectedPlayers;
    public static int[] BossCarsNr;
    /// <summary>
    /// Working copy of the save's unlocked-car flags, MaxCarsNumber long; allocated in Awake and
    /// filled on each load.
    /// </summary>
    public static bool[] UnlockedCars;
    /// <summary>
    /// Per-challenge arrays, MaxChallenges long, replaced with fresh arrays on every load.
    /// </summary>
    public static float[] ChallengePlayerBestTimes;
    public static bool[] ChallengeBestTimes_NeedsSend;
    public static int[] ChallengePlayerStars;
    public static int[] PodiumsInChallange;
    /// <summary>
    /// Indexed by global track variant and sized to SceneManagment.instance.GlobalTrackVariants
    /// when a save is loaded.
    /// </summary>
    public static bool[] CompletedTimeAttack_QR_globalVariants;
    public static bool[] CompletedLastManStand_QR_globalVariants;

    public static int SelectedQRLapsNr;
    public static int SelectedQRBotsNr;
    
    

    public static int LastSelected_My_GlobalVariantID_QR;
    public static int LastSelected_My_GlobalVariantID;
    public static int SelectedSpeedType;

    public static bool FreshTrackUnlock = false;
    public static bool FreshStarsAchieved = false;

    /// <summary>
    /// The save in use; null until ProcessLoadedProfileData runs, and the profile properties fall
    /// back to defaults while it is null.
    /// </summary>
    static PlayerData _loadedPlayerData = null;

    private static MELMERENPlayerProfile _profile;

    /// <summary>
    /// Invoked with true at the end of InitSGPPlayerPrefsLikeProfile, once the profile settings
    /// have been applied.
    /// </summary>
    public static UnityEngine.Events.UnityAction<bool> LoadingPlayerPrefsCompleted;

    /// <summary>
    /// No null check: needs a loaded save, and i must be a valid index into its PlayerCarsList.
    /// </summary>
    public static PlayerCarInfo PlayerOwned_CarsTuningTab(int i)
    {
        return _loadedPlayerData.PlayerCarsList[i];
    }
    
    /// <summary>
    /// Maps a global variant index to save data: GlobalTrackVariants[variantIndex] supplies
    /// Track_ID, which picks the CityTrackTab entry, and Variant_ID, which picks inside that
    /// entry's VariantsData. Returns null while no save is loaded.
    /// </summary>
    public static CityTrackVariantData VariantsData(int variantIndex)
    {
        if (_loadedPlayerData == null)
            return null;

        return _loadedPlayerData.CityTrackTab[SceneManagment.instance.GlobalTrackVariants[variantIndex].Track_ID].VariantsData[SceneManagment.instance.GlobalTrackVariants[variantIndex].Variant_ID];
    }
    /// <summary>
    /// Builds a leaderboard key from both indices, with a _c suffix for challenges; for example (3,
    /// 1, true) gives track_3_1_c and (3, 1, false) gives track_3_1.
    /// </summary>
    public static string LeaderboardName(int cityIndex, int variantIndex, bool isChallange)
    {
        if (isChallange)
        {
            return "track_" + (cityIndex).ToString() + "_" + (variantIndex).ToString() + "_c";
        }
        else
        {
            return "track_" + (cityIndex).ToString() + "_" + (variantIndex).ToString();
        }
        
    }
    #region Profile variables
    // Pieniądze
    public static int Money
    {
        // With no save loaded this reads MoneyForStart (800) and drops writes; the properties
        // below follow the same pattern with 0 or StartingCarID as their default.
        get { return _loadedPlayerData?.Money ?? MoneyForStart; }
        set { if(_loadedPlayerData != null) _loadedPlayerData.Money = value; }
    }
    public static int MoneySpendedInGP
    {
        get { return _loadedPlayerData?.MoneySpendedInGP ?? 0; }
        set { if(_loadedPlayerData != null) _loadedPlayerData.MoneySpendedInGP = value; }
    }
    // Ostatni wybrany samochód
    public static int LastSelected_My_TunedCarID
    {
        get { return _loadedPlayerData?.LastSelected_My_TunedCarID ?? StartingCarID; }
        set { if(_loadedPlayerData != null) _loadedPlayerData.LastSelected_My_TunedCarID = value; }
    }
    
    // Achievement tracking
    public static int AchGoodRacer
    {
        get { return _loadedPlayerData?.AchGoodRacer ?? 0; }
        set { if(_loadedPlayerData != null) _loadedPlayerData.AchGoodRacer = value; }
    }
    #endregion
    
    
    /// <summary>
    /// A later copy destroys its own GameObject and returns before touching any static state, so
    /// the resets below run only for the instance that is kept.
    /// </summary>
    private void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        DoIPassLastRace = false;

        ItIsTutorialPassed = false;
        ItIsBackFromTutorial = false;
        WasLogicRestarted = false;

        SelectedRaceMode = RaceModeEnum.Null;

        // DetectInputDevice then runs every fifth of a second until OnDestroy removes it.
        TickingMachine.NP_OneFifthSecTick += DetectInputDevice;
        // Default main-menu choices are Medium bots, 3 laps, 3 bots and 1 player; the quick race
        // gets its own 3 laps and 3 bots further down.
        SelectedBotSkillsLevel = BotSkillsLevelEnum.Medium;
        SelectedLapsNr = 3;
        SelectedBotsNr = 3;
        SelectedPlayers = 1; ;

        LastSelectedTrackIndex = 0;
        LastSelectedVariantIndex = 0;

        LastSelectedGPRaceIndex = 0;
        LastSelectedChallangeIndex = 0;
        LastSelectedRaceMode = 0;

        FreshTrackUnlock = false;

        LastSelectedQRTrackIndex = 0;
        LastSelectedQRVariantIndex = 0;

        SelectedQRLapsNr = 3;
        SelectedQRBotsNr = 3;
        SelectedQRRaceMode = RaceModeEnum.TimeAttackMode;
        
        // Zeroes lastUpdateTime on each cached leaderboard entry; each AroundPlayer array is
        // indexed with its Top partner's length, so it must be at least that long.
        for (int i = 0; i < PlayfabHighscoreUtility.Top1LapTime_Leaderboard.Length; i++)
        {
            PlayfabHighscoreUtility.Top1LapTime_Leaderboard[i].lastUpdateTime = 0;
            PlayfabHighscoreUtility.AroundPlayer_Leaderboard[i].lastUpdateTime = 0;
        }

        for (int i = 0; i < PlayfabHighscoreUtility.Top3Challenges_Leaderboard.Length; i++)
        {
            PlayfabHighscoreUtility.Top3Challenges_Leaderboard[i].lastUpdateTime = 0;
            PlayfabHighscoreUtility.AroundPlayerChall_Leaderboard[i].lastUpdateTime = 0;
        }

        LastSelected_My_GlobalVariantID_QR = 0;

        // Locks and hides the mouse cursor for play.
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = false;

        // Must exist before LoadPlayerSaveData below, because ProcessLoadedProfileData writes slot
        // 0's CarPrefab.
        NearestRace_CarsTuningTab = new PlayerCarInfo[4];

        for (int i = 0; i < NearestRace_CarsTuningTab.Length; i++)
            NearestRace_CarsTuningTab[i] = new PlayerCarInfo(0);

        NearestRace_CarsTuningTab[0].PlayerName = "Player1";
        NearestRace_CarsTuningTab[1].PlayerName = "Player2";
        NearestRace_CarsTuningTab[2].PlayerName = "Player3";
        NearestRace_CarsTuningTab[3].PlayerName = "Player4";

        // Before any save is loaded this reads StartingCarID; ProcessLoadedProfileData then
        // replaces it with the saved current car.
        NearestRace_CarsTuningTab[0].CarPrefab = LastSelected_My_TunedCarID;
        
        // Sized MaxCarsNumber (21) because each load copies exactly that many flags into it.
        UnlockedCars = new bool[MaxCarsNumber];

        if(CleanSaveOnStart)
        {
            Debug.Log($"Czyszczę wszystkie zapisy na starcie");
            SaveCleanGameData();
        }

        // Starts the profile coroutine; the load below starts it again through InitSGPPlayerPrefs,
        // so on start it is started twice.
        StartCoroutine(InitSGPPlayerPrefsLikeProfile());

        #region Game save

        
        // With no save file yet (a first start), a clean save is written and loaded.
        LoadPlayerSaveData();
        
        #endregion

    }

    /// <summary>
    /// Public entry for restarting the profile coroutine, used at the end of
    /// ProcessLoadedProfileData.
    /// </summary>
    public void InitSGPPlayerPrefs()
    {
        StartCoroutine(InitSGPPlayerPrefsLikeProfile());
    }
    
    /// <summary>
    /// Waits for the profile's Init to finish, then copies its optional settings into statics and
    /// engine settings, each missing value taking a default: racing arrows off, wind on, speed unit
    /// 0, quality level 2 and 60 fps.
    /// </summary>
    IEnumerator InitSGPPlayerPrefsLikeProfile()
    {
        yield return MELMERENPlayerProfile.Profile.Init();
        _profile = MELMERENPlayerProfile.Profile;
        
        LevelParameters.IsUseSteeringWheel = false;
        LevelParameters.UseRacingLineArrows = _profile.UseRacingLineArrows ?? false;
        LevelParameters.UseWindEffect = _profile.UseWindEffect ?? true;
        LevelParameters.SelectedSpeedType = _profile.SpeedUnits ?? 0;
        // Missing width or height falls back to the current screen resolution, and a missing
        // fullscreen choice to fullscreen.
        Screen.SetResolution(_profile.ResolutionWidth ?? Screen.currentResolution.width, _profile.ResolutionHeight ?? Screen.currentResolution.height, _profile.Fullscreen ?? true);
        QualitySettings.SetQualityLevel(_profile.GraphicsQuality ?? 2, true);
        Application.targetFrameRate = _profile.FPSLimit ?? 60;

        // The controller is set to Keyboard right here, so only the keyboard branch below runs in
        // this coroutine; in each branch saved steering values win and the device defaults fill
        // only what the profile lacks.
        LevelParameters.SelectedController = LevelParameters.SteeringControllerEnum.Keyboard;

        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard)
        {
            LevelParameters.SteerGamma = _profile.SteeringGamma ?? LevelParameters.keyboardSteeringGamma;
            LevelParameters.SteeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.keyboardSteeringLerpAngleForSec;
            LevelParameters.SteeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.keyboardSteeringLerpAngleForSecBack;
        }
        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.XboxLikePad)
        {
            LevelParameters.SteerGamma = _profile.SteeringGamma ?? LevelParameters.xboxSteeringGamma;
            LevelParameters.SteeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.xboxSteeringLerpAngleForSec;
            LevelParameters.SteeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.xboxSteeringLerpAngleForSecBack;
        }
        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.PS4LikePad)
        {
            // The PS4LikePad branch falls back to the switch steering defaults.
            LevelParameters.SteerGamma = _profile.SteeringGamma ?? LevelParameters.switchSteeringGamma;
            LevelParameters.SteeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.switchSteeringLerpAngleForSec;
            LevelParameters.SteeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.switchSteeringLerpAngleForSecBack;
        }
        LoadingPlayerPrefsCompleted?.Invoke(true);
    }
    
    public static void SetPerformanceSettingsForSwitch(bool setDocked, bool IsMenu = false)
    {
    }

    /// <summary>
    /// Copies each frame into a new CarRecordFrame with its position, rotation, lapProgress and
    /// timeStamp, so edits to the result's frames leave the source untouched; a null source makes
    /// Select throw ArgumentNullException.
    /// </summary>
    public static List<CarRecordFrame> DeepCopyList(List<CarRecordFrame> source)
    {
        return source.Select(frame => new CarRecordFrame
        {
            position = frame.position,
            rotation = frame.rotation,
            lapProgress = frame.lapProgress,
            timeStamp = frame.timeStamp
        }).ToList();
    }
    
    /// <summary>
    /// Same per-frame copy as DeepCopyList, taking an array and returning a list.
    /// </summary>
    public static List<CarRecordFrame> DeepCopyTabToList(CarRecordFrame[] source)
    {
        return source.Select(frame => new CarRecordFrame
        {
            position = frame.position,
            rotation = frame.rotation,
            lapProgress = frame.lapProgress,
            timeStamp = frame.timeStamp
        }).ToList();
    }
    
    /// <summary>
    /// Same per-frame copy, from an array to a new array of equal length.
    /// </summary>
    public static CarRecordFrame[] DeepCopyTab(CarRecordFrame[] source)
    {
        return source.Select(frame => new CarRecordFrame
        {
            position = frame.position,
            rotation = frame.rotation,
            lapProgress = frame.lapProgress,
            timeStamp = frame.timeStamp
        }).ToArray();
    }
    
    /// <summary>
    /// Writes the working arrays back into the loaded save and saves it; needs a loaded save,
    /// arrays filled by ProcessLoadedProfileData and SceneManagment.instance.
    /// </summary>
    public static void SaveGameData()
    {
        // On the Steam demo, car flags 6 through 19 are not written, so the save keeps what it
        // held for them; with 21 cars only flags 0 to 5 and 20 are taken from UnlockedCars.
        for(int i = 0; i < UnlockedCars.Length; i++)
            if (AchievementsManager.IsSTEAM_DEMO && i > 5 && i < 20)
            { }
            else
                _loadedPlayerData.SinglePlayer_UnlockedCars[i] = UnlockedCars[i];

        _loadedPlayerData.SinglePlayer_CurrentCar = LevelParameters.LastSelected_My_TunedCarID;
        // These four assignments make the save's challenge arrays the very objects used as working
        // arrays, so later edits to either are seen by both until the next load allocates new
        // ones.
        _loadedPlayerData.SinglePlayer_ChallengeBestTimes_NeedsSend = ChallengeBestTimes_NeedsSend;
        _loadedPlayerData.SinglePlayer_ChallengePlayerBestTimes = ChallengePlayerBestTimes;

        _loadedPlayerData.SinglePlayer_PlayerStarsInChallange = ChallengePlayerStars;
        _loadedPlayerData.SinglePlayer_PodiumsInChallange = PodiumsInChallange;


        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            _loadedPlayerData.SinglePlayer_ChallengeBestTimes_NeedsSend[i] = ChallengeBestTimes_NeedsSend[i];
            _loadedPlayerData.SinglePlayer_ChallengePlayerBestTimes[i] = ChallengePlayerBestTimes[i];

            _loadedPlayerData.SinglePlayer_PlayerStarsInChallange[i] = ChallengePlayerStars[i];
            _loadedPlayerData.SinglePlayer_PodiumsInChallange[i] = PodiumsInChallange[i];
        }


        // Copies one flag per global variant; the save's arrays must be at least
        // GlobalTrackVariants.Length long.
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            _loadedPlayerData.CompletedTimeAttack_QR_tracks[i] = CompletedTimeAttack_QR_globalVariants[i];
            _loadedPlayerData.CompletedLastManStand_QR_tracks[i] = CompletedLastManStand_QR_globalVariants[i];
        }
        
        PlayerDataProvider.SavePlayerData(_loadedPlayerData);
    }
    
    /// <summary>
    /// Writes fresh default data to storage without changing _loadedPlayerData.
    /// </summary>
    private static void SaveCleanGameData()
    {
        PlayerDataProvider.SavePlayerData(PlayerDataProvider.GetCleanGameData());
    }
    
    /// <summary>
    /// Returns standardMoney as it is; repeadAmount does not change the result.
    /// </summary>
    public static int RepeatingMoneyDiscount(int standardMoney, int repeadAmount)
    {
        return standardMoney;
    }


    /// <summary>
    /// Only an empty string is ignored; any other value, null included, replaces slot 0's name.
    /// </summary>
    public static void SinglePlayer_SetName(string newName)
    {
        if (newName != "")
            NearestRace_CarsTuningTab[0].PlayerName = newName;

    }

    public void ButtonSaveGameData()
    {
        SaveGameData();
    }

    /// <summary>
    /// Writes a clean save but leaves the loaded data in memory until LoadPlayerSaveData runs
    /// again; always returns true.
    /// </summary>
    public static bool ButtonCreateNewProfile(int SlotNumber)
    {
        SaveCleanGameData();

        return true;
    }

    /// <summary>
    /// Reloads through LoadPlayerSaveData, which applies the stored save.
    /// </summary>
    public static void ButtonLoadGameData(int SlotNumber)
    {
        LoadPlayerSaveData();
    }

    public static void LoadPlayerSaveData()
    {
        var result = PlayerDataProvider.GetPlayerData();
        // The clean data is saved before it is processed, so the next read finds it.
        if (result == null)
            PlayerDataProvider.SavePlayerData(result = PlayerDataProvider.GetCleanGameData());
        ProcessLoadedProfileData(result);
    }
    /// <summary>
    /// Makes newLoadedData the current save and rebuilds all working state from it; needs the Awake
    /// allocations, instance and SceneManagment.instance.
    /// </summary>
    public static void ProcessLoadedProfileData(PlayerData newLoadedData)
    {
        Debug.Log($"ProcessLoadedProfileData()");
        _loadedPlayerData = newLoadedData;
        
        // Resume car progress
        NearestRace_CarsTuningTab[0].CarPrefab = _loadedPlayerData.SinglePlayer_CurrentCar;
        LevelParameters.LastSelected_My_TunedCarID = _loadedPlayerData.SinglePlayer_CurrentCar;



        #region recovering tracks table
        // Saves with fewer tracks are widened to MaxTracksNumber: 8 saved tracks give a 10-slot
        // array with those 8 copied and slots 8 and 9 null, which the loop below fills with new
        // CityTrackData.
        if (_loadedPlayerData.CityTrackTab.Length < LevelParameters.MaxTracksNumber)
        {
            CityTrackData[] recoveredTracks = new CityTrackData[LevelParameters.MaxTracksNumber];
            Array.Copy(_loadedPlayerData.CityTrackTab, 0, recoveredTracks, 0, _loadedPlayerData.CityTrackTab.Length);
            _loadedPlayerData.CityTrackTab = recoveredTracks;
        }
        #endregion


        // Reads exactly MaxCarsNumber flags, so the save's array must have at least 21 entries.
        for (int i = 0; i < MaxCarsNumber; i++)
        {
            UnlockedCars[i] = _loadedPlayerData.SinglePlayer_UnlockedCars[i];
        }
        // Fresh arrays, so the working copies stay separate from the save object until
        // SaveGameData links them again.
        ChallengeBestTimes_NeedsSend = new bool[MaxChallenges];
        ChallengePlayerBestTimes = new float[MaxChallenges];
        ChallengePlayerStars = new int[MaxChallenges];
        PodiumsInChallange = new int[MaxChallenges];
        for (int i = 0; i < LevelParameters.MaxChallenges; i++)
        {
            ChallengeBestTimes_NeedsSend[i] = _loadedPlayerData.SinglePlayer_ChallengeBestTimes_NeedsSend[i];
            ChallengePlayerBestTimes[i] = _loadedPlayerData.SinglePlayer_ChallengePlayerBestTimes[i];
            ChallengePlayerStars[i] = _loadedPlayerData.SinglePlayer_PlayerStarsInChallange[i];
            PodiumsInChallange[i] = _loadedPlayerData.SinglePlayer_PodiumsInChallange[i];
        }

        for (int i = 0; i < LevelParameters.MaxTracksNumber; i++)
        {
            var cityTrackData = _loadedPlayerData.CityTrackTab[i];

            if (cityTrackData == null)
            {
                _loadedPlayerData.CityTrackTab[i] = cityTrackData = new CityTrackData();
            }
        }

        // Sized from the scene's current variant list rather than the save, so the save's arrays
        // must have at least as many entries.
        CompletedTimeAttack_QR_globalVariants = new bool[SceneManagment.instance.GlobalTrackVariants.Length];
        CompletedLastManStand_QR_globalVariants = new bool[SceneManagment.instance.GlobalTrackVariants.Length];

        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            CompletedTimeAttack_QR_globalVariants[i] = _loadedPlayerData.CompletedTimeAttack_QR_tracks[i];
            CompletedLastManStand_QR_globalVariants[i] = _loadedPlayerData.CompletedLastManStand_QR_tracks[i];
        }
        
        Debug.Log($"<color=green>ProcessLoadedProfileData  succeeded.!</color>");

        // Reapplies profile settings after every load through the persistent instance; a null
        // instance here throws.
        instance.InitSGPPlayerPrefs();
    }

    /// <summary>
    /// Saves progress on teardown, then removes the tick handler and releases the save file handle,
    /// so the write happens before the handle is cleared.
    /// </summary>
    private void OnDestroy()
    {
        SaveGameData();
        
        TickingMachine.NP_OneFifthSecTick -= DetectInputDevice;
        
        PlayerDataProvider.ClearFileSystemHandle();
    }

    public static string GetPlayerName(int buttonIndex)
    {
        return string.Empty;
    }

    #region Controller Management
    /// <summary>
    /// Picks player 0's last active controller, or when none has been used its first joystick, else
    /// the keyboard, and maps its type and hardware GUID to a SteeringControllerEnum.
    /// </summary>
    private void DetectInputDevice(float DeltaTime)
    {
        // Default kept for any controller type other than keyboard or joystick.
        SelectedController = LevelParameters.SteeringControllerEnum.Keyboard;

        var player = Rewired.ReInput.players.GetPlayer(0);
        Rewired.Controller controller = player.controllers.GetLastActiveController();

        if (controller == null)
        {
            if (player.controllers.joystickCount > 0)
                controller = player.controllers.Joysticks[0];
            else
                controller = player.controllers.Keyboard;
        }

        if (controller.type == ControllerType.Keyboard)
        {
            SelectedController = LevelParameters.SteeringControllerEnum.Keyboard;
            lastControllerSettup = SelectedController;
            return;
        }
        else if (controller.type == ControllerType.Joystick)
        {
            // Joysticks start as SwitchJoyCon_Vertical; the GUID groups below choose
            // SwitchJoyCon_Vertical, SwitchDouble or XboxLikePad, and any joystick matching none
            // of them becomes PS4LikePad.
            SelectedController = LevelParameters.SteeringControllerEnum.SwitchJoyCon_Vertical;
            if (controller.hardwareTypeGuid == Guid.Parse("3eb01142-da0e-4a86-8ae8-a15c2b1f2a04") || controller.hardwareTypeGuid == Guid.Parse("605dc720-1b38-473d-a459-67d5857aa6ea"))
            {
                SelectedController = LevelParameters.SteeringControllerEnum.SwitchJoyCon_Vertical;
            }
            else if(controller.hardwareTypeGuid == Guid.Parse("521b808c-0248-4526-bc10-f1d16ee76bf1") || controller.hardwareTypeGuid == Guid.Parse("1fbdd13b-0795-4173-8a95-a2a75de9d204") || controller.hardwareTypeGuid == Guid.Parse("7bf3154b-9db8-4d52-950f-cd0eed8a5819"))
            {
                SelectedController = LevelParameters.SteeringControllerEnum.SwitchDouble;
            }
            else if(controller.hardwareTypeGuid == Guid.Parse("d74a350e-fe8b-4e9e-bbcd-efff16d34115") || controller.hardwareTypeGuid == Guid.Parse("19002688-7406-4f4a-8340-8d25335406c8") || controller.hardwareTypeGuid == Guid.Parse("49d3b7cb-2572-454e-bdd1-ea83e1d744e8") || controller.hardwareTypeGuid == Guid.Parse("83b427e4-086f-47f3-bb06-be266abd1ca5"))
            {
                SelectedController = LevelParameters.SteeringControllerEnum.XboxLikePad;
            }
            else
            {
                SelectedController = LevelParameters.SteeringControllerEnum.PS4LikePad;
            }
        }
        lastControllerSettup = SelectedController;
    }


    #endregion
}
