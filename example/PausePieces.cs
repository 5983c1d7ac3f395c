// The host's part: what the race's pause menu and photo mode hold besides their own panels
// (TrackScenes.BuildPauseMenu): the pause menu's settings and photo mode buttons with the settings
// pages, the photo mode's panels and labels, and the free camera's rigidbody (it flies by velocity,
// without gravity).
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameHost.Kit;

namespace GameHost
{
    public static class PausePieces
    {
        public static void Build(PauseMenuController pause, PhotoModeManager photo)
        {
            var main = Get<PanelController>(pause, "mainPanel");
            Set(pause, "photoModeButton", ButtonIn(main.transform, "PhotoModeButton", "Photo mode", pause.PhotoModeButton));
            ButtonIn(main.transform, "SettingsButton", "Settings", pause.SettingsButton);
            SettingsPages.Build(Get<PanelController>(pause, "settingsPanel"), pause.MapingControllsButton, pause.BackToSettingsButton);

            var panel = Get<GameObject>(photo, "photomodePanel").transform;
            var photoMain = Add<PanelController>("PhotoMainPanel", panel);
            Label("PhotoModeTitle", photoMain.transform, "PHOTO MODE");
            Set(photo, "UnfreezeButtonText", new[] { Label("FreezeText", ButtonIn(photoMain.transform, "FreezeButton", null, null).transform, "freeze") });
            Set(photo, "FastModeButtonText", new[] { Label("FastModeText", ButtonIn(photoMain.transform, "FastModeButton", null, null).transform, "") });
            var quit = Add<PanelController>("PhotoQuitPanel", panel, false);
            Label("QuitPhotoModeText", quit.transform, "Quit photo mode?");
            quit.FirstSelected = ButtonIn(quit.transform, "QuitYesButton", "Yes", photo.QuitPhotomode_Yes_Button).gameObject;
            ButtonIn(quit.transform, "QuitNoButton", "No", photo.QuitPhotomode_No_Button);
            Set(photo, "MainPanel", photoMain);
            Set(photo, "QuitPanel", quit);

            var fly = photo.GetComponentInChildren<FreeFlyCamera>(true);
            var body = fly.gameObject.AddComponent<Rigidbody>();
            body.useGravity = false;
            Set(fly, "RB", body);
            Set(fly, "photoMode", photo);
        }

        static Button ButtonIn(Transform parent, string name, string text, UnityAction onClick)
        {
            return UIButton(name, parent, text, onClick, name.Replace("Button", "Text"));
        }
    }
}
