/*
 * Exposes player settings as nullable properties over a key-value persistence layer, and publishes
 * the first valid instance as the static Profile. Awake only registers the instance. Init must run
 * before any other member, because _save stays null until Init creates the
 * ManualSavePersistanceLayer. Each getter returns null when its key is absent, so callers can tell
 * an unset option from a stored one, and each setter stores a fixed default when given null.
 * OnDestroy disposes the layer.
 */
using UnityEngine;

public class MELMERENPlayerProfile : MonoBehaviour
{
    /// <summary>
    /// Assigned only in Awake, by the first instance that has a filename; later instances destroy
    /// themselves instead.
    /// </summary>
    public static MELMERENPlayerProfile Profile { get; private set; }

    [SerializeField]
    private string _profileFilename;

    private IPersistanceLayer _save;

    /// <summary>
    /// Destroy(this) removes only this component and leaves its GameObject in place. The filename
    /// check comes second, so a duplicate is rejected even when its own filename is valid.
    /// </summary>
    void Awake()
    {
        if (Profile != null)
        {
            Debug.LogError($"Only a single instance of {nameof(MELMERENPlayerProfile)} is allowed!");
            Destroy(this);
            return;
        }
        if (string.IsNullOrWhiteSpace(_profileFilename))
        {
            Debug.LogError($"You need to provide a value to {nameof(MELMERENPlayerProfile)}.{nameof(_profileFilename)}.");
            Destroy(this);
            return;
        }
        Profile = this;
    }

    /// <summary>
    /// Builds the layer from _profileFilename and always returns true; call it after Awake has
    /// validated the filename.
    /// </summary>
    public bool Init()
    {
        Debug.Log( $"<color=yellow> MELMERENPlayerProfile - playerprefs Init() </color>" );
        _save = new ManualSavePersistanceLayer( _profileFilename);
        Debug.Log( $"<color=yellow> MELMERENPlayerProfile - playerprefs Init() FINISHED </color>" );

        return true;
    }

    /// <summary>
    /// Delegates persisting to the layer, and throws a NullReferenceException if Init has not run.
    /// </summary>
    public void Save()
    {
        _save.Save();
    }
    /// <summary>
    /// Answers from the layer for any key, including keys that no property below wraps.
    /// </summary>
    public bool HasKey(string key)
    {
        return _save.HasKey(key);
    }
    /// <summary>
    /// This is the pattern most properties follow: an absent key gives null, and assigning null
    /// writes 50 rather than deleting the key, so the getter then returns 50, not null.
    /// </summary>
    public int? ScreenshakeFactor
    {
        get
        {
            if (!_save.HasInt("ScreenshakeFactor")) { return null; }
            return _save.GetInt("ScreenshakeFactor");
        }
        set { _save.SetInt("ScreenshakeFactor", value ?? 50); }
    }
    /// <summary>
    /// Presence is tested with HasKey here, as for notUseSteeringWheel and the racing-line and wind
    /// flags, while UseOnlySteamsave and Fullscreen test with HasBool.
    /// </summary>
    public bool? GraphicsHUD
    {
        get
        {
            if (!_save.HasKey("GraphicsHUD")) { return null; }
            return _save.GetBool("GraphicsHUD");
        }
        set { _save.SetBool("GraphicsHUD", value ?? false); }
    }
    public bool? notUseSteeringWheel
    {
        get
        {
            if (!_save.HasKey("notUseSteeringWheel")) { return null; }
            return _save.GetBool("notUseSteeringWheel");
        }
        set { _save.SetBool("notUseSteeringWheel", value ?? false); }
    }
    public int? VibrationFactor
    {
        get
        {
            if (!_save.HasInt("VibrationFactor")) { return null; }
            return _save.GetInt("VibrationFactor");
        }
        set { _save.SetInt("VibrationFactor", value ?? 50); }
    }
    public int? CurrentLanguageId
    {
        get
        {
            if (!_save.HasInt("CurrentLanguageId")) { return null; }
            return _save.GetInt("CurrentLanguageId");
        }
        set { _save.SetInt("CurrentLanguageId", value ?? 0); }
    }
    public int? SpeedUnits
    {
        get
        {
            if (!_save.HasInt("SpeedUnits")) { return null; }
            return _save.GetInt("SpeedUnits");
        }
        set { _save.SetInt("SpeedUnits", value ?? 0); }
    }
    /// <summary>
    /// This is the only float setting; a null assignment stores 0.
    /// </summary>
    public float? SteeringGamma
    {
        get
        {
            if (!_save.HasFloat("SteeringGamma")) { return null; }
            return _save.GetFloat("SteeringGamma");
        }
        set { _save.SetFloat("SteeringGamma", value ?? 0); }
    }
    public int? SteeringLerpAngleForSec
    {
        get
        {
            if (!_save.HasInt("SteeringLerpAngleForSec")) { return null; }
            return _save.GetInt("SteeringLerpAngleForSec");
        }
        set { _save.SetInt("SteeringLerpAngleForSec", value ?? 0); }
    }
    public int? SteeringLerpAngleForSecBack
    {
        get
        {
            if (!_save.HasInt("SteeringLerpAngleForSecBack")) { return null; }
            return _save.GetInt("SteeringLerpAngleForSecBack");
        }
        set { _save.SetInt("SteeringLerpAngleForSecBack", value ?? 0); }
    }
    public int? MasterVCAVolume
    {
        get
        {
            if (!_save.HasInt("MasterVCAVolume")) { return null; }
            return _save.GetInt("MasterVCAVolume");
        }
        set { _save.SetInt("MasterVCAVolume", value ?? 0); }
    }
    public int? MusicVCAVolume
    {
        get
        {
            if (!_save.HasInt("MusicVCAVolume")) { return null; }
            return _save.GetInt("MusicVCAVolume");
        }
        set { _save.SetInt("MusicVCAVolume", value ?? 0); }
    }
    public int? Radiostation
    {
        get
        {
            if (!_save.HasInt("Radiostation")) { return null; }
            return _save.GetInt("Radiostation");
        }
        set { _save.SetInt("Radiostation", value ?? 0); }
    }
    public bool? UseOnlySteamsave
    {
        get
        {
            if (!_save.HasBool("UseOnlySteamsave")) { return null; }
            return _save.GetBool("UseOnlySteamsave");
        }
        set { _save.SetBool("UseOnlySteamsave", value ?? false); }
    }
    public int? ResolutionIndex
    {
        get
        {
            if (!_save.HasInt("ResolutionWidth")) { return null; }
            return _save.GetInt("ResolutionIndex");
        }
        set { _save.SetInt("ResolutionIndex", value ?? -1); }
    }
    public int? ResolutionWidth
    {
        get
        {
            if (!_save.HasInt("ResolutionWidth")) { return null; }
            return _save.GetInt("ResolutionWidth");
        }
        // Resolution values store -1 when null is assigned, unlike the other integers, whose
        // defaults are 0, 50 or 60.
        set { _save.SetInt("ResolutionWidth", value ?? -1); }
    }
    public int? ResolutionHeight
    {
        get
        {
            if (!_save.HasInt("ResolutionHeight")) { return null; }
            return _save.GetInt("ResolutionHeight");
        }
        set { _save.SetInt("ResolutionHeight", value ?? -1); }
    }
    public int? FPSLimit
    {
        get
        {
            if (!_save.HasInt("FPSLimit")) { return null; }
            return _save.GetInt("FPSLimit");
        }
        set { _save.SetInt("FPSLimit", value ?? 60); }
    }
    public int? GraphicsQuality
    {
        get
        {
            if (!_save.HasInt("GraphicsQuality")) { return null; }
            return _save.GetInt("GraphicsQuality");
        }
        set { _save.SetInt("GraphicsQuality", value ?? 0); }
    }
    public bool? Fullscreen
    {
        get
        {
            if (!_save.HasBool("Fullscreen")) { return null; }
            return _save.GetBool("Fullscreen");
        }
        set { _save.SetBool("Fullscreen", value ?? false); }
    }
    public bool? UseRacingLineArrows
    {
        get
        {
            if (!_save.HasKey("UseRacingLineArrows")) { return null; }
            return _save.GetBool("UseRacingLineArrows");
        }
        set { _save.SetBool("UseRacingLineArrows", value ?? false); }
    }
    public bool? UseWindEffect
    {
        get
        {
            if (!_save.HasKey("UseWindEffect")) { return null; }
            return _save.GetBool("UseWindEffect");
        }
        set { _save.SetBool("UseWindEffect", value ?? false); }
    }

    /// <summary>
    /// The null check covers instances destroyed in Awake or never passed through Init, where _save
    /// was never created.
    /// </summary>
    void OnDestroy()
    {
        _save?.Dispose();
    }
}
