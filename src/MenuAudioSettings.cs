/*
 * Steps the master and music volumes in 5-point increments between 0 and 100, sends each to the
 * FMOD VCA at "vca:/Master" or "vca:/Music" as a 0–1 level, and shows it as a percentage label.
 * Start and the scene-load event read the stored values from the player profile, the setters write
 * them back, and OnDisable calls Save on the profile. Each setter also mutes or unmutes the
 * RadioController according to the volume it just changed, so the radio, found by the object name
 * "Radiocontroller", must exist before any setter runs.
 */
using FMODUnity;
using FMOD.Studio;
using FMOD;
using WeldaVan.Application;
using TMPro;
using UnityEngine;
using Debug = UnityEngine.Debug;
using UnityEngine.UI;



public class MenuAudioSettings : MonoBehaviour
{

    [Header("Buttons")]

    [SerializeField]
    private Text MasterVolumeText;
    [SerializeField]
    private Text MusicVolumeText;

    /// <summary>
    /// Percent from 0 to 100, moved in steps of 5 by the setters; the VCA receives this value
    /// divided by 100.
    /// </summary>
    public int MasterVolume;

    public int MusicVolume;
    private float ProcMusicVolume;

    private float ProcMasterVolume;

    public RadioController radio;

    [SerializeField]
    private UIAudioController AudioController;

    private float OutTrash;

    private MELMERENPlayerProfile _profile;


    [SerializeField]
    private FMOD.Studio.VCA masterVCA;
    [SerializeField]
    private FMOD.Studio.VCA musicVCA;
    private string masterVcaPath = "vca:/Master";
    private string musicVcaPath = "vca:/Music";






    /// <summary>
    /// Removes the handler added in Awake from the static event, which would otherwise keep calling
    /// into this destroyed component on later scene loads.
    /// </summary>
    private void OnDestroy()
    { MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded; }

    private void Awake()
    {
        _profile = MELMERENPlayerProfile.Profile;
        MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;


        if (!AudioController)
        {
            AudioController = this.GetComponentInParent<UIAudioController>(true);
        }

        // The VCA handles are looked up once here, and the setters reuse them.
        masterVCA = RuntimeManager.GetVCA(masterVcaPath);
        musicVCA = RuntimeManager.GetVCA(musicVcaPath);
    }


    private void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
    {
        if (this.radio == null)
        {
            radio = GameObject.Find("Radiocontroller").GetComponent<RadioController>();
        }

        // Values are taken from the profile only when both keys exist; a null stored value falls
        // back to 100.
        if (_profile.HasKey("MasterVCAVolume") && _profile.HasKey("MusicVCAVolume"))
        {

            this.MasterVolume = _profile.MasterVCAVolume ?? 100;
            this.MusicVolume = _profile.MusicVCAVolume ?? 100;
        }
    }


    private void Start()
    {

        // Only the numbers and labels are loaded here; the VCAs get these levels the next time a
        // setter runs.
        MasterVolume = _profile.MasterVCAVolume ?? 100;
        MusicVolume = _profile.MusicVCAVolume ?? 100;

        MasterVolumeText.text = MasterVolume.ToString();
        MasterVolumeText.text += " %";

        MusicVolumeText.text = MusicVolume.ToString();
        MusicVolumeText.text += " %";

        if (this.radio == null)
        {
            radio = GameObject.Find("Radiocontroller").GetComponent<RadioController>();
        }
    }

    private void OnDisable()
    {
        _profile.Save();
    }



    public void SetMasterVolume(bool upDown)
    {
        // The bounds check comes before the step, so pressing up at 100 changes nothing and plays
        // no accept sound, but the level, label and profile below are still rewritten. Example: 35
        // stepped up gives 40, sent as 0.4.
        if (upDown && this.MasterVolume < 100)
        {
            this.MasterVolume += 5;
            AudioController.PlayOnceAccept();
        }
        else if (!upDown && this.MasterVolume > 0)
        {
            this.MasterVolume -= 5;
            AudioController.PlayOnceAccept();
        }

        ProcMasterVolume = this.MasterVolume / 100f;
        masterVCA.setVolume(ProcMasterVolume);
        MasterVolumeText.text = MasterVolume.ToString();
        MasterVolumeText.text += " %";

        masterVCA.getVolume(out ProcMasterVolume, out OutTrash);


        _profile.MasterVCAVolume = MasterVolume;




        // Mute state is set from the master volume alone: 0 mutes the radio and any other value
        // unmutes it.
        if (MasterVolume <= 0) { radio.Mute(true); }
        else { radio.Mute(false); }
    }

    public void SetSoundtrackVolume(bool upDown)
    {
        if (upDown && this.MusicVolume < 100)
        {
            this.MusicVolume += 5;
            AudioController.PlayOnceAccept();
        }
        else if (!upDown && this.MusicVolume > 0)
        {
            this.MusicVolume -= 5;
            AudioController.PlayOnceAccept();
        }


        ProcMusicVolume = this.MusicVolume / 100f;
        musicVCA.setVolume(ProcMusicVolume);
        // Unity's own audio stays at the master setting.
        AudioListener.volume = MasterVolume / 100f;
        MusicVolumeText.text = MusicVolume.ToString();
        MusicVolumeText.text += " %";

        musicVCA.getVolume(out ProcMusicVolume, out OutTrash);


        _profile.MusicVCAVolume = MusicVolume;




        // Same rule as for master but using the music volume, so the radio's mute state follows
        // whichever setter ran last.
        if (MusicVolume <= 0) { radio.Mute(true); }
        else { radio.Mute(false); }
    }
}
