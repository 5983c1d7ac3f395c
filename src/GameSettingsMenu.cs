/*
 * Runs the settings menu for vibration, screenshake, language, speed units, driving aids and
 * steering response, which is split over game, audio and video panels. Awake caches the sound
 * source, the localisation controller, the first four Rewired players and the shared player
 * profile. Each OnEnable reloads the shown values from that profile through Getconf and reopens
 * the game panel. Update lets any of the four players page forward with "Leaderboard" and back
 * with "Tuning". Each public setter, wired to a UI control, changes its field, refreshes the label
 * and saves the profile; most also push the value into static runtime state such as
 * LevelParameters or VibrationController.
 */
using Assets.SimpleLocalization;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Vehicles.Car;

public class GameSettingsMenu : MonoBehaviour
{
    public Text VibrationSettingsText;
    public Text LanguageSettingsText;
    /// <summary>
    /// Vibration strength as a 0–1 fraction of VibrationFactor, e.g. 70 becomes 0.7; this fraction
    /// is what VibrationController receives.
    /// </summary>
    private float VibrationFactorProc;
    /// <summary>
    /// Vibration strength in percent, moved in steps of 10; from a multiple of 10 it stays between
    /// 0 and 100 because the bound is tested before each step.
    /// </summary>
    private int VibrationFactor;

    [SerializeField] private UIAudioController AudioController;
    private LocalisationController localisationController;
    /// <summary>
    /// Position in localisationController.LanguagesTab; it wraps around in SetLanguage and is saved
    /// as the profile's language id.
    /// </summary>
    private int localisationIndex;

    [SerializeField] private Text UnitsSwitchButtonText;
    /// <summary>
    /// 0 shows KM/H and 1 shows MPH; after a switch it matches LevelParameters.SelectedSpeedType.
    /// </summary>
    private int unitsValue;

    public Toggle WheelToggle;
    public Toggle RacingLineToggle;
    public Toggle WindLineToggle;
    [SerializeField] private Text ScreenshakeText;
    [SerializeField] private Text SteeringGammaText;
    [SerializeField] private Text SteeringLerpAngleForSecText;
    [SerializeField] private Text SteeringLerpAngleForSecBackText;
    /// <summary>
    /// Screenshake percent; Getconf replaces this initializer and falls back to 50 when the profile
    /// has no value.
    /// </summary>
    private int ScreenshakeFactor = 100;

    /// <summary>
    /// Inverse of LevelParameters.IsUseSteeringWheel, so WheelToggle is on when the wheel is not
    /// used.
    /// </summary>
    private bool notUseSteeringWheel = true;

    /// <summary>
    /// These start values are replaced in Getconf by the profile's values or the per-controller
    /// defaults in LevelParameters.
    /// </summary>
    private float steeringGamma = 2.0f;
    private int steeringLerpAngleForSec = 25;
    private int steeringLerpAngleForSecBack = 75;

    [SerializeField] private GameObject gamePanel;
    [SerializeField] private GameObject audioPanel;
    [SerializeField] private GameObject videoPanel;

    [SerializeField] private GameObject ControlsButton;

    [SerializeField] private GameObject videoUpperButton;

    protected float lastMove;
    protected float inputCooldownTime = 0.15f;

    /// <summary>
    /// Rewired players 0 to 3; Update polls all four, so any of them can page the panels.
    /// </summary>
    protected Player player;
    protected Player player1;
    protected Player player2;
    protected Player player3;

    // STEAM
    private MELMERENPlayerProfile _profile;


    private void Awake()
    {
        // A serialized reference takes priority; only a missing one is looked up on this object or
        // its parents.
        if (!AudioController) AudioController = GetComponent<UIAudioController>();
        if (!localisationController) localisationController = GetComponentInParent<LocalisationController>();

        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);

        // STEAM
        _profile = MELMERENPlayerProfile.Profile;

        videoUpperButton.SetActive(true);
        ControlsButton.SetActive(true);
    }

    void OnEnable()
    {
        // Values are reloaded on every enable, so changes saved since the last visit show up; the
        // panels are then reset, so the menu always opens on the game panel.
        Getconf();
        gamePanel.SetActive(true);
        audioPanel.SetActive(false);
        videoPanel.SetActive(false);
    }

    private void Update()
    {
        // Leaderboard pages forward, game to audio to video. The return after each step limits a
        // press to one step; without it, a press on the game panel would open audio and then video
        // in the same frame.
        if (player.GetButtonDown("Leaderboard") || player1.GetButtonDown("Leaderboard") || player2.GetButtonDown("Leaderboard") || player3.GetButtonDown("Leaderboard")) // down next
        {
            lastMove = Time.time + inputCooldownTime;
            if (gamePanel.activeInHierarchy)
            {
                AudioController.PlayOnceAccept();
                gamePanel.SetActive(false);
                audioPanel.SetActive(true);
                return;
            }

            if (audioPanel.activeInHierarchy)
            {
                AudioController.PlayOnceAccept();
                audioPanel.SetActive(false);
                videoPanel.SetActive(true);
                return;
            }
        }

        // Tuning pages backward, video to audio to game; on the game panel it changes nothing.
        if (player.GetButtonDown("Tuning") || player1.GetButtonDown("Tuning") || player2.GetButtonDown("Tuning") || player3.GetButtonDown("Tuning"))
        {
            lastMove = Time.time + inputCooldownTime;
            if (audioPanel.activeInHierarchy)
            {
                AudioController.PlayOnceAccept();
                audioPanel.SetActive(false);
                gamePanel.SetActive(true);
                return;
            }

            if (videoPanel.activeInHierarchy)
            {
                AudioController.PlayOnceAccept();
                videoPanel.SetActive(false);
                audioPanel.SetActive(true);

                // Leaving the video panel also shows ControlsButton again.
                ControlsButton.SetActive(true);
                return;
            }
        }
    }


    private void Getconf()
    {
        // Each profile value is nullable, and ?? supplies the default when nothing has been saved;
        // an empty profile gives 50 % vibration, 50 % screenshake, language 0 and KM/H.
        VibrationFactor = _profile.VibrationFactor ?? 50;
        VibrationFactorProc = VibrationFactor / 100f;
        // The saved strength goes to the static vibration scale as soon as the menu opens, not
        // only when it is changed.
        VibrationController.VibrationFactor = VibrationFactorProc;
        VibrationSettingsText.text = VibrationFactor + " %";
        localisationIndex = _profile.CurrentLanguageId ?? 0;
        // The label reads the controller's current language; localisationIndex is not used to look
        // it up.
        LanguageSettingsText.text = localisationController.CurrentLanguage;

        ScreenshakeFactor = _profile.ScreenshakeFactor ?? 50;
        ScreenshakeText.text = ScreenshakeFactor + " %";

        // The toggles are set without notify, so their change listeners don't run and don't
        // re-save the profile while values are loading.
        notUseSteeringWheel = !LevelParameters.IsUseSteeringWheel;
        WheelToggle.SetIsOnWithoutNotify(notUseSteeringWheel);

        RacingLineToggle.SetIsOnWithoutNotify(LevelParameters.UseRacingLineArrows);

        WindLineToggle.SetIsOnWithoutNotify(LevelParameters.UseWindEffect);


        unitsValue = _profile.SpeedUnits ?? 0;
        if (unitsValue == 1)
        {
            UnitsSwitchButtonText.text = "MPH";
        }
        else
        {
            UnitsSwitchButtonText.text = "KM/H";
        }


        // A saved profile value wins, and only a missing one takes the default for the selected
        // controller; the PS4-like pad uses the switch* defaults. If the controller matches none
        // of the three branches, the fields keep their previous values.
        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard)
        {
            steeringGamma = _profile.SteeringGamma ?? LevelParameters.keyboardSteeringGamma;
            steeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.keyboardSteeringLerpAngleForSec;
            steeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.keyboardSteeringLerpAngleForSecBack;
        }

        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.XboxLikePad)
        {
            steeringGamma = _profile.SteeringGamma ?? LevelParameters.xboxSteeringGamma;
            steeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.xboxSteeringLerpAngleForSec;
            steeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.xboxSteeringLerpAngleForSecBack;
        }

        if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.PS4LikePad)
        {
            steeringGamma = _profile.SteeringGamma ?? LevelParameters.switchSteeringGamma;
            steeringLerpAngleForSec = _profile.SteeringLerpAngleForSec ?? LevelParameters.switchSteeringLerpAngleForSec;
            steeringLerpAngleForSecBack = _profile.SteeringLerpAngleForSecBack ?? LevelParameters.switchSteeringLerpAngleForSecBack;
        }

        // Only the labels change here; these values are not written to LevelParameters.
        SteeringGammaText.text = steeringGamma.ToString();
        SteeringLerpAngleForSecText.text = steeringLerpAngleForSec.ToString();
        SteeringLerpAngleForSecBackText.text = steeringLerpAngleForSecBack.ToString();
    }


    /// <summary>
    /// upDown is ignored: any press flips between KM/H (0) and MPH (1), and any other non-zero
    /// stored value flips back to 0.
    /// </summary>
    public void SwitchSpeedUnits(bool upDown)
    {
        if (unitsValue == 0)
        {
            unitsValue = 1;
            UnitsSwitchButtonText.text = "MPH";
            LevelParameters.SelectedSpeedType = 1;
        }
        else
        {
            unitsValue = 0;
            UnitsSwitchButtonText.text = "KM/H";
            LevelParameters.SelectedSpeedType = 0;
        }


        // Every setter and reset in this class saves the profile on each call, even when a bound
        // keeps the value from changing.
        _profile.SpeedUnits = unitsValue;
        _profile.Save();
    }


    /// <summary>
    /// Cycles through LanguagesTab with wrap-around; with three languages, up from index 2 goes to
    /// 0 and down from 0 goes to 2. LanguagesTab must not be empty, because index 0 is read even
    /// then.
    /// </summary>
    public void SetLanguage(bool upDown)
    {
        if (upDown)
        {
            if (localisationIndex < (localisationController.LanguagesTab.Length - 1))
            {
                localisationIndex++;
            }
            else
            {
                localisationIndex = 0;
            }

            // The language is applied first and CurrentLanguage is read back afterwards, so the
            // label shows the name the controller now reports.
            localisationController.SetLocalization(localisationController.LanguagesTab[localisationIndex]);
            LanguageSettingsText.text = localisationController.CurrentLanguage;

            _profile.CurrentLanguageId = localisationIndex;
            _profile.Save();

            AudioController.PlayOnceAccept();
        }
        else
        {
            if (localisationIndex > 0)
            {
                localisationIndex--;
            }
            else
            {
                localisationIndex = localisationController.LanguagesTab.Length - 1;
            }

            localisationController.SetLocalization(localisationController.LanguagesTab[localisationIndex]);
            LanguageSettingsText.text = localisationController.CurrentLanguage;

            _profile.CurrentLanguageId = localisationIndex;
            _profile.Save();

            AudioController.PlayOnceAccept();
        }
    }


    /// <summary>
    /// The value moves by 10 only inside the bounds; at 0 or 100 it stays put and no accept sound
    /// plays, but the label, profile and VibrationController are still refreshed. From 50, three
    /// ups give 80 and a fraction of 0.8.
    /// </summary>
    public void SetVibrationFactor(bool upDown)
    {
        if (upDown)
        {
            if (VibrationFactor < 100)
            {
                VibrationFactor += 10;
                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (VibrationFactor > 0)
            {
                VibrationFactor -= 10;
                AudioController.PlayOnceAccept();
            }
        }

        VibrationFactorProc = VibrationFactor / 100f;
        VibrationSettingsText.text = VibrationFactor.ToString();
        VibrationSettingsText.text += " %";

        _profile.VibrationFactor = VibrationFactor;
        _profile.Save();

        VibrationController.VibrationFactor = VibrationFactorProc;
    }

    /// <summary>
    /// Uses the same 10-step, 0–100 scheme as vibration, but the value goes only to the label and
    /// the profile; no runtime state is updated here.
    /// </summary>
    public void SetScreenshakeFactor(bool upDown)
    {
        if (upDown)
        {
            if (ScreenshakeFactor < 100)
            {
                ScreenshakeFactor += 10;
                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (ScreenshakeFactor > 0)
            {
                ScreenshakeFactor -= 10;
                AudioController.PlayOnceAccept();
            }
        }
        ScreenshakeText.text = ScreenshakeFactor + " %";


        _profile.ScreenshakeFactor = ScreenshakeFactor;
        _profile.Save();
    }

    /// <summary>
    /// value is the "not use" flag from WheelToggle, so LevelParameters gets its inverse; toggle on
    /// means IsUseSteeringWheel is false.
    /// </summary>
    public void SetSteeringWheel(bool value)
    {
        notUseSteeringWheel = value;

        _profile.notUseSteeringWheel = value;
        LevelParameters.IsUseSteeringWheel = !value;
        _profile.Save();
    }

    public void SetRacingLineArrows(bool value)
    {
        LevelParameters.UseRacingLineArrows = value;

        _profile.UseRacingLineArrows = value;
        _profile.Save();
    }

    public void SetWindEffect(bool value)
    {
        LevelParameters.UseWindEffect = value;

        _profile.UseWindEffect = value;
        _profile.Save();
    }

    /// <summary>
    /// Steps by 0.25 and tests the bound before each step; from the default 2.0, 24 ups reach
    /// exactly 8.0 and 6 downs reach exactly 0.5, so both limits are reachable but never passed.
    /// </summary>
    public void SetSteerGamma(bool upDown)
    {
        if (upDown)
        {
            if (steeringGamma < 8f)
            {
                steeringGamma += 0.25f;
                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (steeringGamma > 0.5f)
            {
                steeringGamma -= 0.25f;
                AudioController.PlayOnceAccept();
            }
        }
        SteeringGammaText.text = steeringGamma.ToString();


        _profile.SteeringGamma = steeringGamma;
        _profile.Save();
        LevelParameters.SteerGamma = steeringGamma;
    }

    /// <summary>
    /// Steps by 1 and tests the bound first, so from any value in range it stays between 10 and
    /// 250.
    /// </summary>
    public void SetSteerAngleSpeed(bool upDown)
    {
        if (upDown)
        {
            if (steeringLerpAngleForSec < 250)
            {
                steeringLerpAngleForSec++;
                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (steeringLerpAngleForSec > 10)
            {
                steeringLerpAngleForSec--;
                AudioController.PlayOnceAccept();
            }
        }
        SteeringLerpAngleForSecText.text = steeringLerpAngleForSec.ToString();


        _profile.SteeringLerpAngleForSec = steeringLerpAngleForSec;
        _profile.Save();
        LevelParameters.SteeringLerpAngleForSec = steeringLerpAngleForSec;
    }

    /// <summary>
    /// Same one-step, 10–250 scheme as SetSteerAngleSpeed, for the value applied to
    /// LevelParameters.SteeringLerpAngleForSecBack.
    /// </summary>
    public void SetSteerAngleSpeedBack(bool upDown)
    {
        if (upDown)
        {
            if (steeringLerpAngleForSecBack < 250)
            {
                steeringLerpAngleForSecBack++;
                AudioController.PlayOnceAccept();
            }
        }
        else
        {
            if (steeringLerpAngleForSecBack > 10)
            {
                steeringLerpAngleForSecBack--;
                AudioController.PlayOnceAccept();
            }
        }
        SteeringLerpAngleForSecBackText.text = steeringLerpAngleForSecBack.ToString();

        _profile.SteeringLerpAngleForSecBack = steeringLerpAngleForSecBack;
        _profile.Save();
        LevelParameters.SteeringLerpAngleForSecBack = steeringLerpAngleForSecBack;
    }

    /// <summary>
    /// A reset jumps to a fixed value, plays the accept sound, saves it and applies it to
    /// LevelParameters, just as the step setters do.
    /// </summary>
    public void ResetSteeringGamma()
    {
        steeringGamma = 2.0f;
        AudioController.PlayOnceAccept();

        SteeringGammaText.text = steeringGamma.ToString();


        _profile.SteeringGamma = steeringGamma;
        _profile.Save();
        LevelParameters.SteerGamma = steeringGamma;
    }

    public void ResetSteerAngleSpeed()
    {
        steeringLerpAngleForSec = 25;
        AudioController.PlayOnceAccept();

        SteeringLerpAngleForSecText.text = steeringLerpAngleForSec.ToString();


        _profile.SteeringLerpAngleForSec = steeringLerpAngleForSec;
        _profile.Save();
        LevelParameters.SteeringLerpAngleForSec = steeringLerpAngleForSec;
    }

    public void ResetSteerAngleSpeedBack()
    {
        // Resets to 100, which differs from this field's initializer of 75.
        steeringLerpAngleForSecBack = 100;
        AudioController.PlayOnceAccept();

        SteeringLerpAngleForSecBackText.text = steeringLerpAngleForSecBack.ToString();


        _profile.SteeringLerpAngleForSecBack = steeringLerpAngleForSecBack;
        _profile.Save();
        LevelParameters.SteeringLerpAngleForSecBack = steeringLerpAngleForSecBack;
    }
}
