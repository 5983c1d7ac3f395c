/*
 * Drives the loading-screen overlay through one load cycle. StartLoading shows the overlay (only
 * the black canvas on the first load), marks TickingMachine as loading and shows the selected
 * track variant's loading image. ShowButton then reveals the start button once.
 * FullLoadButtonClick hides the button and, two seconds later, ButtonClickInvoked hides the
 * variant images and calls EndLoading, which hides the overlay and raises LoadingFinished.
 * firstLoad stays true until the first EndLoading and decides how StartLoading shows the overlay
 * and whether EndLoading clears the loading flag.
 */
using UnityEngine;
using System;
using SGP;
using TMPro;
using Rewired;
using UnityEngine.EventSystems;

public class LoadingScreenController : MonoBehaviour
{
    [SerializeField] private GameObject canvasObject;
    [SerializeField] private GameObject backgroundsObject;
    [SerializeField] private GameObject blackCanvasObject;
    [SerializeField] private GameObject loadingButtonPanel;
    [SerializeField] private GameObject loadingText;
    [SerializeField] private GameObject getReadyText;
    [SerializeField] private GameObject buttonStart;

    private bool firstLoad = true;

    private bool isButtonShown;
    float InputCooldownTime = 1;

    private Player player;
    private Player player1,player2,player3;
    public event Action LoadingFinished;

    public UIAudioController AudioController;

    private bool _loadingMainMenu;
    private float LastMove;

    private void Awake()
    {
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);

        // Every variant loading image starts hidden, and StartLoading later enables just one.
        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            SceneManagment.instance.GlobalTrackVariants[i].LoadingScreen.SetActive(false);
        }

        AudioController = GetComponent<UIAudioController>();
        
        firstLoad = true;
        isButtonShown = false;
    }

    bool _isFinalLoadButtonClicked;
    int _loadedSceneIndex;
    
    public void StartLoading(int buildIndex)
    {
        isButtonShown = false;
        LastMove = 0;
        Debug.Log("StartLoading buildIndex = " + buildIndex);
        
        if(!firstLoad)
        {
            canvasObject.SetActive(true);
            backgroundsObject.SetActive(true);
            blackCanvasObject.SetActive(false);
            loadingText.gameObject.SetActive(true);
        }
        else
        {
            blackCanvasObject.SetActive(true);
        }

        TickingMachine.isLoadingScene = true;

        _loadedSceneIndex = buildIndex;
        loadingButtonPanel.gameObject.SetActive(false);
        if (getReadyText)
        {
            getReadyText.gameObject.SetActive(false);
        }


        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            SceneManagment.instance.GlobalTrackVariants[i].LoadingScreen.SetActive(false);
        }
        
        // LastSelected_My_GlobalVariantID must be a valid index into GlobalTrackVariants.
        SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].LoadingScreen.SetActive(true);
        
    }
    
    private void EndLoading()
    {
        Debug.Log("End loading");



        // On the first load, TickingMachine.isLoadingScene is left true here.
        if(!firstLoad)
        {
            TickingMachine.isLoadingScene = false;
        }

        firstLoad = false;
        
        _isFinalLoadButtonClicked = false;
        
        isButtonShown = false;
        canvasObject.SetActive(false);
        backgroundsObject.SetActive(false);
        // Listeners are notified after the overlay is hidden. The null-conditional call skips the
        // event when nothing is subscribed.
        LoadingFinished?.Invoke();
    }

    public void ShowButton()
    {
        Debug.Log("ShowButton");
        // isButtonShown makes repeated calls within one load play the focus sound and select the
        // button only once. StartLoading, ButtonClickInvoked and EndLoading reset it.
        if (!isButtonShown)
        {
            AudioController.PlayOnceFocus();
            loadingButtonPanel.gameObject.SetActive(true);
            loadingText.gameObject.SetActive(false);
            isButtonShown = true;
            // Selecting the start button lets a gamepad or keyboard submit it without a pointer.
            EventSystem.current.SetSelectedGameObject(buttonStart);
        }
    }
    
    public void FullLoadButtonClick()
    {
        Debug.Log("FullLoadButtonClick");

        // The accept sound is skipped when LastScene is -1.
        if(WeldaVan.Application.MELMERENSceneManager.LastScene!=-1)
        {
            AudioController.PlayOnceAccept();
        }
        
        loadingButtonPanel.gameObject.SetActive(false);

        if (getReadyText)
        {
            if(!_loadingMainMenu)
            {
                getReadyText.gameObject.SetActive(true);
            }
            else
            {
                getReadyText.gameObject.SetActive(false);
            }
        }

        // Invoke finds the method by its name string, so renaming ButtonClickInvoked breaks this
        // call.
        Invoke("ButtonClickInvoked", 2.0f);
    }

    void ButtonClickInvoked()
    {
        Debug.Log("ButtonClickInvoked");
        isButtonShown = false;
        _isFinalLoadButtonClicked = true;
        LastMove = 0;


        for (int i = 0; i < SceneManagment.instance.GlobalTrackVariants.Length; i++)
        {
            SceneManagment.instance.GlobalTrackVariants[i].LoadingScreen.SetActive(false);
        }

        EndLoading();
    }
}
