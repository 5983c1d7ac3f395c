/*
 * Plays one music event and a generic ambience event for a scene. Start creates both instances and
 * subscribes to pause and resume. A menu scene starts the music; any other scene starts only the
 * ambience and leaves race music to StartSoundtrackFromCountdown. Mute and Pause act on the music,
 * MuteATM and the pause handlers act on the ambience, and OnDestroy fades both out and releases
 * them.
 */
using FMOD.Studio;
using FMODUnity;
using UnityEngine;

public class SoundtrackEmitter : MonoBehaviour
{
    [EventRef]
    [SerializeField]
    private string musicPath;

    [SerializeField]
    private EventInstance music;

    [SerializeField]
    private bool isMenu;

    [SerializeField]
    private bool isLoadingScreen;

    private string atmospherePath= "event:/Atmosphere/AtmGeneric";

    private GameState gameState;
    private EventInstance atmosphereEvent;
    void Start()
    {
        atmosphereEvent = RuntimeManager.CreateInstance(atmospherePath);
        music = RuntimeManager.CreateInstance(musicPath);
        SGP.TickingMachine.OnPauseGame += OnPauseGame;
        SGP.TickingMachine.OnResumeGame += OnResumeGame;

        if (isMenu)
        {
            music.start();
            return;
        }
        // Loading screens and every other scene take the same ambience-only path.
        if (isLoadingScreen)
        {
            atmosphereEvent.start();
            return;
        }
        if (!isMenu && !isLoadingScreen)
        {
            atmosphereEvent.start();
            return;
        }
    }

    public void StartSoundtrackFromCountdown()
    {
        music.start();
    }

    private void OnDestroy()
    {
        music.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        music.release();
        atmosphereEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
        atmosphereEvent.release();
        SGP.TickingMachine.OnPauseGame -= OnPauseGame;
        SGP.TickingMachine.OnResumeGame -= OnResumeGame;
    }
    private void OnPauseGame(float deltaTime)
    {
        atmosphereEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnResumeGame(float delta)
    {
        atmosphereEvent.start();
    }

    public void Mute(bool value)
    {
        if (music.isValid())
        {
            music.setPaused(value);
        }
    }

    public void MuteATM(bool value)
    {
        if (atmosphereEvent.isValid())
        {
            atmosphereEvent.setPaused(value);
        }
    }

    /// <summary>
    /// Flips the music's own paused flag, so two calls return it to its first state.
    /// </summary>
    public void Pause()
    {
        music.getPaused(out bool isPaused);
        music.setPaused(!isPaused);
    }

    public void Stop()
    {
        music.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }
}
