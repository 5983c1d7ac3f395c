// The host's part: the settings pages (game, audio, video) under a settings panel, as the main menu's
// SettingsPanel and the pause menu's settings panel hold them. Each row is a selectable that its
// ArrowValueChanger steps with left/right; the small arrow, reset and toggle controls are the
// mouse's way to the same methods (their onClick/onValueChanged wired as the scene would).
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameHost.Kit;

namespace GameHost
{
    public static class SettingsPages
    {
        // In the order of the saved CurrentLanguageId (MenuLocalisation maps system languages to these
        // numbers: 0 English, 1 German, 2 Polish).
        public static readonly string[] Languages = { "English", "German", "Polish" };

        // Builds the pages under the panel; controls/back are the owner's buttons to the controls
        // mapper and back (null: none). The panel's first selected row is the language row.
        public static GameSettingsMenu Build(PanelController panel, UnityAction controls = null, UnityAction back = null)
        {
            var t = panel.transform;
            // The menu texts follow the language by their names; first, so the key-based switch below
            // starts in the language it settles on.
            panel.gameObject.AddComponent<MenuLocalisation>().LanguagesTab = Languages;
            panel.gameObject.AddComponent<LocalisationController>().LanguagesTab = Languages;
            Label("SettingsTitle", t, "SETTINGS");

            var root = Obj("GameSettings", t);
            root.AddComponent<UIAudioController>();
            var game = root.AddComponent<GameSettingsMenu>();
            var gamePage = Page("GamePage", root.transform, "GamePageTitle", "GAME");
            var audioPage = Page("AudioPage", root.transform, "AudioPageTitle", "AUDIO");
            var videoPage = Page("VideoPage", root.transform, "VideoPageTitle", "VIDEO");
            Set(game, "gamePanel", gamePage.gameObject);
            Set(game, "audioPanel", audioPage.gameObject);
            Set(game, "videoPanel", videoPage.gameObject);

            // Game page.
            var p = gamePage.transform;
            var language = Row(p, "Language", "Language", out game.LanguageSettingsText, game.SetLanguage);
            Set(root.AddComponent<ArrowValueChangerLanguage>(), "LanguageChangerGO", language);
            Set(root.AddComponent<ArrowValueChangerUnits>(), "MyPanelGO", Row(p, "Units", "Speed units", out Text units, game.SwitchSpeedUnits));
            Set(game, "UnitsSwitchButtonText", units);
            var gamma = Row(p, "SteerGamma", "Steering sensitivity", out Text gammaText, game.SetSteerGamma);
            Set(root.AddComponent<ArrowValueChangerSteerGamma>(), "PanelGO", gamma);
            Set(game, "SteeringGammaText", gammaText);
            Reset(gamma, "SteerGammaReset", game.ResetSteeringGamma);
            var speed = Row(p, "SteerSpeed", "Steering speed", out Text speedText, game.SetSteerAngleSpeed);
            Set(root.AddComponent<ArrowValueChangerSteerAngleSpeed>(), "PanelGO", speed);
            Set(game, "SteeringLerpAngleForSecText", speedText);
            Reset(speed, "SteerSpeedReset", game.ResetSteerAngleSpeed);
            var back2 = Row(p, "SteerBackSpeed", "Steering return speed", out Text backText, game.SetSteerAngleSpeedBack);
            Set(root.AddComponent<ArrowValueChangerSteerAngleSpeedBack>(), "PanelGO", back2);
            Set(game, "SteeringLerpAngleForSecBackText", backText);
            Reset(back2, "SteerBackSpeedReset", game.ResetSteerAngleSpeedBack);
            Set(root.AddComponent<ArrowValueChangerScreenshake>(), "ScreenshakeGO", Row(p, "Screenshake", "Screen shake", out Text shake, game.SetScreenshakeFactor));
            Set(game, "ScreenshakeText", shake);
            Set(root.AddComponent<ArrowValueChangerVibration>(), "VibrationVolumeGO", Row(p, "Vibration", "Vibration", out game.VibrationSettingsText, game.SetVibrationFactor));
            game.WheelToggle = Switch(p, "Wheel", "No steering wheel", game.SetSteeringWheel);
            game.RacingLineToggle = Switch(p, "RacingLine", "Racing line arrows", game.SetRacingLineArrows);
            game.WindLineToggle = Switch(p, "Wind", "Wind effect", game.SetWindEffect);
            gamePage.FirstSelected = panel.FirstSelected = language;

            // Audio page: the volume rows step MenuAudioSettings on the same object.
            var sound = audioPage.gameObject.AddComponent<MenuAudioSettings>();
            var volume = audioPage.gameObject.AddComponent<ArrowValueChangerAudioVolume>();
            var master = Row(audioPage.transform, "MasterVolume", "Master volume", out Text masterText, sound.SetMasterVolume);
            var music = Row(audioPage.transform, "MusicVolume", "Music volume", out Text musicText, sound.SetSoundtrackVolume);
            Set(volume, "MasterVolumeGO", master);
            Set(volume, "MusicVolumeGO", music);
            Set(sound, "MasterVolumeText", masterText);
            Set(sound, "MusicVolumeText", musicText);
            audioPage.FirstSelected = master;

            // Video page: the FPS limit row is the one ArrowValueChangerVSync steps.
            var v = videoPage.transform;
            videoPage.gameObject.AddComponent<UIAudioController>();
            var video = videoPage.gameObject.AddComponent<GraphicsSettingsMenu>();
            video.resolutionDropdown = Choice(v, "Resolution", "Resolution", video.SetResolution);
            video.qualityDropdown = Choice(v, "Quality", "Quality", video.SetQuality);
            video.qualityDropdown.AddOptions(new List<string> { "Low", "Medium", "High" });
            var fps = Row(v, "FPSLimit", "FPS limit", out video.FPSlimitText, video.Set60FPSLock);
            Set(videoPage.gameObject.AddComponent<ArrowValueChangerVSync>(), "VSyncChangerGO", fps);
            video.fullscreenToggle = Switch(v, "Fullscreen", "Fullscreen", video.SetFullscreen);
            video.HudToggle = Switch(v, "Hud", "HUD", video.SetHud);
            videoPage.FirstSelected = video.resolutionDropdown.gameObject;
            Set(game, "videoUpperButton", Obj("VideoUpperButton", v));

            var controlsButton = PanelButton(t, "ControlsButton", "ControlsText", "Controls", controls, 14);
            Set(game, "ControlsButton", controlsButton);
            if (back != null)
            {
                PanelButton(t, "SettingsBackButton", "BackText", "Back", back, 15);
            }
            return game;
        }

        static PanelController Page(string name, Transform parent, string titleName, string title)
        {
            var page = Add<PanelController>(name, parent);
            Label(titleName, page.transform, title);
            return page;
        }

        // A selectable row (vertical navigation only, one under another) with its title, value text
        // and the mouse's arrows, which call step(false)/step(true).
        static GameObject Row(Transform page, string name, string title, out Text value, UnityAction<bool> step)
        {
            var row = Navigable<Button>(page, name + "Row");
            Label(name + "Title", row.transform, title);
            value = Label(name + "Value", row.transform, "");
            Arrow(row.transform, name + "Left", Step(row, step, false));
            Arrow(row.transform, name + "Right", Step(row, step, true));
            return row.gameObject;
        }

        // A click that calls step with its argument, kept as a scene keeps a call's argument, so a
        // copy of the page (the race's pause menu is part of the HUD prefab) steps its own settings.
        public sealed class StepCall : MonoBehaviour
        {
            public UnityEvent<bool> step = new UnityEvent<bool>();
            public bool up;

            public void Click()
            {
                step.Invoke(up);
            }
        }

        static UnityAction Step(Button row, UnityAction<bool> step, bool up)
        {
            var call = row.gameObject.AddComponent<StepCall>();
            call.step.AddListener(step);
            call.up = up;
            return call.Click;
        }

        static T Navigable<T>(Transform page, string name) where T : Selectable
        {
            int index = page.childCount;
            var s = Add<T>(name, page);
            s.navigation = new Navigation { mode = Navigation.Mode.Vertical };
            s.transform.localPosition = new Vector3(0, -40 * index, 0);
            return s;
        }

        static Button Arrow(Transform row, string name, UnityAction onClick)
        {
            var b = Add<Button>(name, row);
            b.navigation = new Navigation { mode = Navigation.Mode.None };
            b.onClick.AddListener(onClick);
            return b;
        }

        static void Reset(GameObject row, string name, UnityAction onClick)
        {
            Label("ResetText", Arrow(row.transform, name, onClick).transform, "Reset");
        }

        static Toggle Switch(Transform page, string name, string title, UnityAction<bool> changed)
        {
            var toggle = Navigable<Toggle>(page, name + "Toggle");
            Label(name + "Title", toggle.transform, title);
            toggle.onValueChanged.AddListener(changed);
            return toggle;
        }

        static Dropdown Choice(Transform page, string name, string title, UnityAction<int> changed)
        {
            var list = Navigable<Dropdown>(page, name + "Dropdown");
            Label(name + "Title", list.transform, title);
            list.captionText = Label(name + "Value", list.transform, "");
            list.onValueChanged.AddListener(changed);
            return list;
        }

        static GameObject PanelButton(Transform parent, string name, string textName, string text, UnityAction onClick, int slot)
        {
            var b = Navigable<Button>(parent, name);
            b.transform.localPosition = new Vector3(0, -40 * slot, 0);
            if (onClick != null)
            {
                b.onClick.AddListener(onClick);
            }
            Label(textName, b.transform, text);
            return b.gameObject;
        }
    }
}
