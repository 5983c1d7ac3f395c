/*
 * Builds a resolution list from the display's supported modes and keeps resolution, quality,
 * fullscreen, frame-rate cap and HUD settings in step between the UI controls, the engine and the
 * player profile. Awake fills the resolution dropdown and the parallel ResWidth/ResHeight arrays.
 * OnEnable (GetConf) reads the profile, falls back to current screen values or fixed defaults, and
 * pushes the result into the controls. Start reapplies the dropdown selection and localizes the
 * quality labels. The public Set methods are UI entry points that apply a change to the engine and
 * save it to the profile.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GraphicsSettingsMenu : MonoBehaviour
{
    Resolution[] resolutions;
    public Dropdown resolutionDropdown;
    public Dropdown qualityDropdown;
    public Toggle fullscreenToggle;
    public Toggle HudToggle;

    /// <summary>
    /// Localization keys for the quality labels, where entry i labels dropdown option i. The
    /// dropdown must have no more options than this array, and the array's length also bounds the
    /// clamped quality index.
    /// </summary>
    string[] QualityDropdownOptionsTab = { "Settings.Quality.Low", "Settings.Quality.Medium", "Settings.Quality.High"};

    public Text FPSlimitText;
    /// <summary>
    /// Step on a three-step frame-rate scale: 0 = uncapped (-1), 1 = 30 FPS, 2 = 60 FPS.
    /// Set60FPSLock(bool) keeps it within 0..2.
    /// </summary>
    public int FPSlimit_counter = 2;

    string option;
    int lastUsedWitdh; int lastUsedHeight; int FPS_limit_Value;
    bool isFullScreen; bool isHud;

    [SerializeField]
    UIAudioController AudioController;


    // variable for trakcing which option selected : Resolution , Full Screen etc 
    int currentQualityIndex;
    int currentResolutionIndex;

    /// <summary>
    /// Parallel to the resolution dropdown options, so entry i holds the size of option i. Both
    /// arrays are sized to all display modes, so entries past the last option stay zero.
    /// </summary>
    int[] ResWidth; int[] ResHeight;

    GlobalHudController globalHud;
    GameState gamestate;

    MELMERENPlayerProfile _profile;

    void Awake()
    {
        _profile = MELMERENPlayerProfile.Profile;

        if (!AudioController)
        {
            AudioController = GetComponent<UIAudioController>();
        }

        // Without a GlobalHudController in a parent, gamestate stays null and SetHud only saves
        // the profile.
        globalHud = GetComponentInParent<GlobalHudController>();
        if (globalHud)
        {
            gamestate = globalHud.gamestate;
        }

        resolutions = Screen.resolutions;


        resolutionDropdown.ClearOptions();

        List<string> options = new List<string>();

        int i = 0;
        ResWidth = new int[resolutions.Length];
        ResHeight = new int[resolutions.Length];

        // Keeps modes at least 854 pixels wide and skips repeated width x height pairs, such as
        // one size at several refresh rates. Example: 800x600, 1280x720@60, 1280x720@144 and
        // 1920x1080 give the options "1280 x 720" and "1920 x 1080", with ResWidth = {1280, 1920,
        // 0, 0}.
        for (int k = 0; k < resolutions.Length; k++)
        {
            if (resolutions[k].width >= 854)
            {
                string option = resolutions[k].width.ToString() + " x " + resolutions[k].height.ToString();
                if (!options.Contains(option.ToLower()))
                {
                    options.Add(option);
                    ResWidth[i] = resolutions[k].width;
                    ResHeight[i] = resolutions[k].height;
                    i++;
                }
            }

        }


        resolutionDropdown.AddOptions(options);

    }

    private void Start()
    {
        // GetConf in OnEnable has already set both indices from the profile before Start runs.
        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();

        qualityDropdown.value = currentQualityIndex;
        qualityDropdown.RefreshShownValue();

        LocalizeQualityDropdown();

        // Relabels the quality options whenever the language changes. OnDestroy removes the
        // handler so the static event does not keep calling into a destroyed menu.
        Assets.SimpleLocalization.LocalizationManager.LocalizationChanged += LocalizeQualityDropdown;
    }

    public void OnDestroy()
    {
        Assets.SimpleLocalization.LocalizationManager.LocalizationChanged -= LocalizeQualityDropdown;
    }

    private void LocalizeQualityDropdown()
    {
        for (int i = 0; i < qualityDropdown.options.Count; i++)
        {
            qualityDropdown.options[i].text = Assets.SimpleLocalization.LocalizationManager.Localize(QualityDropdownOptionsTab[i]);
        }

        qualityDropdown.RefreshShownValue();
    }

    private void OnEnable()
    {
        // OnEnable runs after Awake, so ResWidth/ResHeight are filled before GetConf searches
        // them. The controls are refreshed from the profile each time the menu is enabled.
        GetConf();
    }

    private void GetConf()
    {
        lastUsedWitdh = _profile.ResolutionWidth ?? Screen.currentResolution.width;
        lastUsedHeight = _profile.ResolutionHeight ?? Screen.currentResolution.height;
        int i = 0;
        // Linear search for the first option matching the saved size. For example, with options
        // 1280x720 and 1920x1080 and a saved 1920x1080, i ends at 1.
        for (; i < ResWidth.Length; i++)
        {
            if (ResHeight[i] == lastUsedHeight && ResWidth[i] == lastUsedWitdh)
            {
                break;
            }
        }

        // A saved dropdown index takes priority over the searched one (both index the filtered
        // dropdown list). If nothing matches, the search ends past the list.
        currentResolutionIndex = _profile.ResolutionIndex ?? i;
        FPS_limit_Value = _profile.FPSLimit ?? 60;

        // A missing quality defaults to 2. Any saved value is clamped to 0..2 so it stays within
        // the label array.
        currentQualityIndex = Mathf.Clamp(_profile.GraphicsQuality ?? 2, 0, QualityDropdownOptionsTab.Length - 1);

        // SetIsOnWithoutNotify updates the toggles without invoking their listeners, so loading
        // values does not re-run SetFullscreen or SetHud or save the profile.
        fullscreenToggle.SetIsOnWithoutNotify(_profile.Fullscreen ?? true);

        HudToggle.SetIsOnWithoutNotify(_profile.GraphicsHUD ?? true);

        resolutionDropdown.value = currentResolutionIndex;
        resolutionDropdown.RefreshShownValue();

        qualityDropdown.value = currentQualityIndex;
        qualityDropdown.RefreshShownValue();



        FPSlimitText.text = FPS_limit_Value == -1 ? Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.No") : FPS_limit_Value.ToString() + " FPS";


        // Maps the saved cap back onto the step counter. Any other value leaves FPSlimit_counter
        // unchanged, which is 2 on first use.
        switch (FPS_limit_Value)
        {
            case -1:
                FPSlimit_counter = 0;
                break;

            case 30:
                FPSlimit_counter = 1;
                break;

            case 60:
                FPSlimit_counter = 2;
                break;
           
            default:
                break;
        }
    }

    /// <summary>
    /// The size is read before the index is compared, so resolutionIndex must be a valid position
    /// in ResWidth. The accept sound plays even when the same option is chosen again.
    /// </summary>
    public void SetResolution(int resolutionIndex)
    {
        int width = ResWidth[resolutionIndex];
        int height = ResHeight[resolutionIndex];

        if (resolutionIndex != currentResolutionIndex)
        {
            SetResolution(width, height, resolutionIndex);
        }
        AudioController.PlayOnceAccept();
    }

    public void SetQuality(int qualityIndex)
    {

        // Only a changed level is applied, and the dropdown index is used directly as the engine
        // quality level.
        if (qualityIndex != currentQualityIndex)
        {
            QualitySettings.SetQualityLevel(qualityIndex);
            currentQualityIndex = qualityIndex;
            _profile.GraphicsQuality = qualityIndex;
            _profile.Save();
            AudioController.PlayOnceAccept();
        }
    }

    /// <summary>
    /// Changes only the size and passes the current fullscreen state through. Both the index and
    /// the size are saved for GetConf to restore.
    /// </summary>
    public void SetResolution(int width,int height,int resolutionIndex)
    {
        if (resolutionIndex != currentResolutionIndex)
        {
            currentResolutionIndex = resolutionIndex;
            Screen.SetResolution(width, height, Screen.fullScreen);
            _profile.ResolutionIndex = resolutionIndex;
            _profile.ResolutionWidth = width;
            _profile.ResolutionHeight = height;
            _profile.Save();
        }
    }

    public void SetFullscreen(bool value)
    {
        Screen.fullScreen = value;
        _profile.Fullscreen = value;
        _profile.Save();
    }

    private void Set60FPSLock(int value)
    {

        // Sets the engine frame-rate cap for the step, where -1 means uncapped, and stores the
        // same value in the profile. Any other step value changes nothing but still saves.
        switch (value)
        {
            case 0:
                FPSlimitText.text = Assets.SimpleLocalization.LocalizationManager.Localize("MainMenu.No");
                _profile.FPSLimit = -1;
                Application.targetFrameRate = -1;
                break;

            case 1:
                FPSlimitText.text = "30 FPS";
                _profile.FPSLimit = 30;
                Application.targetFrameRate = 30;
                break;
            
            case 2:
                FPSlimitText.text = "60 FPS";
                _profile.FPSLimit = 60;
                Application.targetFrameRate = 60;
                break;
            default :
                break;
        }


        _profile.Save();
        Debug.Log(string.Format("Blokada klatek = {0}", Application.targetFrameRate));
    }




    /// <summary>
    /// Moves the cap up (true) or down (false) by one step, stopping at 2 and 0. At a limit,
    /// nothing is applied and no sound plays.
    /// </summary>
    public void Set60FPSLock(bool UpDown)
    {

        if (UpDown == true)
        {
            if (FPSlimit_counter < 2)
            {
                FPSlimit_counter++;
                Set60FPSLock(FPSlimit_counter);

                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (FPSlimit_counter > 0)
            {
                FPSlimit_counter--;
                Set60FPSLock(FPSlimit_counter);

                AudioController.PlayOnceAccept();
            }
        }
    }

    public void SetHud(bool value)
    {
        // With no GameState the HUD layout is left as is, but the choice is still saved.
        if (gamestate)
        {
            if (value == true)
            {
                gamestate.SetHudSettup(LevelParameters.HudSetupEnum.Default);

                AudioController.PlayOnceAccept();
            }
            else
            {
                gamestate.SetHudSettup(LevelParameters.HudSetupEnum.Clean);
                AudioController.PlayOnceAccept();
            }
        }
        _profile.GraphicsHUD = value;
        _profile.Save();
    }
}
