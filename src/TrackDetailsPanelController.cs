/*
 * Shows and edits quick-race settings on menu cards: race mode, laps, bots, players, bot skill,
 * and the track and variant to race. Each Change handler passes a direction to MainMenuController,
 * which returns the new index or count. The matching Visual method then redraws texts, icons and
 * lock markers from SceneManagment and LevelParameters data. The settings live in static
 * LevelParameters and in the menu's counters, so OnEnable redraws from them and OnDisable sends a
 * summary to QuickRacePanelManager. In Last Man Standing, laps and bots stay linked so that laps
 * equal bots plus players minus one.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;
using Rewired;

public class TrackDetailsPanelController : MonoBehaviour
{
    /// <summary>
    /// Found in Awake from the parent hierarchy, so this panel must sit under a MainMenuController;
    /// every handler relies on it for counters, limits and name lookups.
    /// </summary>
    MainMenuController mainMenuController;
    [Header("Buttons")]
    [SerializeField]
    Text changeLapText;
    [SerializeField]
    Text changeBotsText;
    [SerializeField]
    Text changePlayersText;
    [SerializeField]
    Text changeBotsSkillsLevelText;
    [SerializeField]
    Text changeRaceModeText;
    [SerializeField]
    Text changeRaceModeDescriptionsText;
    [SerializeField]
    Text changeTrackText;
    [SerializeField]
    Text changeVariantDescriptionsText;
    [SerializeField]
    Text changeVariantText;
    [SerializeField]
    Text trackRecordText;
    [SerializeField]
    Text carRecordText;
    [SerializeField]
    Text yourRecordText;
    [SerializeField]
    Text optimalRecordText;
    [SerializeField]
    GameObject[] raceModeIconTab;
    [SerializeField]
    Image trackLayoutIcon;
    [SerializeField]
    Image trackVariantPostcard;
    [SerializeField]
    GameObject trackLockIcon;
    [SerializeField]
    GameObject variantLockIcon;
    [SerializeField]
    GameObject VariantArrowLeft;
    [SerializeField]
    GameObject VariantArrowRight;
    [SerializeField]
    QuickRacePanelManager quickRacePanelMan;

    [SerializeField]
    Animator lockedTrackWarningAnim;
    [SerializeField]
    Animator lockedVariantWarningAnim;

    [SerializeField]
    GameObject LeaderboardTipIcon;
    [SerializeField]
    GameObject LeaderboardTipIcon2;

    [SerializeField]
    Toggle GhostModeToggle;

    [SerializeField]
    GameObject DemoVariantLockedText;

    /// <summary>
    /// Index of the track whose variants are shown. ChangeVariantVisual reads entry selectedTrack *
    /// 2 + variant, and ChangeTrackVisual compares against this index to decide whether to reset
    /// the variant counter.
    /// </summary>
    int selectedTrack;


    /// <summary>
    /// Rewired players 0 to 3 are fetched in Awake, and Update listens for Submit on all four.
    /// </summary>
    Player player;
    Player player2;
    Player player3;
    Player player4;
    void Awake()
    {
        mainMenuController = GetComponentInParent<MainMenuController>();
        mainMenuController.trackDetailControler = this;

        player = ReInput.players.GetPlayer(0);
        player2= ReInput.players.GetPlayer(1);
        player3 = ReInput.players.GetPlayer(2);
        player4= ReInput.players.GetPlayer(3);


    }
    private void OnEnable()
    {
        // The card on show is the one the menu pings (PingBots) and reads (TempGlobalVariant);
        // Awake runs only at a card's first opening.
        mainMenuController.trackDetailControler = this;
        Debug.Log("LevelParameters.SelectedLapsNr = " + LevelParameters.SelectedLapsNr);
        // Each field is written only when it is assigned in the Inspector, so a card that lacks
        // some of these texts or icons skips them instead of failing.
        if (changeLapText)
        {
            changeLapText.text = LevelParameters.SelectedLapsNr.ToString();
        }
        if (changeBotsText)
        {
            changeBotsText.text = LevelParameters.SelectedBotsNr.ToString();
        }
        if (changePlayersText)
        {
            changePlayersText.text = LevelParameters.SelectedPlayers.ToString();
        }

        if (GhostModeToggle)
        {
            GhostModeToggle.SetIsOnWithoutNotify(LevelParameters.isGhost);
        }

       

        // When the icon array is empty, the race-mode section is not redrawn.
        if (raceModeIconTab.Length > 0)
        {
            ChangeRaceModeVisual(LevelParameters.LastSelectedRaceMode);
        }

        if (trackLayoutIcon && trackVariantPostcard)
        {
            // Setting selectedTrack first makes ChangeTrackVisual see the same track, so it leaves
            // variantClickCounter as the menu stored it.
            selectedTrack = mainMenuController.trackClickCounter;
            ChangeTrackVisual(mainMenuController.trackClickCounter);
            ChangeVariantVisual(mainMenuController.variantClickCounter);
        }

        // Easy and Medium map to their own keys; any other skill level shows the Hard text.
        if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Easy)
        {
            if(changeBotsSkillsLevelText)
            changeBotsSkillsLevelText.text = LocalizationManager.Localize("MainMenu.BotLevelEasy");

        }
        else if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Medium)
        {
            if (changeBotsSkillsLevelText)
                changeBotsSkillsLevelText.text = LocalizationManager.Localize("MainMenu.BotLevelMedium");
        }
        else
        {
            if (changeBotsSkillsLevelText)
                changeBotsSkillsLevelText.text = LocalizationManager.Localize("MainMenu.BotLevelHard");
        }

      

    }

    public void ChangeRaceMode(bool UpDown)
    {
        ChangeRaceModeVisual(mainMenuController.ChangeRaceMode(UpDown));
    }

    /// <summary>
    /// value must be a valid index into raceModeIconTab, RaceModeNames and
    /// localizedGameModeDescription, which are all read with the same index, so the three must stay
    /// in the same order. All icons are hidden before the chosen one is shown, so exactly one stays
    /// active.
    /// </summary>
    public void ChangeRaceModeVisual(int value)
    {
        for (int i = 0; i < raceModeIconTab.Length; i++)
        {
            raceModeIconTab[i].SetActive(false);
        }
        raceModeIconTab[value].SetActive(true);
        changeRaceModeText.text = LocalizationManager.Localize(mainMenuController.RaceModeNames[value]);

        changeRaceModeDescriptionsText.text = LocalizationManager.Localize(SceneManagment.instance.localizedGameModeDescription[value]);

    }


    public void ChangeTrack(bool UpDown)
    {
        ChangeTrackVisual(mainMenuController.ChangeTrack(UpDown));
    }

    /// <summary>
    /// Global variant ID of the variant on display. ChangeTrackVisual first sets it to the track's
    /// first variant for the lock check, then ChangeVariantVisual overwrites it with the one shown.
    /// </summary>
    public int TempGlobalVariant;

    public void ChangeTrackVisual(int value)
    {
        // Switching track resets to the first variant before the visuals are refreshed; reopening
        // the panel on the same track (OnEnable) keeps the chosen variant.
        if (value != selectedTrack)
            mainMenuController.variantClickCounter = 0;

        // Quick_RaceContionTab holds two consecutive entries per track, so track 3 reads entries 6
        // and 7 to get its two variants' global IDs.
        TempGlobalVariant = (int)SceneManagment.instance.Quick_RaceContionTab[value * 2].My_Variant;
        int TempGlobalVariant2 = (int)SceneManagment.instance.Quick_RaceContionTab[value * 2 + 1].My_Variant;

        selectedTrack = value;
        Debug.Log("TempGlobalVariant = " + LevelParameters.VariantsData(TempGlobalVariant).Unlocked(TempGlobalVariant) + "secondVariant = " + LevelParameters.VariantsData(TempGlobalVariant2).Unlocked(TempGlobalVariant2));

        // The track lock icon shows only when neither variant is unlocked; one unlocked variant is
        // enough to clear it.
        if (LevelParameters.VariantsData(TempGlobalVariant).Unlocked(TempGlobalVariant) || LevelParameters.VariantsData(TempGlobalVariant2).Unlocked(TempGlobalVariant2))
        {
            trackLockIcon.SetActive(false);
        }
        else
        {
            trackLockIcon.SetActive(true);
        }

        ChangeVariantVisual(mainMenuController.variantClickCounter);

    }

    public void ChangeVariant(bool UpDown)
    {
        ChangeVariantVisual(mainMenuController.ChangeTrackVariant(UpDown));
    }



    public void ChangeVariantVisual(int value)
    {

        // Same two-entries-per-track layout: track 3 with variant 1 reads entry 7. The resulting
        // global ID indexes GlobalTrackVariants and VariantsData below.
        TempGlobalVariant = (int)SceneManagment.instance.Quick_RaceContionTab[selectedTrack * 2 + value].My_Variant;

        trackVariantPostcard.sprite = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Postcard;
        trackLayoutIcon.sprite = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Layout;
        changeVariantText.text = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].My_Name;
        changeTrackText.text = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].TrackName;


        int TempTrackID = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Track_ID;
        int TempVarianttID = SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Variant_ID;

        CityTrackVariantData vatiant = LevelParameters.VariantsData(TempGlobalVariant);

        trackRecordText.text = mainMenuController.FloatToTime(vatiant.WorldBestTime);
        // Looks up the car of the first NearestRace_CarsTuningTab entry among owned cars and reads
        // its best time using this variant's track and variant IDs.
        carRecordText.text = mainMenuController.FloatToTime(LevelParameters.PlayerOwned_CarsTuningTab(LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab).BestTimesOnTrackVariants[TempTrackID, TempVarianttID]);
        yourRecordText.text = mainMenuController.FloatToTime(vatiant.PlayerBestLapTime);
        optimalRecordText.text = mainMenuController.FloatToTime(vatiant.PlayerOptimalTime);



        if (vatiant.Unlocked(TempGlobalVariant) == false)
        {
            variantLockIcon.SetActive(true);
        }
        else
        {
            variantLockIcon.SetActive(false);
        }

        // In the demo build, any variant other than global ID 0 shows the locked text unless one
        // of the first MaxDemoGPIndex grand-prix entries points, through RaceToUnlock_ID, at a
        // race on this variant. Variant 0 and non-demo builds never show it.
        if (TempGlobalVariant != 0 && AchievementsManager.IsSTEAM_DEMO)
        {
            DemoVariantLockedText.SetActive(true);
            for (int i = 0; i < AchievementsManager.MaxDemoGPIndex; i++)
            {
                if ((int)SceneManagment.instance.GrandPrix_RaceContionTab[SceneManagment.instance.GrandPrix_RaceContionTab[i].RaceToUnlock_ID].My_Variant == TempGlobalVariant)
                {
                    DemoVariantLockedText.SetActive(false);
                    break;
                }
            }
        } else
            DemoVariantLockedText.SetActive(false);

            changeVariantDescriptionsText.text = LocalizationManager.Localize(SceneManagment.instance.GlobalTrackVariants[TempGlobalVariant].Description);

        // Variant 0 shows only the right arrow, and any other value shows only the left one.
        if (value == 0)
        {
            VariantArrowLeft.SetActive(false);
            VariantArrowRight.SetActive(true);
        }
        else
        {
            VariantArrowLeft.SetActive(true);
            VariantArrowRight.SetActive(false);
        }


        // The leaderboard tips follow the unlock state, the reverse of the variant lock icon.
        if (vatiant.Unlocked(TempGlobalVariant))
        {
            LeaderboardTipIcon.SetActive(true);
            LeaderboardTipIcon2.SetActive(true);
        }
        else
        {
            LeaderboardTipIcon.SetActive(false);
            LeaderboardTipIcon2.SetActive(false);
        }
    }

    public void ChangeLaps(bool UpDown)
    {
        // In Last Man Standing, bots = laps − (players − 1), floored at 0; with 2 players, 5 laps
        // gives 4 bots.
        if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
        {
            // Raising laps is refused in multiplayer once one more bot would exceed
            // maxBotsInMulti, since each extra lap adds a bot.
            if (UpDown && LevelParameters.SelectedPlayers > 1 && LevelParameters.SelectedBotsNr + 1 > LevelParameters.maxBotsInMulti)
            {
                return;
            }

            int TempLap = mainMenuController.ChangeLaps(UpDown);
            changeLapText.text = TempLap.ToString();

            int TempBots = LevelParameters.SelectedLapsNr - (LevelParameters.SelectedPlayers - 1);


            if(TempBots<=0)
            {
                TempBots = 0;
            }

            LevelParameters.SelectedBotsNr = TempBots;

            mainMenuController.UpdateQRRaceCard();

        }
        else
        {
            int TempLap = mainMenuController.ChangeLaps(UpDown);
            changeLapText.text = TempLap.ToString();
        }
    }

    /// <summary>
    /// Sets the bot count from outside and mirrors it in the bots text, without changing the menu
    /// controller's own bot counter.
    /// </summary>
    public void PingBots(int value)
    {
        LevelParameters.SelectedBotsNr = value;

        int TempBots = value;
        changeBotsText.text = TempBots.ToString();
    }

    public void ChangeBots(bool UpDown)
    {
        if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
        {

            // Refuses a raise that would push the derived lap count past maxLaps: with maxLaps 8,
            // 2 players and 7 bots, 7 + 1 + 1 = 9 > 8.
            if (UpDown && LevelParameters.SelectedBotsNr + 1 + (LevelParameters.SelectedPlayers - 1) > mainMenuController.maxLaps)
            {
                return;
            }

            int TempBots = mainMenuController.ChangeBots(UpDown);
            changeBotsText.text = TempBots.ToString();

            // Laps follow bots: 3 bots and 2 players give 4 laps, and a result of 0 (no bots, one
            // player) is raised to 1 lap.
            mainMenuController.Laps = LevelParameters.SelectedBotsNr + (LevelParameters.SelectedPlayers - 1);

            if (mainMenuController.Laps <= 0)
            {
                mainMenuController.Laps = 1;
            }

            LevelParameters.SelectedLapsNr = mainMenuController.Laps;

            mainMenuController.UpdateQRTrackCard();
        }
        else
        {
            // Outside Last Man Standing the cap is total cars: with MaxCarsInRace 8 and 2 players,
            // a raise from 6 bots is refused since 6 + 1 + 2 = 9.
            if (UpDown && LevelParameters.SelectedBotsNr +1+ LevelParameters.SelectedPlayers > LevelParameters.MaxCarsInRace)
            {
                return;
            }

            int TempBots = mainMenuController.ChangeBots(UpDown);
            changeBotsText.text = TempBots.ToString();
        }
    }

    public void ChangePlayers(bool UpDown)
    {

        // The player count changes first; in Last Man Standing, laps are then recomputed from bots
        // and players as in ChangeBots.
        int TempPlayers = mainMenuController.ChangePlayers(UpDown);
        changePlayersText.text = TempPlayers.ToString();

        if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
        {          

            mainMenuController.Laps = LevelParameters.SelectedBotsNr + (LevelParameters.SelectedPlayers - 1);

            if (mainMenuController.Laps <= 0)
            {
                mainMenuController.Laps = 1;
            }

            LevelParameters.SelectedLapsNr = mainMenuController.Laps;

            mainMenuController.UpdateQRTrackCard();
        }


        // If the new player pushes the total over MaxCarsInRace, one bot is dropped from both
        // LevelParameters and the menu counter; for example, with a max of 8, 7 bots going to 2
        // players leaves 6 bots.
        if (LevelParameters.SelectedBotsNr + LevelParameters.SelectedPlayers > LevelParameters.MaxCarsInRace)
        {
            LevelParameters.SelectedBotsNr--;
            mainMenuController.Bots--;
            changeBotsText.text = LevelParameters.SelectedBotsNr.ToString();
        }

        
    }

    public void ChangeBotSkillsLevel(bool UpDown)
    {
        int TempSkill = mainMenuController.ChangeBotSkillsLevel(UpDown);
        changeBotsSkillsLevelText.text = mainMenuController.GetDifficultyName(TempSkill);
    }

    private void Update()
    {
        // Submit from any of the four players replays the warning animation for each lock icon
        // currently active in the hierarchy.
        if (player.GetButtonDown("Submit") || player2.GetButtonDown("Submit") || player3.GetButtonDown("Submit") || player4.GetButtonDown("Submit"))
        {
            if (lockedTrackWarningAnim && trackLockIcon.activeInHierarchy)
            {
                lockedTrackWarningAnim.SetTrigger("PlayAnim");
            }
            if (lockedVariantWarningAnim && variantLockIcon.activeInHierarchy)
            {
                lockedVariantWarningAnim.SetTrigger("PlayAnim");
            }
        }
    }
    public void OnDisable()
    {
        // On closing in Quick Race, a card with a bots text fills the race card from the current
        // settings. Any other card fills the track card from the last selected track and global
        // variant.
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
        {
            if (changeBotsText != null)
            {
                quickRacePanelMan.FillRaceCard((int)LevelParameters.SelectedRaceMode, LocalizationManager.Localize(mainMenuController.RaceModeNames[(int)LevelParameters.SelectedRaceMode]), LevelParameters.SelectedBotsNr, LevelParameters.SelectedPlayers, mainMenuController.GetDifficultyName((int)LevelParameters.SelectedBotSkillsLevel));
            }
            else
            {
                quickRacePanelMan.FillTrackCard(LevelParameters.LastSelectedTrackIndex,
                    SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName, 
                    SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].My_Name, mainMenuController.Laps,
                    SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Layout);
            }
            

            
        }
    }
}
