/*
 * Plays the in-game radio through FMOD. A station is an array of song events that the PlayMusic
 * coroutine plays in turn, reading each song's album, artist and title from event user properties
 * for an on-screen banner. Each scene load picks menu or race mode by looking for named scene
 * objects, then registers this controller with the matching manager. In the menu, StartRadio
 * starts a shuffled playlist with a fixed first song; in a race, music begins with
 * StartSoundtrackFromCountdown. Calling StopAllCoroutines before each new playlist keeps a single
 * PlayMusic running, and a separate ambience event follows game pause and resume.
 */
using FMODUnity;
using FMOD.Studio;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;
using WeldaVan.Application;

public class RadioController : MonoBehaviour
{
    [SerializeField] [EventRef] private string stationChangePath;

    [System.Serializable]
    public class Radiostation
    {
        public string name;
        public Song[] songsTab;
        private int currentSong;
    }
    [System.Serializable]
    public class Song
    {
        /// <summary>
        /// Songs with this flag are the only ones kept when UseOnlySteamSave filters a playlist.
        /// </summary>
        public bool IsStreamSave = false;
        [EventRef]
        public string musicPath;
    }
    public Radiostation[] RadiostationsTab;
    /// <summary>
    /// Index into RadiostationsTab. In a race, StartRadio replaces it with the profile's value,
    /// which falls back to 0 when unset, so the initial 3 does not survive that call.
    /// </summary>
    public int CurrentRadiostation = 3;
    public Radiostation MainMenuRadio;
    public string CurrentTitle;
    public string CurrentArtist;
    public string CurrentAlbum;
    private EventInstance stationChangeEvent;
    private EventInstance currentSongEvent;
    [SerializeField] [EventRef] private string atmospherePath;
    private EventInstance atmosphereEvent;

    private bool isMenu = true;
    /// <summary>
    /// Read only in menu scenes. While true, loading the menu leaves the song and ambience running,
    /// and PlayMusic shows a banner for menu songs after the first. While false, loading the menu
    /// stops and releases both.
    /// </summary>
    public bool isGameStart = true;

    private GameState gameState;

    MELMERENPlayerProfile _profile;

    bool UseOnlySteamSave = false;

    /// <summary>
    /// Creates the ambience instance once and subscribes to scene-load and pause events; OnDestroy
    /// removes the same handlers.
    /// </summary>
    void Awake()
    {
        atmosphereEvent = RuntimeManager.CreateInstance(atmospherePath);
        MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        SGP.TickingMachine.OnPauseGame += OnPauseGame;
        SGP.TickingMachine.OnResumeGame += OnResumeGame;
    }

    private void OnSceneLoaded(Scene scene)
    {
        _profile = MELMERENPlayerProfile.Profile;
        // Ends any playlist coroutine left from the previous scene before the mode is decided.
        StopAllCoroutines();
        // A TrackLogic object marks a race scene. The two lookups are independent, so a scene that
        // also has ___MenuCanvas ends up in menu mode.
        if (GameObject.Find("TrackLogic"))
        {
            isMenu = false;
            gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
            gameState.RegisterRadioController(this);
            // Stops any leftover song at once; race music waits for the countdown.
            currentSongEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
            currentSongEvent.release();           

            // Swaps in a fresh station-change sound instance for this scene.
            stationChangeEvent.release();
            stationChangeEvent = RuntimeManager.CreateInstance(stationChangePath);
            // The menu releases the ambience after a race, so a later race makes it again.
            if (!atmosphereEvent.isValid()) atmosphereEvent = RuntimeManager.CreateInstance(atmospherePath);
            atmosphereEvent.start();
            InputHint.SetActive(true);
        }
        if (GameObject.Find("___MenuCanvas"))
        {
            isMenu = true;
            if (isGameStart == false)
            {
                currentSongEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                currentSongEvent.release();
                atmosphereEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
                atmosphereEvent.release();
            }
            GameObject.Find("___MenuCanvas").GetComponent<MainMenuController>().RegisterRadioController(this);
            InputHint.SetActive(false);
        }
    }
    /// <summary>
    /// In the menu, this starts the menu playlist. In a race, it only loads the station and the
    /// stream-save flag from the profile and saves the profile, without starting music.
    /// </summary>
    public void StartRadio()
    {
        StopAllCoroutines();
        if (isMenu)
        {
            ShuffleMusicFixedFirstSong(MainMenuRadio.songsTab);
            return;
        }
        CurrentRadiostation = _profile.Radiostation.GetValueOrDefault();
        UseOnlySteamSave = _profile.UseOnlySteamsave.GetValueOrDefault();
        _profile.Save();
       
    }
    /// <summary>
    /// Shuffles in place from the end. The int Random.Range excludes its maximum, so slot i swaps
    /// with one of slots 0 to i-1. With three songs, slot 2 swaps with 0 or 1, then slot 1 swaps
    /// with 0. The station's array keeps the new order for later calls.
    /// </summary>
    void ShuffleMusic(Song[] playlist)
    {
        for (var i = playlist.Length - 1; i > 0; i--)
        {
            int swapIndex = Random.Range(0, i);
            Song tmp = playlist[i];
            playlist[i] = playlist[swapIndex];
            playlist[swapIndex] = tmp;
        }
        StartCoroutine("PlayMusic", playlist);
    }
    /// <summary>
    /// Runs the same shuffle over slots 1 onward, so the first song always plays first. With four
    /// songs, slot 3 swaps with 1 or 2, then slot 2 swaps with 1. The playlist needs at least one
    /// song because slot 0 is read first.
    /// </summary>
    void ShuffleMusicFixedFirstSong(Song[] playlist)
    {
        Song fixedSong = playlist[0];

        for (var i = playlist.Length - 1; i > 1; i--)
        {
            int swapIndex = Random.Range(1, i);
            Song tmp = playlist[i];
            playlist[i] = playlist[swapIndex];
            playlist[swapIndex] = tmp;
        }
        // playlist[0] was never swapped, so this reassignment makes no difference.
        playlist[0] = fixedSong;
        StartCoroutine("PlayMusic", playlist);
    }
    /// <summary>
    /// Builds a new array and leaves the station's array unchanged.
    /// </summary>
    Song[] FilterOnlyStreamSave(Song[] playlist)
    {
        List<Song> songs = new List<Song>();
        // Iterating backward reverses the order of the kept songs relative to the shuffled array.
        // The result can be empty, and then nothing plays on this station.
        for (int i = playlist.Length - 1; i >= 0; i--)
        {
            if (playlist[i].IsStreamSave) 
            { 
                songs.Add(playlist[i]);
            }        
        }
        return songs.ToArray();
    }

    /// <summary>
    /// Creates a new instance for each song, then polls once per frame until it stops before
    /// releasing it. When the list runs out it reshuffles the current race station rather than the
    /// list it was given, so a finished menu playlist continues with
    /// RadiostationsTab[CurrentRadiostation].
    /// </summary>
    IEnumerator PlayMusic(Song[] playlist)
    {
        // Counts started songs; it is used only to skip the banner for the first menu song.
        int counter = 0; // 0 = start
        
        if (UseOnlySteamSave)
        {
            playlist = FilterOnlyStreamSave(playlist);
        }
        // With no song to play the playlist ends here; restarting it would recurse without a yield.
        if (playlist.Length == 0) { yield break; }

        for (int i = 0; i < playlist.Length; i++)
        {
            currentSongEvent = RuntimeManager.CreateInstance(playlist[i].musicPath);
            PLAYBACK_STATE playbackState;
            currentSongEvent.getPlaybackState(out playbackState);
            if (playbackState != PLAYBACK_STATE.PLAYING) {
                EventDescription description;
                int propertyCount;
                USER_PROPERTY[] userProperties;

                currentSongEvent.getDescription(out description);
                description.getUserPropertyCount(out propertyCount);
                // The array is sized by the event's property count but filled at fixed slots 0 to
                // 2. Each song event therefore needs at least three user properties, including
                // Album, Artist and Title.
                userProperties = new USER_PROPERTY[propertyCount];
                description.getUserProperty("Album", out userProperties[0]);
                description.getUserProperty("Artist", out userProperties[1]);
                description.getUserProperty("Title", out userProperties[2]);

                CurrentTitle = userProperties[2].stringValue();
                CurrentArtist = userProperties[1].stringValue();
                CurrentAlbum = userProperties[0].stringValue();

                // The banner shows in a race unless photo mode is on, and in the menu only from
                // the second song while isGameStart is true. It never shows while the radio is
                // muted.
                if ( (isMenu == false && !gameState.IsPhotomode) || (isMenu == true && counter != 0 && isGameStart == true) )
                {
                    if (isMuted==false)
                    {
                        ShowNewSongBaner(false);
                    }
                }
                currentSongEvent.start();
                counter++;

                currentSongEvent.getPlaybackState(out playbackState);
                // Pausing does not end this wait, so a paused song resumes where it stopped.
                while (playbackState != PLAYBACK_STATE.STOPPED)
                {
                    currentSongEvent.getPlaybackState(out playbackState);
                    yield return null;                                     
                }
                
                // Frees the finished instance before the next song creates its own.
                currentSongEvent.release();
                currentSongEvent.clearHandle(); 
                while (currentSongEvent.isValid())
                {
                    yield return null;
                }
            }
        }
        ShuffleMusic(RadiostationsTab[CurrentRadiostation].songsTab);
    }


    [SerializeField] private AnimatorEnabler MusicChangeUIAnim;
    [SerializeField] private Text UI_Album;
    [SerializeField] private Text UI_RadioName;
    [SerializeField] private Text UI_Author;
    [SerializeField] private Text UI_SongName;
    [SerializeField] GameObject InputHint;


    /// <summary>
    /// Does nothing while paused, muted, in the menu or before the countdown has started race
    /// music. Otherwise it plays the change sound, cuts the song and advances with wrap, so with
    /// four stations 3 goes to 0. A value of 0 or more then replaces the advanced index and must be
    /// below RadiostationsTab.Length.
    /// </summary>
    public void NextRadiostation(int value= -1)
    {
        if (isPaused) { return; }
        if (isMuted) { return; }
        if (isMenu) { return; }
        if (isRaceStarted == false) { return; }

        stationChangeEvent.start();

        StopAllCoroutines();
        currentSongEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        currentSongEvent.release();

        if (CurrentRadiostation + 1 > RadiostationsTab.Length - 1)
            CurrentRadiostation = 0;
        else
            CurrentRadiostation += 1;
        if (value>=0) { CurrentRadiostation = value; }

        ShuffleMusic(RadiostationsTab[CurrentRadiostation].songsTab);
        // Records the choice in the profile, where StartRadio reads it for the next race.
        _profile.Radiostation = CurrentRadiostation;
    }


    /// <summary>
    /// Passing true shows only the station name, in the song-name field; passing false shows the
    /// current song together with the station name. Turning the banner object off and then on makes
    /// every call a fresh enable, even while the banner is already visible.
    /// </summary>
    public void ShowNewSongBaner(bool radiostationChange)
    {
        MusicChangeUIAnim.gameObject.SetActive(false);

        if (radiostationChange)
        {
            UI_Album.text = "";
            UI_Author.text = "";
            UI_SongName.text = RadiostationsTab[CurrentRadiostation].name;
            UI_RadioName.text = "";
        }
        else
        {
            UI_Album.text = CurrentAlbum;
            UI_Author.text = CurrentArtist;
            UI_SongName.text = CurrentTitle;
            UI_RadioName.text = RadiostationsTab[CurrentRadiostation].name;
        }

        MusicChangeUIAnim.gameObject.SetActive(true);
    }

    private bool isPaused;
    private bool isMuted;

    public void Pause()
    {        
        // The event's paused flag is toggled only while the song is playing (a paused event still
        // reports PLAYING); isPaused keeps the new state.
        currentSongEvent.getPlaybackState(out PLAYBACK_STATE PlaybackState);
        if (currentSongEvent.isValid() && PlaybackState == PLAYBACK_STATE.PLAYING)
        {            
            currentSongEvent.getPaused(out isPaused);
            isPaused = !isPaused;
            currentSongEvent.setPaused(isPaused);
        }
    }
    /// <summary>
    /// Works only when a song instance exists. The isMuted flag it sets blocks station changes,
    /// song banners and the countdown start.
    /// </summary>
    public void Mute(bool value)
    {
        if (currentSongEvent.isValid())
        {
            currentSongEvent.setPaused(value);
            isMuted = value;
        }
    }
    public void MuteATM(bool value)
    {
        if (atmosphereEvent.isValid())
        {
            atmosphereEvent.setPaused(value);
        }
    }

    bool isRaceStarted = false;
    /// <summary>
    /// Marks the race as started, which NextRadiostation requires, and starts the current station's
    /// playlist unless muted.
    /// </summary>
    public void StartSoundtrackFromCountdown()
    {
        StopAllCoroutines();
        isRaceStarted = true;
        if (isMuted==false) { ShuffleMusic(RadiostationsTab[CurrentRadiostation].songsTab);  }
    }

    /// <summary>
    /// Lets the song fade out before releasing it, after stopping the playlist coroutine.
    /// </summary>
    public void StopCurrentRadio()
    {
        StopAllCoroutines();
        if (currentSongEvent.isValid())
        {
            currentSongEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
            currentSongEvent.release();
        }
    }

    /// <summary>
    /// Stops and releases both instances and removes the handlers added in Awake.
    /// </summary>
    private void OnDestroy()
    {
        StopAllCoroutines();
        currentSongEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        currentSongEvent.release();
        atmosphereEvent.stop(FMOD.Studio.STOP_MODE.IMMEDIATE);
        atmosphereEvent.release();
        MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
        SGP.TickingMachine.OnPauseGame -= OnPauseGame;
        SGP.TickingMachine.OnResumeGame -= OnResumeGame;
    }

    /// <summary>
    /// The ambience fades out on pause and restarts on resume; the song is left to Pause and Mute.
    /// </summary>
    private void OnPauseGame(float deltaTime)
    {
        atmosphereEvent.stop(FMOD.Studio.STOP_MODE.ALLOWFADEOUT);
    }

    private void OnResumeGame(float delta)
    {
        atmosphereEvent.start();
    }
}
