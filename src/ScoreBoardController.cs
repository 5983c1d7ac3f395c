/*
 * Runs the end-of-race screen. GameState registers the board, fills its rows through
 * LoadInfoToScoreboard and later enables it; input from Rewired players 0 to 3 then moves it
 * through a fixed chain of panels. Submit steps from the main panel to the race board, the
 * leaderboard and the reward panel, then on to the menu. Cancel on the race board or the
 * leaderboard reloads the scene to restart the race. TickWithPause, hooked to
 * TickingMachine.TickNonPause while the board is enabled, does the polling and shares the lastMove
 * cooldown with the panel switches. On the reward panel, SwitchRewandStage steps RewandStage
 * through the car, track, money and stars screens.
 */
using System.Collections.Generic;
using SGP;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;
using TMPro;
public class ScoreBoardController : PauseMenuController
{
    /// <summary>
    /// Per-row widgets: every array is indexed by finishing position, so entry i of Numbers,
    /// BestTime, TimeText, DriverName, CarName, EliminatedTexts, Tiles and RecordTimeIcons all
    /// belong to row i.
    /// </summary>
    public Text[] Numbers;
    public Text[] BestTime;
    public Text[] TimeText;
    public Text[] DriverName;
    public Text[] CarName;
    public Text[] EliminatedTexts;
    public Image[] Tiles;
    public Image[] RecordTimeIcons;
    public int PrizeCar;

    /// <summary>
    /// Index of the player whose car brought up the board. -8 is the value TriggerRulesetMulti
    /// treats as unassigned, and with it no player's controller maps are changed.
    /// </summary>
    public int TriggeredBy_car_Owner = -8;
    /// <summary>
    /// The three panels that follow mainPanel in the Submit chain: race board, then leaderboard,
    /// then reward.
    /// </summary>
    [SerializeField] PanelController RewardPanel;
    [SerializeField] PanelController RaceBoardPanel;
    [SerializeField] PanelController LeaderboardPanel;
    Canvas myCanvas;
    Color deactiveRecordIconColor;
    Color activeRecordIconColor;
    /// <summary>
    /// Time.time before which TickWithPause ignores Cancel and Submit. Each handled press pushes it
    /// forward by InputCooldownTime.
    /// </summary>
    protected float lastMove;
    /// <summary>
    /// Car name given to rows whose CarInfo has no Car. The value "-" is passed through
    /// UpdateScoreBoardLine without localisation.
    /// </summary>
    public string ghostCarName = "-";

    /// <summary>
    /// Rewired players 0 to 3. player is also set in Start, but the other three are set only in
    /// TriggerRulesetMulti, which OnEnable runs right after subscribing the tick handler.
    /// </summary>
    Rewired.Player player;
    Rewired.Player player2;
    Rewired.Player player3;
    Rewired.Player player4;

    /// <summary>
    /// Reward widgets. CarRewandImages is indexed by car ID, and the four GameObjects below are the
    /// car, track, money and stars screens that SwitchRewandStage toggles.
    /// </summary>
    public Image[] CarRewandImages;
    public Text CarRewandNames;
    public Image TrackVariantsRewandImage;
    public Text TrackRewandNames;
    public Text MoneyRewandValue;
    public Text StarsCurrentTrackRewandNames;
    public Animator RewandAnim;

    public GameObject RewandCarPanel;
    public GameObject RewandTrackPanel;
    public GameObject RewandMoneyPanel;
    public GameObject RewandStarsPanel;

    public GameObject[] StarsTab;

    /// <summary>
    /// Next reward step to try: 0 car, 1 track, 2 money, 3 stars, 4 final press. 5 means the
    /// sequence is done, and the next Submit leaves the reward panel.
    /// </summary>
    public int RewandStage;

    /// <summary>
    /// The "inMenu" controller-map rule set, applied only to the triggering player's map enabler.
    /// </summary>
    Rewired.ControllerMapEnabler.RuleSet ruleSet;

    private void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();

        if (gameState == null)
        {
            Debug.LogError("No GameState component in TrackLogic");
        }

        standaloneInputModule = GetComponentInChildren<StandaloneInputModule>();
        InputLegendControllerTab = GetComponentsInChildren<InputLegendController>(true);
        eventSystem = EventSystem.current;
        AudioController = GetComponent<UIAudioController>();

        // Registering first and then deactivating lets GameState keep a reference to the hidden
        // board and switch it on later.
        gameState.RegisterScoreBoardController(this);
        gameObject.SetActive(false);

        SetPanelDeactive(LeaderboardPanel);
        SetPanelDeactive(RewardPanel);
        SetPanelDeactive(loadingPanel);
        // The cups are faded here: Start runs only once GameState enables the board, after it has
        // filled the rows.
        for (int i = 0; i < RecordTimeIcons.Length; i++)
        {
            CleanCup(i);
        }



        // The Canvas is looked up only in single-player modes; in multiplayer myCanvas stays null.
        if (gameState.CurrentMode.IsMulti == false)
        {
            myCanvas = GetComponent<Canvas>();
        }
    }
    private void Start()
    {
        UpdateInputMode(LevelParameters.SelectedController);
        // UpdateInputMode has just run with the selected controller, but currentInputMode is
        // recorded as Keyboard. When the selection is not Keyboard, the first tick sees a mismatch
        // and applies the selected mode again.
        currentInputMode = LevelParameters.SteeringControllerEnum.Keyboard;

        eventSystem = EventSystem.current;
        // The board opens on mainPanel, the first link of the Submit chain.
        SetPanelActive(mainPanel);

        player = ReInput.players.GetPlayer(0);

        // All four reward screens start hidden. Each step of SwitchRewandStage turns one of them
        // on and the other three off.
        RewandCarPanel.SetActive(false);
        RewandTrackPanel.SetActive(false);
        RewandMoneyPanel.SetActive(false);
        RewandStarsPanel.SetActive(false);
    }


    /// <summary>
    /// Points the triggering player's controller maps at the "inMenu" rule set. The matching case
    /// clears that player's rule sets, adds this one and applies it. Any value other than 0 to 3,
    /// the -8 default included, leaves every player's maps unchanged.
    /// </summary>
    public void TriggerRulesetMulti(int triggeedBy_car_owner)
    {
        player = ReInput.players.GetPlayer(0);
        player2 = ReInput.players.GetPlayer(1);
        player3 = ReInput.players.GetPlayer(2);
        player4 = ReInput.players.GetPlayer(3);

        TriggeredBy_car_Owner = triggeedBy_car_owner;
        Debug.Log($" @@@@ Ruleset inMenu dla {TriggeredBy_car_Owner}");

        ruleSet = ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inMenu");

        switch (TriggeredBy_car_Owner)
        {
           
            case -8:
                Debug.Log("nie przydzielono gracza");

                break;

            case 0:
                player.controllers.maps.mapEnabler.ruleSets.Clear();
                player.controllers.maps.mapEnabler.ruleSets.Add(ruleSet);
                player.controllers.maps.mapEnabler.Apply();

                break;
            case 1:
                player2.controllers.maps.mapEnabler.ruleSets.Clear();
                player2.controllers.maps.mapEnabler.ruleSets.Add(ruleSet);
                player2.controllers.maps.mapEnabler.Apply();
                break;
            case 2:
                player3.controllers.maps.mapEnabler.ruleSets.Clear();
                player3.controllers.maps.mapEnabler.ruleSets.Add(ruleSet);
                player3.controllers.maps.mapEnabler.Apply();
                break;
            case 3:
                player4.controllers.maps.mapEnabler.ruleSets.Clear();
                player4.controllers.maps.mapEnabler.ruleSets.Add(ruleSet);
                player4.controllers.maps.mapEnabler.Apply();
                break;

        }

    }
    private void OnEnable()
    {
        // Subscribing here and unsubscribing in both OnDisable and OnDestroy ties polling to the
        // enabled state. Removing a handler that is not attached does nothing, so the second
        // removal has no effect.
        TickingMachine.TickNonPause += TickWithPause;
        // Reapplied on every enable, using whatever owner was last stored, or the -8 default if
        // none was.
        TriggerRulesetMulti(TriggeredBy_car_Owner);
    }
    private void OnDestroy()
    {
        TickingMachine.TickNonPause -= TickWithPause;
    }
    private void OnDisable()
    {
        TickingMachine.TickNonPause -= TickWithPause;
    }
    private void InvokedJumpToMenu()
    {
        JumpToMenu(true);
    }
    private void TickWithPause(float DeltaTime)
    {
        // Buttons are read only after the cooldown, while the board is active in the hierarchy and
        // no scene is loading. A press from any of the four players counts, and Cancel takes
        // precedence over Submit in the same tick.
        if ((lastMove < Time.time) && ((gameObject.activeInHierarchy == true) && (TickingMachine.isLoadingScene == false)))
        {

            if (player.GetButtonDown("Cancel") || player4.GetButtonDown("Cancel") || player2.GetButtonDown("Cancel") || player3.GetButtonDown("Cancel"))
            {
                lastMove = Time.time + InputCooldownTime;
                SwitchToPrevPanel();
                return;
            }
            else if (player.GetButtonDown("Submit") || player4.GetButtonDown("Submit") || player2.GetButtonDown("Submit") || player3.GetButtonDown("Submit"))
            {
                if (currentActivePanel == mainPanel)
                {
                    lastMove = Time.time + InputCooldownTime;
                    // On the main panel, in multiplayer with cars still racing, Submit opens the
                    // quit-race panel on the triggering player's HUD instead of advancing.
                    if ((gameState.CurrentMode.IsMulti == true) && (gameState.CarsInRace != 0))
                    {
                        gameState.hud_Controll[TriggeredBy_car_Owner].Show_QuitRaceMulti_Panel();
                    }
                    else
                    {
                        SwitchToNextPanel();
                    }
                    return;
                }
                else if ((currentActivePanel == RaceBoardPanel) && (eventSystem.currentSelectedGameObject != null))
                {
                    lastMove = Time.time + InputCooldownTime;
                    SwitchToNextPanel();
                    return;
                }
                else if (currentActivePanel == LeaderboardPanel)
                {
                    lastMove = Time.time + InputCooldownTime;
                    // Freeride and a failed last race both go straight from the leaderboard to the
                    // menu. Otherwise SwitchToNextPanel opens the reward panel.
                    if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Freeride)
                    {
                        JumpToMenu(true);
                    }
                    else if (LevelParameters.DoIPassLastRace == false)
                    {
                        JumpToMenu(true);
                    }
                    else
                    {
                        SwitchToNextPanel();
                    }
                    return;
                }
                else if (currentActivePanel == RewardPanel)
                {
                    // Between reward steps the next press is read only after twice the usual
                    // cooldown.
                    lastMove = Time.time + InputCooldownTime * 2;
                    SwitchRewandStage();
                    Debug.Log("RewandStage = " + RewandStage);

                    // While the stage is below 5, the reward panel stays. Reaching 5 falls through
                    // to SwitchToNextPanel, which closes the panel and jumps to the menu. Example:
                    // at stage 4 a press sets 5 and leaves in the same tick.
                    if (RewandStage < 5)
                    {

                        return;
                    }
                }
                SwitchToNextPanel();
                return;
            }
        }
        // This sits outside the cooldown check: while the object is active, the input mode is
        // synced on any tick where the selected controller has changed.
        if ((gameObject.activeSelf == true) && (currentInputMode != LevelParameters.SelectedController))
        {
            UpdateInputMode(LevelParameters.SelectedController);
            currentInputMode = LevelParameters.SelectedController;
        }
    }
    /// <summary>
    /// Plays the accept sound, swaps mainPanel for RaceBoardPanel and restarts the input cooldown.
    /// </summary>
    public void SwitchToRaceBoard()
    {
        lastMove = Time.time + InputCooldownTime;
        AudioController.PlayOnceAccept();
        SetPanelActive(RaceBoardPanel);
        SetPanelDeactive(mainPanel);
    }

    public void SwitchToNextPanel()
    {
        if (currentActivePanel == mainPanel)
        {
            SwitchToRaceBoard();
            // Leaving the main panel stops the track radio.
            gameState.radio.StopCurrentRadio();
        }
        else if (currentActivePanel == RaceBoardPanel)
        {
            AudioController.PlayOnceAccept();

            // Multiplayer skips the leaderboard and rewards and returns to the menu straight from
            // the race board.
            if (gameState.CurrentMode.IsMulti == true)
            {
                JumpToMenu(true);

            }
            else
            {
                SetPanelActive(LeaderboardPanel);
                SetPanelDeactive(RaceBoardPanel);
            }
        }
        else if (currentActivePanel == LeaderboardPanel)
        {
            // In Freeride the leaderboard leads straight to the menu, with no accept sound and no
            // reward panel.
            if(LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Freeride)
            {
                JumpToMenu(true);
                return;
            }
            AudioController.PlayOnceAccept();

            SetPanelActive(RewardPanel);
            SetPanelDeactive(LeaderboardPanel);

            // A fresh track unlock starts at the car step. Otherwise the car and track steps are
            // skipped and the rewards begin at money.
            if (LevelParameters.FreshTrackUnlock == true)
            {
                RewandStage = 0;
            }
            else
            {
                RewandStage = 2;
            }

            // Game data is saved once, as the reward panel opens and before the first reward is
            // shown.
            LevelParameters.SaveGameData();

            // Shows the first reward at once, so the first Submit on the reward panel moves to the
            // step after it.
            SwitchRewandStage();
        }

        else if (currentActivePanel == RewardPanel)
        {
            AudioController.PlayOnceAccept();
            SetPanelDeactive(RewardPanel);
            JumpToMenu(true);
        }
    }

    /// <summary>
    /// Advances one reward step per call. The stage checks are separate ifs, not else-ifs, so a
    /// step with nothing to show sets the next stage and drops into the next block in the same
    /// call; a block returns only after filling its screen. Example: from stage 0 with
    /// CarToUnlock_ID -1 and RaceToUnlock_ID 0, the car and track blocks both pass through and the
    /// money block is reached, which leaves the stage at 3.
    /// </summary>
    void SwitchRewandStage()
    {
        Debug.Log("SwitchRewandStage() = " + RewandStage);
        if (RewandStage == 0)
        {
            RewandStage = 1;

            // A car ID of 0 or above counts as a car reward. The ID indexes both CarRewandImages
            // and gameState.CarNames.
            if (SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].CarToUnlock_ID > -1)
            {
                RewandCarPanel.SetActive(true);
                RewandTrackPanel.SetActive(false);
                RewandMoneyPanel.SetActive(false);
                RewandStarsPanel.SetActive(false);

                // Every car image is hidden first, so only the unlocked car's image is left
                // showing.
                for (int i = 0; i < CarRewandImages.Length; i++)
                {
                    {
                        CarRewandImages[i].enabled = false;
                    }
                }

                CarRewandImages[SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].CarToUnlock_ID].enabled = true;
                CarRewandNames.text = Assets.SimpleLocalization.LocalizationManager.Localize(gameState.CarNames[SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].CarToUnlock_ID]);

                RewandAnim.SetTrigger("PlayAnim");

                AudioController.PlayOnceRewardCar();
                return;
            }

        }
        if (RewandStage == 1)
        {
            RewandStage = 2;

            // Unlike the car check, a race ID must be above 0, so index 0 is never offered as a
            // track reward.
            if (SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].RaceToUnlock_ID > 0)
            {
                RewandCarPanel.SetActive(false);
                RewandTrackPanel.SetActive(true);
                RewandMoneyPanel.SetActive(false);
                RewandStarsPanel.SetActive(false);

                // The unlocked race's own entry in GrandPrix_RaceContionTab supplies its variant,
                // which picks the postcard sprite, and its name.
                TrackVariantsRewandImage.sprite = SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.GrandPrix_RaceContionTab[SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].RaceToUnlock_ID].My_Variant].Postcard;
                TrackRewandNames.text = SceneManagment.instance.GrandPrix_RaceContionTab[SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].RaceToUnlock_ID].RaceName;

                RewandAnim.SetTrigger("PlayAnim");  

                AudioController.PlayOnceRewardTrack();
                return;
            }
            else Debug.Log($"Nie wpięty wyścig do odblokowania lub koniec GP ID = {gameState.CurrentGPRaceIndex}");
        }
        if (RewandStage == 2)
        {
            RewandStage = 3;
            RewandCarPanel.SetActive(false);
            RewandTrackPanel.SetActive(false);
            RewandMoneyPanel.SetActive(true);
            RewandStarsPanel.SetActive(false);

            // Challenge money depends on the stars held for this challenge. 0 stars gives no base
            // amount; 1 to 3 stars use MoneyToEarn1 to MoneyToEarn3, passed through
            // RepeatingMoneyDiscount with the podium count minus one. This branch shows the money
            // screen even when the amount is 0.
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
            {
                int rewand = 0;
                switch (LevelParameters.ChallengePlayerStars[gameState.CurrentChallangeRaceIndex])
                {
                    case 0:
                        if (SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn1 > 0)
                        {
                            rewand = 0;
                        }
                        break;
                    case 1:
                        if (SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn1 > 0)
                        {
                            rewand =  LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn1, LevelParameters.PodiumsInChallange[gameState.CurrentChallangeRaceIndex] - 1);
                        }
                        break;
                    case 2:
                        if (SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn2 > 0)
                        {
                            rewand = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn2, LevelParameters.PodiumsInChallange[gameState.CurrentChallangeRaceIndex] - 1);
                        }
                        break;
                    case 3:
                        if (SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn3 > 0)
                        {
                            rewand = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].MoneyToEarn3, LevelParameters.PodiumsInChallange[gameState.CurrentChallangeRaceIndex] - 1);
                        }
                        break;
                    default:
                        break;
                }

                // The daily challenge bonus is added on top, so a 0-star daily run still shows the
                // bonus amount.
                if(gameState.CurrentChallangeRaceIndex == LevelParameters.DailyChallangeIndex)
                {
                    rewand += LevelParameters.DailyChallengeBonus;
                }

                MoneyRewandValue.text = rewand + " " + LevelParameters.GameCurrency;
                RewandAnim.SetTrigger("PlayAnim"); AudioController.PlayOnceRewardCoins();
                return;
            }

            else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                // Grand Prix uses the stars stored for the last selected variant. The screen is
                // filled, and the call returns, only when the matching MoneyToEarn value is above
                // 0. With 0 stars or no money set, the call falls through to the stars step, which
                // hides the empty money panel.
                switch (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
                {
                    case 0:
                        break;

                    case 1:
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn1 > 0)
                        {
                            MoneyRewandValue.text = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn1, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP - 1) + " " + LevelParameters.GameCurrency;
                            RewandAnim.SetTrigger("PlayAnim"); AudioController.PlayOnceRewardCoins();
                            return;
                        }
                        break;

                    case 2:
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn2 > 0)
                        {
                            MoneyRewandValue.text = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn2, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP - 1) + " " + LevelParameters.GameCurrency;
                            RewandAnim.SetTrigger("PlayAnim"); AudioController.PlayOnceRewardCoins();
                            return;
                        }
                        break;

                    case 3:
                        if (SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn3 > 0)
                        {
                            MoneyRewandValue.text = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].MoneyToEarn3, LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PodiumsInGP - 1) + " " + LevelParameters.GameCurrency;
                            RewandAnim.SetTrigger("PlayAnim"); AudioController.PlayOnceRewardCoins();
                            return;
                        }
                        break;

                    default:
                        break;
                }
            }
        }
        // Stars step. StarsTab holds three objects, and the first n are shown for n stars, with
        // the matching one-, two- or three-star sound. A count outside 0 to 3 leaves the objects
        // as they were.
        if (RewandStage == 3)
        {
            RewandStage = 4;
            RewandCarPanel.SetActive(false);
            RewandTrackPanel.SetActive(false);
            RewandMoneyPanel.SetActive(false);
            RewandStarsPanel.SetActive(true);

            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
            {
                switch (LevelParameters.ChallengePlayerStars[gameState.CurrentChallangeRaceIndex])
                {
                    case 0:
                        StarsTab[0].SetActive(false);
                        StarsTab[1].SetActive(false);
                        StarsTab[2].SetActive(false);
                        
                        break;
                    case 1:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(false);
                        StarsTab[2].SetActive(false);
                        AudioController.PlayOnceOneStar();
                        break;
                    case 2:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(true);
                        StarsTab[2].SetActive(false);
                        AudioController.PlayOnceTwoStar();
                        break;
                    case 3:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(true);
                        StarsTab[2].SetActive(true);
                        AudioController.PlayOnceThreeStar();
                        break;
                    default:
                        break;
                }

                // The stars screen names the challenge race whose stars were just shown.
                StarsCurrentTrackRewandNames.text = SceneManagment.instance.Challange_RaceContionTab[gameState.CurrentChallangeRaceIndex].RaceName;
                RewandAnim.SetTrigger("PlayAnim");
                return;
            }

            else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
            {
                switch (LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).CurrentStarsInGP)
                {
                    case 0:
                        StarsTab[0].SetActive(false);
                        StarsTab[1].SetActive(false);
                        StarsTab[2].SetActive(false);
                        
                        break;

                    case 1:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(false);
                        StarsTab[2].SetActive(false);
                        AudioController.PlayOnceOneStar();
                        break;

                    case 2:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(true);
                        StarsTab[2].SetActive(false);
                        AudioController.PlayOnceTwoStar();
                        break;

                    case 3:
                        StarsTab[0].SetActive(true);
                        StarsTab[1].SetActive(true);
                        StarsTab[2].SetActive(true);
                        AudioController.PlayOnceThreeStar();
                        break;

                    default:
                        break;
                }

                StarsCurrentTrackRewandNames.text = SceneManagment.instance.GrandPrix_RaceContionTab[gameState.CurrentGPRaceIndex].RaceName;
                RewandAnim.SetTrigger("PlayAnim");
                return;
            }
        }

        // The last step only marks the sequence done and shows nothing. When it is reached from
        // TickWithPause, that method's stage check then sees 5 and leaves the panel.
        if (RewandStage == 4)
        {
            RewandStage = 5;
        }
    }
    /// <summary>
    /// Sets the restart flag and clears the ticking machine before the current scene is reloaded.
    /// </summary>
    public void RestartRace()
    {
        LevelParameters.WasLogicRestarted = true;
        TickingMachine.ClearMachine();
        WeldaVan.Application.MELMERENSceneManager.ReloadCurrentScene();
    }

    /// <summary>
    /// Cancel acts only on the race board and the leaderboard, where it plays the race-begin sound
    /// and restarts the race. On the main and reward panels it is ignored.
    /// </summary>
    public void SwitchToPrevPanel()
    {       
        if (currentActivePanel == LeaderboardPanel)
        {
            AudioController.PlayOnceRaceBegin();
            RestartRace();
        }
        else if (currentActivePanel == RaceBoardPanel)
        {
            AudioController.PlayOnceRaceBegin();
            RestartRace();
        }

    }

    /// <summary>
    /// Fills the row at index position. For a living car it shows the best lap and race time, with
    /// values of 6000 s or more shown as dashes. Only row 0 can light the record cup, when the
    /// saved best lap for the selected variant is not below this lap, so a tie counts. For an
    /// eliminated car it hides the name, the car and both times, and shows EliminatedTexts instead.
    /// </summary>
    public void UpdateScoreBoardLine(int position, string driverName, string carName, float bestLapTime, Image recordIcon, float raceTime, bool isAlive)
    {
        DriverName[position].text = driverName;

        // Car names other than "-" go through the localisation manager; "-" marks a row without a
        // car.
        if (carName != "-")
        {
            CarName[position].text = Assets.SimpleLocalization.LocalizationManager.Localize(carName);
        }
        else
        {
            CarName[position].text = "-";
        }

        // Both colours are the icon's own, opaque when active and transparent when not (Awake has
        // already faded every cup).
        activeRecordIconColor = recordIcon.color;
        activeRecordIconColor.a = 1f;
        deactiveRecordIconColor = recordIcon.color;
        deactiveRecordIconColor.a = 0f;

        if (isAlive == true)
        {
            if (bestLapTime >= 6000f)
            {
                BestTime[position].text = "--:--:---";
            }
            else
            {
                BestTime[position].text = FloatToTime(bestLapTime);
            }
            if (raceTime >= 6000f)
            {
                TimeText[position].text = "--:--:---";
            }
            else
            {
                TimeText[position].text = FloatToTime(raceTime);
            }

            if ((LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).PlayerBestLapTime >= bestLapTime) && position == 0)
            {
                recordIcon.color = activeRecordIconColor;
            }
            else
            {
                recordIcon.color = deactiveRecordIconColor;
            }
        }
        else
        {
            TimeText[position].text = "--:--:---";
            TimeText[position].enabled = false;
            EliminatedTexts[position].enabled = true;
            // Eliminated rows use a 100000 cut-off, but FloatToTime still turns anything from 6000
            // up into dashes. Example: a best lap of 7000 passes this test and still comes back as
            // "--:--:---".
            if (bestLapTime >= 100000f)
            {
                BestTime[position].text = "--:--:---";
            }
            else
            {
                BestTime[position].text = FloatToTime(bestLapTime);

            }
            BestTime[position].enabled = false;
            DriverName[position].enabled = false;
            CarName[position].enabled = false;

            recordIcon.color = deactiveRecordIconColor;
        }
    }


    /// <summary>
    /// Refreshes the rows, but only while the board is active and enabled. Outside Last Man Stand,
    /// row i takes finishedCarsList[i] when i is below both carListCount and the list's length.
    /// Rows from carListCount up are blanked, and rows between the list's length and carListCount
    /// keep their earlier contents. A CarInfo with no Car is shown under ghostCarName.
    /// </summary>
    public void LoadInfoToScoreboard(List<GameState.CarInfo> finishedCarsList, int carOwner, int carListCount)
    {
        if (isActiveAndEnabled == true)
        {
            for (int i = 0; i < Tiles.Length; i++)
            {

                if (i < carListCount)
                {
                    if (i < finishedCarsList.Count && LevelParameters.SelectedRaceMode != LevelParameters.RaceModeEnum.LastManStand)
                    {
                        if (finishedCarsList[i].Car != null)
                        {
                            UpdateScoreBoardLine(i, finishedCarsList[i].DriverName, finishedCarsList[i].Car.CarName, finishedCarsList[i].BestLapTime, RecordTimeIcons[i], finishedCarsList[i].RaceTime, finishedCarsList[i].IsAlive);
                        }
                        else
                        {
                            UpdateScoreBoardLine(i, finishedCarsList[i].DriverName, ghostCarName, finishedCarsList[i].BestLapTime, RecordTimeIcons[i], finishedCarsList[i].RaceTime, finishedCarsList[i].IsAlive);
                        }
                    }
                }
                else
                {
                    CleanUnusedTile(i);
                }
            }

            // Last Man Stand fills the rows in reverse. Example: with carListCount 4,
            // finishedCarsList[0] goes to row 3 and finishedCarsList[3] to row 0, and each entry
            // uses the cup of the row it lands in.
            if (LevelParameters.SelectedRaceMode == LevelParameters.RaceModeEnum.LastManStand)
            {
                for (int i = 0; i < carListCount; i++)
                {
                    if (i < finishedCarsList.Count)
                    {
                        UpdateScoreBoardLine(carListCount - 1 - i, finishedCarsList[i].DriverName, finishedCarsList[i].Car.CarName, finishedCarsList[i].BestLapTime, RecordTimeIcons[carListCount - 1 - i], finishedCarsList[i].RaceTime, finishedCarsList[i].IsAlive);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Hides a row beyond the car count: its tile, number, cup and eliminated label.
    /// </summary>
    void CleanUnusedTile(int tileNr)
    {
        Tiles[tileNr].enabled = false;
        Numbers[tileNr].enabled = false;
        CleanCup(tileNr);
        EliminatedTexts[tileNr].enabled = false;
    }

    /// <summary>
    /// Fades a cup by zeroing only its alpha. The colour is kept, so UpdateScoreBoardLine can copy
    /// it and make it opaque again.
    /// </summary>
    void CleanCup(int tileNr)
    {
        Color tilefade = RecordTimeIcons[tileNr].color;
        tilefade.a = 0f;
        RecordTimeIcons[tileNr].color = tilefade;
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:milliseconds, flooring each part. Example: 83.5 gives 1,
    /// 23 and 500, so "01:23:500". From 6000 s (100 minutes) up it returns dashes, which keeps the
    /// minutes at two digits.
    /// </summary>
    public string FloatToTime(float toConvert)
    {
        if (toConvert >= 6000f)
        {
            return ("--:--:---");
        }
        else
        {
            return (string.Format("{0:00}:{1:00}:{2:000}", Mathf.Floor(toConvert / 60), Mathf.Floor(toConvert) % 60, Mathf.Floor((toConvert * 1000) % 1000)));
        }
    }
}
