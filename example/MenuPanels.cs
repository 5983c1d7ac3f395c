// The host's part: the main menu's navigation panels (start, main, quit, credits, popups), the input
// legend, and the UI pieces the menu builders share: buttons wired as the scene wires them.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using static GameHost.Kit;

namespace GameHost
{
    /// <summary>
    /// Holds the UI helpers shared by the menu builders, and builds the simple navigation panels.
    /// Btn stacks buttons 40 units apart, and Value and Sign make labelled groups. Panel fetches a
    /// panel that MainMenuScene.Panel already stored in a MainMenuController field, so Build here
    /// only fills panels and never creates them. The input legend gets one sign per device type,
    /// and every one of them is created active.
    /// </summary>
    public static class MenuPanels
    {
        // A button in its panel's column (row 0 on top, so Vertical moves between the rows).
        public static Button Btn(string name, Transform parent, string text, UnityAction onClick, int row)
        {
            var button = UIButton(name, parent, text, onClick);
            // Rows go down by 40 local units: row 0 sits at y 0 and row 3 at y -120.
            button.transform.localPosition = new Vector3(0f, -40f * row, 0f);
            return button;
        }

        // A caption and the text the code writes its value into.
        public static Text Value(string name, Transform parent, string caption)
        {
            var row = Obj(name, parent);
            Label("Caption", row.transform, caption);
            // Caption and value are children of a row object with the given name; only the value
            // Text is returned, for the caller to store.
            return Label("Value", row.transform, "");
        }

        public static GameObject Sign(string name, Transform parent, string text, bool active = true)
        {
            // The text sits on a child named Text, and active applies to the whole sign object.
            var sign = Obj(name, parent, active);
            Label("Text", sign.transform, text);
            return sign;
        }

        public static PanelController Panel(MainMenuController menu, string field)
        {
            // Reads the named MainMenuController field, so MainMenuScene.Panel must have
            // registered the panel under that field first.
            return Get<PanelController>(menu, field);
        }

        public static void Build(MainMenuController menu)
        {
            var start = Panel(menu, "playAtStartPanel");
            // The Start button is the press-start panel's first selection and calls the menu's
            // ButtonPressToStart.
            start.FirstSelected = Btn("ButtonPressStart", start.transform, "Start", menu.ButtonPressToStart, 1).gameObject;

            var quit = Panel(menu, "quitPanel");
            var main = Panel(menu, "mainPanel").transform;
            main.GetComponent<PanelController>().FirstSelected = Btn("ButtonQuickRace", main, "Quick race", menu.ButtonMenuQuickRace, 0).gameObject;
            Btn("ButtonGrandPrix", main, "Grand Prix", menu.ButtonMenuGrandPrix, 1);
            Btn("ButtonChallenges", main, "Challenges", menu.ButtonMenuChallange, 2);
            Btn("ButtonLeaderboards", main, "Leaderboards", menu.ButtonLeaderboards, 3);
            Btn("ButtonSettings", main, "Settings", menu.SettingsButton, 4);
            Btn("ButtonCredits", main, "Credits", menu.ButtonCredits, 5);
            // Quit goes through ButtonSwitchToNextPanel, with the quit panel captured by the
            // lambda, so the quit panel is opened the same way as any next panel.
            Btn("ButtonQuit", main, "Quit", () => menu.ButtonSwitchToNextPanel(quit), 6);

            Label("QuitQuestion", quit.transform, "Quit the game?");
            // No is the first selection, so an immediate Submit on the quit panel calls
            // SwitchToPrevPanel; only choosing Yes reaches ExitGame.
            quit.FirstSelected = Btn("ButtonQuitNo", quit.transform, "No", menu.SwitchToPrevPanel, 1).gameObject;
            Btn("ButtonQuitYes", quit.transform, "Yes", menu.ExitGame, 2);

            var credits = Panel(menu, "CreditsPanel").transform;
            Label("CreditsTitle", credits, "CREDITS");
            Label("CreditsLine1", credits, "Programming, design, art and music: the team");
            // Back on the credits panel uses SwitchToPrevPanel, the same handler as No on the quit
            // panel.
            credits.GetComponent<PanelController>().FirstSelected = Btn("ButtonCreditsBack", credits, "Back", menu.SwitchToPrevPanel, 2).gameObject;

            // These panels get only a fixed label; their objects and fields come from
            // MainMenuScene.Build.
            Label("LoadingText", Panel(menu, "LoadingPanel").transform, "Loading...");
            Label("GrandPrixTitle", Panel(menu, "GranPrix_MainPanel").transform, "GRAND PRIX");
            Label("ControllerPopupText", Panel(menu, "Splitscreen_ControllerPopup_Panel").transform, "Connect a controller for each extra player");
            Label("CongratulationsText", Panel(menu, "CongratulationsPanel").transform, "Congratulations! You won the Grand Prix!");
            Label("DemoThanksText", Panel(menu, "DemoThanksPanel").transform, "Thanks for playing the demo!");
            Label("DemoAvailableText", Panel(menu, "DemoAvailableInFullPanel").transform, "Available in the full game");

            // The legend of the device in use; InputLegendController shows the one that matches.
            var legend = Add<InputLegendController>("InputLegend", menu.transform);
            Set(legend, "KeyboardLegend", Sign("KeyboardLegend", legend.transform, "[Enter] Select   [Esc] Back   [Arrows] Change"));
            Set(legend, "XboxLegend", Sign("XboxLegend", legend.transform, "(A) Select   (B) Back   (D-pad) Change"));
            Set(legend, "PS4Legend", Sign("PS4Legend", legend.transform, "(X) Select   (O) Back   (D-pad) Change"));
            Set(legend, "SwitchLegend", Sign("SwitchLegend", legend.transform, "(A) Select   (B) Back   (Stick) Change"));
            Set(legend, "SwitchDoubleLegend", Sign("SwitchDoubleLegend", legend.transform, "(A) Select   (B) Back   (+Control Pad) Change"));
        }
    }
}
