/*
 * Keeps the race's sound effects as FMOD instances that are created once and replayed on request.
 * Awake finds TrackLogic and registers with its GameState. Start runs after Awake and creates the
 * instances and pause subscriptions, so play calls work only after Start. TunnelFx keeps the
 * shared PlayersInTunnels count, and the tunnel sound changes only when that count reaches one or
 * zero. Pausing silences the running effects and plays a pause sound, which resuming stops.
 */
using FMODUnity;
using FMOD.Studio;
using SGP;
using UnityEngine;

public class SoundsController : MonoBehaviour
{

    [EventRef] private string flyPath = "event:/FX/Fly";
    private string pausePath = "event:/FX/GamePause";
    private string tunnelPath = "event:/FX/Tunnel";
    private string countStartPath = "event:/FX/CountStart";
    private string countPreparePath = "event:/FX/CountPrepare";
    private string checkpointPath = "event:/FX/Checkpoint";
    private string finishlinePath = "event:/FX/FinishLine";
    private string wrongWayPath = "event:/FX/WrongWay";
    private string carResetPath = "event:/FX/CarReset";
    private string newLapPath = "event:/FX/NewLap";

    private FMOD.Studio.EventInstance flyEvent;
    private FMOD.Studio.EventInstance pauseEvent;
    private FMOD.Studio.EventInstance tunnelEvent;
    private FMOD.Studio.EventInstance countStartEvent;
    private FMOD.Studio.EventInstance countPrepareEvent;
    private FMOD.Studio.EventInstance checkpointEvent;
    private FMOD.Studio.EventInstance finishlineEvent;
    private FMOD.Studio.EventInstance wrongWayEvent;
    private FMOD.Studio.EventInstance carResetEvent;
    private FMOD.Studio.EventInstance newLapEvent;

    /// <summary>
    /// Number of players inside tunnels. TunnelFx changes it before calling PlayTunnelFxSound or
    /// StopTunnelFxSound.
    /// </summary>
    public int PlayersInTunnels;
    private GameState gameState;

    void Start()
    {
        flyEvent = RuntimeManager.CreateInstance(flyPath);
        pauseEvent = RuntimeManager.CreateInstance(pausePath);
        tunnelEvent = RuntimeManager.CreateInstance(tunnelPath);
        countStartEvent = RuntimeManager.CreateInstance(countStartPath);
        countPrepareEvent = RuntimeManager.CreateInstance(countPreparePath);
        checkpointEvent = RuntimeManager.CreateInstance(checkpointPath);
        finishlineEvent = RuntimeManager.CreateInstance(finishlinePath);
        wrongWayEvent = RuntimeManager.CreateInstance(wrongWayPath);
        carResetEvent = RuntimeManager.CreateInstance(carResetPath);
        newLapEvent = RuntimeManager.CreateInstance(newLapPath);
        TickingMachine.OnPauseGame += OnPauseGame;
        TickingMachine.OnResumeGame += OnResumeGame;

        PlayersInTunnels = 0;
    }

    void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        gameState.RegisterGlobalSoundsController(this);
    }

    public void PlayCheckpointSound()
    {
        checkpointEvent.start();
    }

    public void PlayFinishLineSound()
    {
        finishlineEvent.start();
    }

    /// <summary>
    /// Starts only from STOPPED, because starting a playing instance restarts it. Repeated
    /// wrong-way calls therefore keep one uninterrupted sound.
    /// </summary>
    public void PlayWrongWaySound()
    {
        wrongWayEvent.getPlaybackState(out PLAYBACK_STATE PlaybackState);
        if (PlaybackState == PLAYBACK_STATE.STOPPED)
            wrongWayEvent.start();
    }

    public void PlayOnceNewLapSound()
    {
        newLapEvent.start();
    }

    public void PlayOnceCarReset()
    {
        carResetEvent.start();
    }

    public void PlayOnceCountStart()
    {
        countStartEvent.start();
    }
    public void PlayOnceCountPrepare()
    {
        countPrepareEvent.start();
    }

    public void PlayFlySound()
    {
        flyEvent.start();
    }

    public void StopWrongWaySound()
    {
        wrongWayEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    public void StopFlySound()
    {
        flyEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Starts only when the count has just reached one. If two cars enter, the count goes to 1 and
    /// then 2, and the sound starts once. StopTunnelFxSound silences it only after both cars have
    /// left and the count is back to 0.
    /// </summary>
    public void PlayTunnelFxSound()
    {

        if (PlayersInTunnels == 1)
            tunnelEvent.start();

    }

    public void StopTunnelFxSound()
    {
        if (PlayersInTunnels == 0)
            tunnelEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Cuts the fly, tunnel, countdown and wrong-way sounds and starts the pause sound. Resuming
    /// stops that sound but does not restart the others.
    /// </summary>
    private void OnPauseGame(float delta)
    {
        flyEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        pauseEvent.start();
        tunnelEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        countPrepareEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        countStartEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        wrongWayEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    private void OnResumeGame(float delta)
    {
        pauseEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
    }

    /// <summary>
    /// Stops and releases the fly, pause, tunnel, countdown and wrong-way instances, then removes
    /// the handlers added in Start.
    /// </summary>
    private void OnDestroy()
    {
        flyEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        flyEvent.release();
        pauseEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        pauseEvent.release();
        tunnelEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        tunnelEvent.release();
        countPrepareEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        countPrepareEvent.release();
        countStartEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        countStartEvent.release();
        wrongWayEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        wrongWayEvent.release();
        TickingMachine.OnPauseGame -= OnPauseGame;
        TickingMachine.OnResumeGame -= OnResumeGame;
    }
}
