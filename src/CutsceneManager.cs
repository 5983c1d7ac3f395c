/*
 * Plays the pre-race intro timeline and then hands control back to the gameplay cameras. Awake
 * registers with the scene's GameState and hides the timeline camera. Start fills the track,
 * variant and mode texts from the selected level, mutes the SFX bus and subscribes to
 * TickingMachine tick, pause and resume events. PlayStartSequence swaps the gameplay cameras for
 * the timeline camera and starts the director. Tick stops everything once the elapsed time reaches
 * the director's duration, unless SkipCurrentCutscene ends the cutscene first. Pause and resume
 * events pause and resume the director.
 */
using DG.Tweening;
using SGP;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using UnityStandardAssets.Vehicles.Car;

public class CutsceneManager : MonoBehaviour
{
    [SerializeField] private PlayableDirector directorControl;
    public List<GameObject> GameplayCameras;
    [SerializeField] private UnityEngine.UI.Text CutsceneOpenText;
    [SerializeField] private UnityEngine.UI.Text CutsceneLocationText;
    [SerializeField] private UnityEngine.UI.Text CutsceneLocationText2;
    [SerializeField] private UnityEngine.UI.Text CutsceneVariantText;
    [SerializeField] private GameObject[] RaceModeIcons = new GameObject[6];
    [SerializeField] private SoundtrackEmitter FamfarEmitter;
    [SerializeField] private GameObject TimelineCamera;
    public float StartingSequenceLenght;

    private GameState gamestate;
    public float EndingSequenceLenght;
    private float playTimelineTimer;
    /// <summary>
    /// Accumulates tick time while the timeline plays; Tick compares it with the director duration.
    /// </summary>
    private float killTimelineCameraTimer;

    private bool killTimelineCamera;

    private bool playTimeline;
    private FMOD.Studio.Bus sfxBus;
    private FMOD.Studio.Bus musicBus;

    public UIAudioController AudioController;

    private void Awake()
    {
        // Needs a GameObject named TrackLogic with a GameState component in the scene before this
        // Awake runs.
        gamestate = GameObject.Find("TrackLogic").GetComponent<GameState>();
        Debug.Log("ustawiam gamestate");

        gamestate.RegisterCutsceneManager(this);
        TimelineCamera.SetActive(false);
        FamfarEmitter = GetComponentInChildren<SoundtrackEmitter>(true);
        // Replaces any inspector-assigned list with an empty one, so cameras must be added after
        // Awake for PlayTimeline and SkipCurrentCutscene to toggle them.
        GameplayCameras = new List<GameObject>();
    }

    private void Start()
    {
        // Both lookups index GlobalTrackVariants by the last selected global variant ID. The
        // variant panel stays hidden until PlayTimeline shows it.
        CutsceneLocationText.text = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TrackName;
        CutsceneLocationText2.text = CutsceneLocationText.text;
        CutsceneVariantText.text = SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].My_Name;
        CutsceneVariantText.transform.parent.gameObject.SetActive(false);

        switch (LevelParameters.SelectedRaceMode)
        {
            case LevelParameters.RaceModeEnum.TimeAttackMode:
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix)
                {
                    CutsceneOpenText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.GP_Tip"); //game mode - GP
                }
                else if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
                {
                    CutsceneOpenText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.Challenge_Tip");
                }
                else
                {
                    CutsceneOpenText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.GameModeDesc.TimeAttackMode");
                }
                break;

            case LevelParameters.RaceModeEnum.LastManStand:
                CutsceneOpenText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.GameModeDesc.LastManStand");
                break;

            default:
            break;
        }

        

        // The start length is the timeline's duration in seconds. PlayStartSequence reads it again
        // and passes it to GameState as the delay before the race starts.
        StartingSequenceLenght = (float)directorControl.duration;
        EndingSequenceLenght = 0;

        // SFX stays muted during the cutscene and is unmuted in KillTimelineCamera or OnDestroy.
        sfxBus = FMODUnity.RuntimeManager.GetBus("bus:/SFX");
        sfxBus.setMute(true);

        musicBus = FMODUnity.RuntimeManager.GetBus("bus:/Music");
        musicBus.setMute(true);
        musicBus.setMute(false);

        // These are static event subscriptions; OnDestroy removes them so the events keep no
        // reference to a destroyed manager.
        SGP.TickingMachine.OnPauseGame += OnPauseGame;
        SGP.TickingMachine.OnResumeGame += OnResumeGame;
        SGP.TickingMachine.Tick += Tick;

        playTimelineTimer = 0;
        isVideoPaused = false;
        isTimelinePlaying = false;
    }

    private void Tick(float DeltaTime)
    {
        // While the timeline runs, time accumulates until it reaches the director duration, and
        // then the cutscene stops. Example: an 8 s timeline with 0.02 s ticks stops after 400
        // ticks. WasLogicRestarted is cleared on every tick in that window.
        if (killTimelineCamera)
        {
            if (killTimelineCameraTimer < (float)directorControl.duration)
            {
                killTimelineCameraTimer += DeltaTime;
            }
            else
            {
                StopCurrentCutscene();
            }
            LevelParameters.WasLogicRestarted = false;
        }
    }

    private void OnDestroy()
    {
        SGP.TickingMachine.OnResumeGame -= OnResumeGame;
        SGP.TickingMachine.OnPauseGame -= OnPauseGame;
        SGP.TickingMachine.Tick -= Tick;

        sfxBus.setMute(false);
        musicBus.setMute(false);
    }

    /// <summary>
    /// Records whether this manager paused the director, so repeated pause or resume events call
    /// Pause and Resume only once each.
    /// </summary>
    bool isVideoPaused = false;

    private void OnPauseGame(float deltaTime)
    {
        if (!isVideoPaused)
        {
            directorControl.Pause();
            isVideoPaused = true;
        }
        FamfarEmitter.Pause();
    }

    private void OnResumeGame(float deltaTime)
    {
        if (isVideoPaused)
        {
            directorControl.Resume();
            isVideoPaused = false;
        }
        FamfarEmitter.Pause();
    }

    /// <summary>
    /// Hides every icon, then shows at most one. In time attack on variant index 2 or 3 in
    /// Challenge mode, 1 opponent shows icon 2 and 3 opponents show icon 0. Otherwise QuickRace
    /// shows icon 3, Challenge shows icon 1, and other gameplay modes show none. LastManStand shows
    /// icon 4, and any other race mode shows icon 3.
    /// </summary>
    void SetRaceIcon(LevelParameters.RaceModeEnum gameMode, int oponents)
    {
        for(int i=0; i< RaceModeIcons.Length; i++)
        {
            RaceModeIcons[i].SetActive(false);
        }

        switch (gameMode)
        {
            case LevelParameters.RaceModeEnum.TimeAttackMode:

                if (LevelParameters.LastSelectedVariantIndex == 3 || LevelParameters.LastSelectedVariantIndex == 2)
                {
                    if(oponents == 1 && LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
                    {
                        RaceModeIcons[2].SetActive(true);
                        break;
                    }
                }
                if (LevelParameters.LastSelectedVariantIndex == 3 || LevelParameters.LastSelectedVariantIndex == 2)
                {
                    if (oponents == 3 && LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
                    {
                        RaceModeIcons[0].SetActive(true);
                        break;
                    }
                }
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
                {
                    RaceModeIcons[3].SetActive(true);
                    break;
                }
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange)
                {
                    RaceModeIcons[1].SetActive(true);
                }
                break;


            case LevelParameters.RaceModeEnum.LastManStand:
                RaceModeIcons[4].SetActive(true);
                break;

            default:
                RaceModeIcons[3].SetActive(true);
                break;
        }
    }

    public void StopCurrentCutscene()
    {    
        // Clearing the flag before the teardown stops Tick from calling this method again on later
        // ticks.
        directorControl.Stop();
        killTimelineCamera = false;
        KillTimelineCamera();
    }

    public void SkipCurrentCutscene()
    {
        StopCurrentCutscene();
     
        AudioController.PlayOnceAccept();

        // Null entries in GameplayCameras are skipped.
        for(int i=0; i < GameplayCameras.Count; i++)
        {
            if(GameplayCameras[i] != null)
            {
                GameplayCameras[i].SetActive(true);
            }
        }

        gameObject.SetActive(false);
    }

    public void PlayStartSequence()
    {
        StartingSequenceLenght = (float)directorControl.duration;
        EndingSequenceLenght = 0;
        PlayTimeline();
        gamestate.StartRaceDelay = StartingSequenceLenght;
    }

    private bool isTimelinePlaying = false;

    /// <summary>
    /// Hides every gameplay camera, shows the timeline camera and sets killTimelineCamera so Tick
    /// starts timing the playback. The icon reflects the current race mode and bot count.
    /// </summary>
    private void PlayTimeline()
    {
        if (gamestate != null && gamestate.radio != null)
        {
            gamestate.radio.MuteATM(false);
        }

        for (int i = 0; i < GameplayCameras.Count; i++)
        {
            if (GameplayCameras[i] != null)
            {
                GameplayCameras[i].SetActive(false);
            }
        }
        TimelineCamera.SetActive(true);
        directorControl.Play();
        killTimelineCamera = true;
        isTimelinePlaying = true;
        CutsceneVariantText.transform.parent.gameObject.SetActive(true);
        SetRaceIcon(LevelParameters.SelectedRaceMode, LevelParameters.SelectedBotsNr);
    }

    /// <summary>
    /// Undoes PlayTimeline's audio and UI setup by unmuting both buses, hiding the icons and the
    /// variant panel, and stopping FamfarEmitter. Gameplay cameras are re-enabled only in
    /// SkipCurrentCutscene.
    /// </summary>
    private void KillTimelineCamera()
    {
        TimelineCamera.SetActive(false);
        sfxBus.setMute(false);
        musicBus.setMute(false);
        for (int i = 0; i < RaceModeIcons.Length; i++)
        {
            RaceModeIcons[i].SetActive(false);
        }
        CutsceneVariantText.transform.parent.gameObject.SetActive(false);
        FamfarEmitter.Stop();
    }

}
