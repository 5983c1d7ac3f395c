/*
 * Applies the stored master and music volumes to the FMOD master and music VCAs, to Unity's
 * AudioListener and to the radio's mute state. Init runs after player prefs finish loading and
 * again on each confirmed scene load. It rereads the current profile every time, so the later call
 * wins. Handlers are attached in Awake and detached in OnDestroy.
 */
using DG.Tweening;
using FMOD.Studio;
using FMODUnity;
using WeldaVan.Application;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AudioSettingsSetter : MonoBehaviour
{
    private string masterVcaPath = "vca:/Master";
    private string musicVcaPath = "vca:/Music";

    private float procMusicVolume;
    private float procMasterVolume;
    private int MusicVolume;
    private int MasterVolume;
    private float outTrash;

    private MELMERENPlayerProfile _profile;
    
    private FMOD.Studio.VCA masterVCA;
    private FMOD.Studio.VCA musicVCA;

    private RadioController radio;

    private void Awake()
    {
        MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        LevelParameters.LoadingPlayerPrefsCompleted += OnLoadingPlayerPrefsCompleted;
    }

    private void OnLoadingPlayerPrefsCompleted(bool value)
    {
        Debug.Log("##OnLoadingPlayerPrefsCompleted _profile = " + _profile + " SGPPlayerProfile.Profile = " + MELMERENPlayerProfile.Profile);
        Init();
    }

    private void OnSceneLoaded(Scene scene)
    {
        // When LastScene is -1, the scene event changes no volumes, and only the prefs-loaded
        // event applies them.
        if (MELMERENSceneManager.LastScene == -1)
        {
            return;
        }
        
        Init();
    }

    private void Init()
    {
        masterVCA = RuntimeManager.GetVCA(masterVcaPath);
        musicVCA = RuntimeManager.GetVCA(musicVcaPath);
        
        _profile = MELMERENPlayerProfile.Profile;

        // The radio is found by object name once and then cached.
        if (!radio)
        {
            radio = GameObject.Find("Radiocontroller").GetComponent<RadioController>();
        }
        
        // Both keys must exist. If either is missing, both volumes are reset to 100 and saved. A
        // null stored value also falls back to 100.
        if (_profile.HasKey("MasterVCAVolume") && _profile.HasKey("MusicVCAVolume"))
        {
            MasterVolume = _profile.MasterVCAVolume ?? 100;
            MusicVolume = _profile.MusicVCAVolume ?? 100;
        }
        else
        {
            _profile.MasterVCAVolume = 100;
            _profile.MusicVCAVolume = 100;
            MasterVolume = 100;
            MusicVolume = 100;
            _profile.Save();
        }

        // Stored volumes are integer percentages, so 75 becomes 0.75 for setVolume.
        procMasterVolume = MasterVolume / 100.0f;
        procMusicVolume = MusicVolume / 100.0f;

        // Zero or below mutes the radio, and any positive value unmutes it.
        if (MusicVolume <= 0)
        {
            radio.Mute(true);
        }
        else
        {
            radio.Mute(false);
        }
        
        masterVCA.setVolume(procMasterVolume);
        musicVCA.setVolume(procMusicVolume);

        // Master volume also scales Unity's own audio output.
        AudioListener.volume = procMasterVolume;
    }

    private void OnDestroy()
    {
        MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
        LevelParameters.LoadingPlayerPrefsCompleted -= OnLoadingPlayerPrefsCompleted;
    }
}
