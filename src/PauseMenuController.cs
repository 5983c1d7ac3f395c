/*
 * Runs the in-game pause menu: opening it switches every player's Rewired map rules to the
 * "inMenu" set and resets the panels to the main panel. While paused, TickWithPause reads Cancel
 * and Pause from every player. On a sub-panel it steps back along the PrevPanelController chain;
 * on the main panel it calls TickingMachine.SetPause. SetPanelActive records the previous panel,
 * which that chain relies on. Buttons for resume, restart, settings, mapping, photo mode and
 * returning to the main menu call into scene loading and saved LevelParameters.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using SGP;
using WeldaVan.Application;
using DG.Tweening;

public class PauseMenuController : MonoBehaviour
{
    #region variables

    [Header("Game")]
    [SerializeField]
    public float InputCooldownTime = 0.15f;    
    [SerializeField]
    protected PanelController currentActivePanel;
    [SerializeField]
    protected PanelController mainPanel;
    [SerializeField]
    protected PanelController loadingPanel;
    [SerializeField]
    protected PanelController settingsPanel;

    [SerializeField]
    protected PhotoModeManager photoMode;
    [SerializeField]
    protected Button photoModeButton;

    [SerializeField]
    private PanelController ControlsMappingPanel;

    protected InputLegendController[] InputLegendControllerTab;

    protected StandaloneInputModule standaloneInputModule;
    protected EventSystem eventSystem;



    public UIAudioController AudioController;
    public GraphicsSettingsMenu graphicsSettingsMenu;
    protected GameState gameState;
    int steeringControllerLength;
    protected LevelParameters.SteeringControllerEnum currentInputMode;
    int inputModeNr; // Keyboard 0 , Joystick 1
    float lastButtonUse;
    int gameModeNr;
    /// <summary>
    /// Set from outside; while true, Cancel and Pause on a sub-panel do nothing, so closing a
    /// dropdown does not also leave the panel.
    /// </summary>
    public bool IsSomeDropdownOpen;
    #endregion

    Rewired.Player[] players;

    #region Initialization method

    void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        if (gameState == null)
        {
            Debug.LogError("No GameState component in TrackLogic");
        }

        // Registers with GameState before the object disables itself below, so GameState holds a
        // reference to the hidden menu.
        gameState.RegisterPauseMenuController(this);

        steeringControllerLength = System.Enum.GetValues(typeof(LevelParameters.SteeringControllerEnum)).Length;

        standaloneInputModule = GetComponentInChildren<StandaloneInputModule>();
        // Includes inactive children so legends on hidden panels are updated too.
        InputLegendControllerTab = GetComponentsInChildren<InputLegendController>(true);
        AudioController = GetComponent<UIAudioController>();
        graphicsSettingsMenu = GetComponentInChildren<GraphicsSettingsMenu>(true);

        SetPanelDeactive(loadingPanel);
        SetPanelDeactive(settingsPanel);

        // The menu starts hidden; Start, which subscribes TickWithPause, runs only once the object
        // is first activated.
        gameObject.SetActive(false);

        currentInputMode = LevelParameters.SteeringControllerEnum.Keyboard;
    }

    void Start()
    {
        // One Rewired player per player in the current mode, by index 0 to PlayersNr-1.
        players = new Rewired.Player[gameState.CurrentMode.PlayersNr];
        for (int i = 0; i < gameState.CurrentMode.PlayersNr; i++)
        {
            players[i] = Rewired.ReInput.players.GetPlayer(i);
        }
        TickingMachine.TickWhenPause += TickWithPause;

        UpdateInputMode(LevelParameters.SelectedController);

        // Photo mode is offered only in single-player with the race timer running; otherwise the
        // button is disabled.
        if (gameState.CurrentMode.IsMulti || !gameState.IsTimerRunning)
        {
            if (photoModeButton != null)
            {
                photoModeButton.interactable = false;
            }
        }
        else
        {
            photoMode.SwitchOFF();
            if (photoModeButton != null)
            {
                photoModeButton.interactable = true;
            }
        }

        eventSystem = EventSystem.current;

        SetPanelDeactive(loadingPanel);
        SetPanelDeactive(settingsPanel);
        SetPanelDeactive(ControlsMappingPanel);
        SetPanelActive(mainPanel);
    }

    void OnEnable()
    {
        // Rebuilt on each enable so the array matches the current mode's player count.
        players = new Rewired.Player[gameState.CurrentMode.PlayersNr];
        for (int i = 0; i < gameState.CurrentMode.PlayersNr; i++)
        {
            players[i] = Rewired.ReInput.players.GetPlayer(i);
        }
        for (int i = 0; i < players.Length; i++)
        {
            // Existing rule sets are cleared before "inMenu" is added, so each player has only the
            // menu rules, then Apply makes them take effect.
            players[i].controllers.maps.mapEnabler.ruleSets.Clear();
        }
        for (int i = 0; i < players.Length; i++)
        {
            Debug.Log(" @@@@ Ruleset inMenu");
            players[i].controllers.maps.mapEnabler.ruleSets.Add(Rewired.ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inMenu"));
        }
        for (int i = 0; i < players.Length; i++)
        {
            players[i].controllers.maps.mapEnabler.Apply();
        }
        if (gameState.CurrentMode.IsMulti || !gameState.IsTimerRunning)
        {
            if (photoModeButton != null)
            {
                photoModeButton.interactable = false;
            }
        }
        else
        {
            photoMode.SwitchOFF();
            if (photoModeButton != null)
            {
                photoModeButton.interactable = true;
            }
        }

        if (!eventSystem)
        {
            eventSystem = EventSystem.current;
        }

        SetPanelDeactive(loadingPanel);
        SetPanelDeactive(settingsPanel);
        SetPanelDeactive(ControlsMappingPanel);
        // Reopening always starts at the main panel, whichever sub-panel was open when the menu
        // closed.
        SetPanelActive(mainPanel);

        // Overrides the FirstSelected chosen by SetPanelActive with the main panel's remembered
        // button.
        SetButtonSelected(currentActivePanel.LastClickedHereButton);
    }

    #region OnDestroy
    void OnDestroy()
    {
        TickingMachine.TickWhenPause -= TickWithPause;
    }
    #endregion

    #endregion
    /// <summary>
    /// Cancel and pause button sequence start here.
    /// If player push Pause or Canel button to open menu animation play and pause time casue everyone stoping moving.
    /// There is a tree of pannels and for individual pannel player can change pause by Cancel button (in joypad or keyboard (backspace key).
    /// That is a tree for for closing panels if player push Cancel button:main-settings-mapping controlles. Cancel button like arrow up to home pannel
    /// in browser if user is inside some deep travel of url address.
    /// HOME panel == Main panel
    /// </summary>
    void TickWithPause(float DeltaTime)
    {
        bool CancelBackPause = false;
        if (!TickingMachine.isLoadingScene && gameObject.activeInHierarchy)
        {
            // sprawdzanie przycisków czy użyte przyciski pause w dowolnym padzie lub ctrl w klawiaturze
            for (int i = 0; i < players.Length; i++)
            {
                // One Cancel or Pause press from any player is enough; remaining players are not
                // checked.
                if (players[i].GetButtonDown("Cancel") || players[i].GetButtonDown("Pause"))
                {
                    CancelBackPause = true;
                    break;
                }
            }


            // jak cancel lub esc w padzie lub klawiaturze to sprawdza co dalej jak wyjść z kilku poziomowego systemu menu z pauzy
            if (CancelBackPause)
            {
                if (currentActivePanel != mainPanel) // na mainPanel nie działa wyjście z menu za pomocą esc ctrl pada spacji 
                {
                    if (!IsSomeDropdownOpen) // dropdown nie blokuje wyjścia z menu za pomocą esc ctrl pada spacji 
                    {
                        AudioController.PlayOnceBack();
                        if (currentActivePanel == ControlsMappingPanel) // mappalność w settings z linkiem do Controls mapping jak kliknięte
                        {
                            // On the controls mapping panel the key only plays the back sound and
                            // returns, which also skips the input mode check below for this tick.
                            return;
                        }
                        // Steps back one level: shows the recorded previous panel, hides the
                        // current one and restores its remembered selection. Example: main,
                        // settings, then Cancel returns to main.
                        currentActivePanel.PrevPanelController.gameObject.SetActive(true);
                        currentActivePanel.gameObject.SetActive(false);
                        currentActivePanel = currentActivePanel.PrevPanelController;
                        SetButtonSelected(currentActivePanel.LastClickedHereButton);

                    }
                }
                else
                {
                    // On the main panel the key calls the same TickingMachine.SetPause that
                    // ResumeButton uses.
                    TickingMachine.SetPause();
                }
            }

            // Legends are refreshed only when the selected controller type differs from the one
            // last applied.
            if (this.gameObject.activeSelf && currentInputMode != LevelParameters.SelectedController)
            {
                UpdateInputMode(LevelParameters.SelectedController);
                currentInputMode = LevelParameters.SelectedController;
            }
        }
    }
    /// <summary>
    /// is ovverride button selected before or need to established
    /// </summary>
    public void SetButtonSelected(GameObject GO)
    {
        if (!eventSystem)
        {
            eventSystem = EventSystem.current;
        }
        // Nothing happens when GO is already selected; otherwise selection is cleared first, then
        // set to GO.
        if (eventSystem.currentSelectedGameObject != GO)
        {

            eventSystem.SetSelectedGameObject(null);
            eventSystem.SetSelectedGameObject(GO);
        }
    }

    public void SetFirstSelectedButton(GameObject GO)
    {
        if (eventSystem)
        {
            eventSystem.firstSelectedGameObject = GO;
        }
    }

    public void UpdateInputMode(LevelParameters.SteeringControllerEnum newControllerType)
    {
        for (int i = 0; i < InputLegendControllerTab.Length; i++)
        {
            InputLegendControllerTab[i].SetLegend(newControllerType);
        }
    }

    public void JumpToMenu(bool save = true)
    {
        SetPanelActive(loadingPanel);

        // The first return to the menu while the tutorial is unfinished marks it passed and flags
        // the return from the tutorial; later returns clear that flag.
        if (LevelParameters.ItIsTutorialPassed == false)
        {
            LevelParameters.ItIsTutorialPassed = true;
            LevelParameters.ItIsBackFromTutorial = true;
        }
        else
        {
            LevelParameters.ItIsBackFromTutorial = false;
        }

        if (save)
        {
            LevelParameters.SaveGameData();
        }

        SetPanelDeactive(mainPanel);

        // The main menu is loaded by its build index, and for each listed gameplay mode the
        // current track variant's scene is unloaded.
        MELMERENSceneManager.LoadScene(SceneUtility.GetBuildIndexByScenePath("Scenes/MainMenu"),true,false);
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
        {
            MELMERENSceneManager.UnloadScene(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID, () => { });
        }
        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
        {
            MELMERENSceneManager.UnloadScene(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID, () => { });
        }

        if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
        {
            MELMERENSceneManager.UnloadScene(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackSceneID, () => { });
        }
    }
    #region Restart
    public void Restart()
    {
        // Resets the HUD and flags the restart, then clears TickingMachine before the scene is
        // reloaded.
        gameState.globalHud.SetHudSettup(LevelParameters.HudSetupEnum.Clean, gameState.CurrentMode.PlayersNr);
        LevelParameters.WasLogicRestarted = true;
        TickingMachine.ClearMachine();
        MELMERENSceneManager.ReloadCurrentScene();
    }
    #endregion
    #region Panel manipulators (otwieranie, zamykanie)
    public void SetPanelActive(PanelController newPanel)
    {
        if (newPanel != null)
        {
            // Records the panel that was current as the new panel's PrevPanelController; the back
            // steps use that link. In SettingsButton, settings therefore points back to the panel
            // just hidden.
            newPanel.PrevPanelController = currentActivePanel;
            newPanel.gameObject.SetActive(true);
            currentActivePanel = newPanel;
            UpdateInputMode(LevelParameters.SelectedController);
            SetButtonSelected(currentActivePanel.FirstSelected);
        }
    }
    public void SetPanelDeactive(PanelController panel)
    {
        if (panel != null)
        {
            panel.gameObject.SetActive(false);
        }
    }
    #endregion
    #region Methods
    public void BackToMenuButton()
    {
        JumpToMenu(true);
    }
    public void ResumeButton()
    {
        TickingMachine.SetPause();
    }

    public void RestartButton()
    {
        Restart();
    }
    public void SettingsButton()
    {
        // Hiding first and activating second lets SetPanelActive store the hidden panel as
        // settings' previous panel.
        SetPanelDeactive(currentActivePanel);
        SetPanelActive(settingsPanel);
    }
    public void MapingControllsButton()
    {
        SetPanelDeactive(currentActivePanel);
        SetPanelActive(ControlsMappingPanel);
    }

    public void BackToSettingsButton()
    {
        AudioController.PlayOnceBack();
        // No selection is set here; the shown panel's own PanelController.OnEnable restores its
        // last selected button through this controller.
        currentActivePanel.PrevPanelController.gameObject.SetActive(true);
        currentActivePanel.gameObject.SetActive(false);
        currentActivePanel = currentActivePanel.PrevPanelController;
    }

    public void PhotoModeButton()
    {
        photoMode.SwitchON();
    }
    #endregion
}
