/*
 * Runs photo mode. SwitchON hides the gameplay camera, HUD and pause menu, enables a free-fly
 * camera and photo panel, and subscribes TickWithPause to SGP.TickingMachine.TickNonPause.
 * SwitchOFF restores them. Input comes from Rewired player 0, which is fetched in SwitchON, so
 * TickWithPause and QuitPopup need SwitchON to have run first. Each tick reads buttons that toggle
 * freeze, open the quit popup, hide or show the UI, switch the fly speed or take a shot. A shot
 * hides the UI on one tick and, on Windows, is captured on the next.
 */
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PhotoModeManager : MonoBehaviour
{
    private FreeFlyCamera flyController;
    private GameObject BrainCamera;
    public GameObject GameplayCamera;

    [SerializeField] GameObject photomodePanel;
    [SerializeField] GameObject demoWatermark;

    private int screenshotSuperSize = 2;

    public bool IsUIShowed = false;

    GameState gameState;

    [SerializeField] PauseMenuController pauseMenuController;

    [SerializeField] PanelController MainPanel;
    [SerializeField] PanelController QuitPanel;

    PanelController currentActivePanel;

    protected InputLegendController[] InputLegendControllerTab;

    protected EventSystem eventSystem;
    public UIAudioController AudioController;

    Rewired.Player player;

    /// <summary>
    /// Set by TakeAShot; the next TickWithPause on Windows captures the screenshot and clears it.
    /// </summary>
    bool wasShot;

    [SerializeField] Text[] UnfreezeButtonText;
    bool isFreeze;

    [SerializeField] Text[] FastModeButtonText;
    bool isFast;

    [SerializeField] float fastFactor = 250;
    [SerializeField] float slowFactor = 50;


    [SerializeField] GameObject XboxConsole_PhotoButton;
    [SerializeField] GameObject PC_PhotoButton;


    private void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        gameState.RegisterPhotoModeManager(this);

        flyController = GetComponentInChildren<FreeFlyCamera>(true);

        // BrainCamera and flyController refer to the same GameObject, so both SetActive(false)
        // calls act on one object.
        BrainCamera = flyController.gameObject;
        BrainCamera.SetActive(false);

        flyController.gameObject.SetActive(false);

        InputLegendControllerTab = GetComponentsInChildren<InputLegendController>(true);

        photomodePanel.gameObject.SetActive(false);

        flyController.canIMove = true;
        wasShot = false;
        currentActivePanel = MainPanel;

        for (int i = 0; i < UnfreezeButtonText.Length; i++)
        {
            // Shows the parent objects of the freeze button labels.
            UnfreezeButtonText[i].transform.parent.gameObject.SetActive(true);
        }

        XboxConsole_PhotoButton.SetActive(false);
        PC_PhotoButton.SetActive(true);

        //demo version
        if (AchievementsManager.IsSTEAM_DEMO)
        {
            demoWatermark.SetActive(true);
            return;
        }

        demoWatermark.SetActive(false);
    }

    private void OnDisable()
    {
        // SwitchOFF does nothing unless the UI is showing.
        SwitchOFF();
    }

    // SwitchOFF leaves the tick handler while the UI is hidden; it goes with the object.
    private void OnDestroy()
    {
        SGP.TickingMachine.TickNonPause -= TickWithPause;
    }

    #region Freeze section

    void Freeze()
    {
        // Each press calls SetNonControllerPause and flips isFreeze; the labels read "unfreeze"
        // while isFreeze is true.
        SGP.TickingMachine.SetNonControllerPause();

        isFreeze = !isFreeze;

        if(isFreeze)
        {
            for (int i = 0; i < UnfreezeButtonText.Length; i++)
            {
                UnfreezeButtonText[i].text = "unfreeze";
            }
        }
        else
        {
            for (int i = 0; i < UnfreezeButtonText.Length; i++)
            {
                UnfreezeButtonText[i].text = "freeze";
            }
        }

        Debug.Log("Freeze button isFreeze = " + isFreeze.ToString());
    }

    #endregion

    #region Take a shot section

    /// <summary>
    /// The panel is hidden first, so the capture on the following tick contains no photo-mode UI;
    /// the UI stays hidden afterwards until CameraBack is pressed.
    /// </summary>
    void TakeAShot()
    {
        ButtonShowUI(false);
        wasShot = true;
        AudioController.PlayOnceAccept();
    }

    #endregion

    void TickWithPause(float DeltaTime)
    {
        // Capture happens only in the Windows player or editor.
        if (Application.platform == RuntimePlatform.WindowsPlayer
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (wasShot)
            {
                ScreenshotHandler.TakeScreenshot_Static();

                wasShot = false;
                // Returning here skips all input checks, so a button press on the capture tick is
                // ignored.
                return;
            }
        }

        if (player.GetButtonDown("CameraSwitch"))
        {
            Freeze();
        }

        if(player.GetButtonDown("Pause"))
        {
            QuitPopup();
        }

        if(player.GetButtonDown("CameraBack"))
        {
            ButtonShowUI(!IsUIShowed);

            // After the toggle, a shown UI plays the back sound and a hidden UI plays the accept
            // sound; the return skips the remaining buttons for this tick.
            if(IsUIShowed)
            {
                AudioController.PlayOnceBack();
            }
            else
            {
                AudioController.PlayOnceAccept();
            }

            return;
        }

        if(player.GetButtonDown("Handbrake"))
        {
            isFast = !isFast;

            // With fast mode on, the fly speed uses fastFactor and the labels offer "slowmode", so
            // each label names the mode a press switches to.
            if (isFast)
            {
                flyController.fastFactor = fastFactor;

                for (int i = 0; i < FastModeButtonText.Length; i++)
                {
                    FastModeButtonText[i].text = Assets.SimpleLocalization.LocalizationManager.Localize("Photomode.slowmode");
                }
            }
            else
            {
                flyController.fastFactor = slowFactor;

                for (int i = 0; i < FastModeButtonText.Length; i++)
                {
                    FastModeButtonText[i].text = Assets.SimpleLocalization.LocalizationManager.Localize("Photomode.fastmode");
                }
            }
        }

        if(player.GetButtonDown("NextRadiostation"))
        {
            TakeAShot();
            Debug.Log("Take a shot");
        }
    }

    

    #region quit popup

    /// <summary>
    /// The map-enabler rule sets are cleared, replaced with "inMenu" and then applied; without
    /// Apply the change would not take effect.
    /// </summary>
    public void QuitPopup()
    {
        SetPanelDeactive(MainPanel);
        SetPanelActive(QuitPanel);

        flyController.canIMove = false;

        player.controllers.maps.mapEnabler.ruleSets.Clear();
        Debug.Log(" @@@@ Ruleset inMenu");
        player.controllers.maps.mapEnabler.ruleSets.Add(
        ReInput.mapping.GetControllerMapEnablerRuleSetInstance("inMenu"));
        player.controllers.maps.mapEnabler.Apply();
    }

    //yes button -> exit photomode
    public void QuitPhotomode_Yes_Button()
    {
        SwitchOFF();
    }

    /// <summary>
    /// Reverses QuitPopup: restores the main panel and movement, and asks GameState to re-establish
    /// the steering rules that replaced "inMenu".
    /// </summary>
    public void QuitPhotomode_No_Button()
    {
        SetPanelDeactive(QuitPanel);
        SetPanelActive(MainPanel);

        flyController.canIMove = true;

        gameState.EstablishPlayerSteeringRule();
    }

    #endregion

    public void SwitchON()
    {
        gameState.IsPhotomode = true;
        player = ReInput.players.GetPlayer(0);

        // An event handler added twice runs twice, so SwitchON should not be called again before
        // SwitchOFF.
        SGP.TickingMachine.TickNonPause += TickWithPause;

        eventSystem = EventSystem.current;

        gameState.EstablishPlayerSteeringRule();

        SetHud(false);
        pauseMenuController.gameObject.SetActive(false);
        GameplayCamera.SetActive(false);

        BrainCamera = flyController.gameObject;
        BrainCamera.SetActive(false);

        flyController.gameObject.SetActive(true);
        photomodePanel.gameObject.SetActive(true);

        flyController.canIMove = true;
        wasShot = false;

        BrainCamera.SetActive(true);

        // GameplayCamera must have three nested levels of first children, or GetChild throws.
        flyController.GameplayCameraTransform = GameplayCamera.transform.GetChild(0).GetChild(0).GetChild(0).transform;

        flyController.gameObject.SetActive(true);
        flyController.Init();
        flyController.ResetPos();

        ButtonShowUI(true);

        currentActivePanel = MainPanel;
        SetPanelDeactive(QuitPanel);

        // Freeze and fast flags start true, with labels to match.
        isFreeze = true;
        for (int i = 0; i < UnfreezeButtonText.Length; i++)
        {
            UnfreezeButtonText[i].text = "unfreeze";
        }

        isFast = true;
        for (int i = 0; i < FastModeButtonText.Length; i++)
        {
            FastModeButtonText[i].text = Assets.SimpleLocalization.LocalizationManager.Localize("Photomode.slowmode");
        }

        // Invoked only if something has subscribed.
        AchievementsManager.OnAchievementUnlock?.Invoke("photomodeOn");
    }

    public void SwitchOFF()
    {
        // All teardown happens only while the UI is showing; with the UI hidden, this method does
        // nothing.
        if (IsUIShowed)
        {
            gameState.IsPhotomode = false;

            SetHudIfYouNeed();

            GameplayCamera.SetActive(true);
            BrainCamera.SetActive(false);
            flyController.gameObject.SetActive(false);
            photomodePanel.gameObject.SetActive(false);
            SetPanelDeactive(QuitPanel);
            SetPanelActive(MainPanel);
            pauseMenuController.gameObject.SetActive(true);

            // Unsubscribing inside the guard means a hidden-UI exit leaves TickWithPause
            // subscribed until OnDestroy.
            SGP.TickingMachine.TickNonPause -= TickWithPause;

            isFreeze = false;
        }
    }

    #region ui section

    public void ButtonShowUI(bool value)
    {
        photomodePanel.gameObject.SetActive(value);
        IsUIShowed = value;
    }

    #endregion

    #region panel management section

    public void SetPanelActive(PanelController newPanel)
    {
        if (newPanel != null)
        {
            // Stores the previous panel on the new one, forming a chain for back navigation.
            newPanel.PrevPanelController = currentActivePanel;
            newPanel.gameObject.SetActive(true);
            currentActivePanel = newPanel;

            // Each panel switch refreshes every input legend for the currently selected controller
            // type.
            UpdateInputMode(LevelParameters.SelectedController);

            if (currentActivePanel.FirstSelected != null)
            {
                SetButtonSelected(currentActivePanel.FirstSelected);
            }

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

    #region EventSystem managment section

    public void SetButtonSelected(GameObject GO)
    {
        // Fetched lazily, because SwitchON may not have set it yet; Unity's bool conversion also
        // treats a destroyed object as false.
        if (!eventSystem)
        {
            eventSystem = EventSystem.current;
        }

        // Nothing happens if GO is already selected; otherwise the selection is cleared before GO
        // is set.
        if (eventSystem.currentSelectedGameObject != GO)
        {
            eventSystem.SetSelectedGameObject(null);
            eventSystem.SetSelectedGameObject(GO);
        }
    }

    #endregion

    #region input managment section

    public void UpdateInputMode(LevelParameters.SteeringControllerEnum newControllerType)
    {
        for (int i = 0; i < InputLegendControllerTab.Length; i++)
        {
            InputLegendControllerTab[i].SetLegend(newControllerType);
        }
    }

    #endregion

    #region hud management section

    public void SetHud(bool value)
    {
        // Does nothing if gameState is null or destroyed.
        if (gameState)
        {
            if (value)
            {
                gameState.SetHudSettup(LevelParameters.HudSetupEnum.Default);
            }
            else
            {
                gameState.SetHudSettup(LevelParameters.HudSetupEnum.Clean);
            }
        }
    }

    public void SetHudIfYouNeed()
    {
        // ?? binds tighter than ?:, so a null GraphicsHUD counts as true and selects the current
        // mode's HUD; false selects HudSetupEnum value 0.
        gameState.SetHudSettup(MELMERENPlayerProfile.Profile.GraphicsHUD ?? true ? gameState.CurrentMode.hudSetup : 0);
    }

    #endregion
}
