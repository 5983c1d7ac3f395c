/*
 * Remembers which child control was selected when a menu panel is hidden and restores it when the
 * panel is shown again. Selection goes through whichever parent controller exists,
 * MainMenuController first, otherwise PauseMenuController. Showing the panel also starts its
 * animators after a short Invoke delay. PrevPanelController links panels so back navigation can
 * return to the panel that opened this one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PanelController : MonoBehaviour
{
    public int ID;
    [SerializeField]
    bool isMainMenuScene;

    MainMenuController mainMenuController;
    PauseMenuController pauseMenuController;

    [SerializeField]
    public GameObject FirstSelected;

    [SerializeField]
    public PanelController PrevPanelController;
    [SerializeField]
    public GameObject LastClickedHereButton;
    [SerializeField]
    public bool IsSkipThatAndBackToMainPanel;
    [SerializeField]
    public bool IsSkipThatAndBackToPrevPanel;
    [SerializeField]
    public Animator PanelStartAnimator;
    [SerializeField]
    public Animator PanelStartAnimatorOnce;

    [SerializeField]
    public GameObject IfObjectSelected;

    private EventSystem eventSystem;
    void Awake()
    {
        eventSystem = EventSystem.current;
        // The panel's ID is its position among its siblings, so reordering the hierarchy changes
        // it.
        ID = transform.GetSiblingIndex();
        mainMenuController = GetComponentInParent<MainMenuController>();
        pauseMenuController = GetComponentInParent<PauseMenuController>();
        // Until the panel has been hidden once with a child selected, restoring falls back to
        // FirstSelected.
        LastClickedHereButton = FirstSelected;
    }

    void OnDisable()
    {
        if (PanelStartAnimatorOnce != null)
        {
            // Clears the one-shot flag on hide so the animation can play again the next time the
            // panel is shown.
            PanelStartAnimatorOnce.SetBool("play_in", false);
        }
        eventSystem = EventSystem.current;
        // Only a selection inside this panel's hierarchy is remembered; a selection elsewhere
        // leaves the previous value.
        if (eventSystem != null && eventSystem.currentSelectedGameObject != null && eventSystem.currentSelectedGameObject.transform.IsChildOf(this.transform))
        {
            LastClickedHereButton = eventSystem.currentSelectedGameObject;
        }

        Debug.Log(gameObject.name+ " Last clicked = " + LastClickedHereButton);
    }

    void OnEnable()
    {
        // Invoke finds the method by its string name, so renaming InvokedAnimPlay would stop the
        // animation without a compile error.
        Invoke("InvokedAnimPlay", 0.033f);
        if (mainMenuController != null)
        {
            if (LastClickedHereButton != null)
            {
                mainMenuController.SetButtonSelected(LastClickedHereButton);
            }
        }
        else 
        {
            if (LastClickedHereButton != null && pauseMenuController != null)
            {
                pauseMenuController.SetButtonSelected(LastClickedHereButton);
            }
        }
    }

    public void SelectMyFirstSelected()
    {
        Invoke("InvokedAnimPlay", 0.033f);
        if (mainMenuController != null)
        {
            if (FirstSelected != null)

                mainMenuController.SetButtonSelected(FirstSelected);
        }
        else
        {
            // In a pause menu the call returns here; the direct EventSystem call below runs only
            // when there is neither parent controller or no FirstSelected.
            if (FirstSelected != null && pauseMenuController != null)
            {
                pauseMenuController.SetButtonSelected(FirstSelected);
                return;
            }
            if (EventSystem.current.currentSelectedGameObject != FirstSelected) 
            {
                EventSystem.current.SetSelectedGameObject(FirstSelected);
            }
        }
    }

    void InvokedAnimPlay()
    {
        if (PanelStartAnimator != null)
        {
            PanelStartAnimator.SetBool("play_in", true);
            PanelStartAnimator.SetBool("PlayAnim", true);
        }
        if (PanelStartAnimatorOnce != null)
        {
            PanelStartAnimatorOnce.SetBool("play_in", true);
        }
    }

    public void BackToPrevPanel()
    {
        if (mainMenuController != null)
        {
            // In the main menu the back step is fixed to settings: it shows SettingsPanel, hides
            // ControlsMappingPanel and records settings as the current panel.
            mainMenuController.SettingsPanel.gameObject.SetActive(true);
            mainMenuController.SetPanelDeactive(mainMenuController.ControlsMappingPanel);
            mainMenuController.currentActivePanel = mainMenuController.SettingsPanel;
            mainMenuController.SetCurrentPanelEnum(mainMenuController.currentActivePanel);
        }
        else
        {
            // In the pause menu the controller steps back to the current panel's
            // PrevPanelController.
            pauseMenuController.BackToSettingsButton();
        }
    }
}
