// The host's part: the main menu's garage: the car select panel that MenuCameraScript fills (the
// showroom's cars, their names and stats, the arrows), the tuning panel (VisualTuningPanelController with its
// slot, part and colour rows) and the "player N chooses" overlay.
using System.Linq;
using Assets.SimpleLocalization;
using UnityEngine;
using static GameHost.Kit;
using static GameHost.MenuPanels;

namespace GameHost
{
    /// <summary>
    /// Wires the showroom into the car browser and fills the car select and tuning panels, which
    /// MainMenuScene.Build has already created. The browser gets the showroom place transforms with
    /// an identity index map, localised car names and one caption-and-value pair per stat. The
    /// tuning panel gets its three arrow-stepped rows, colour swatches, wallet texts and Ready
    /// button. The player overlay is finished as a prefab and stored on the menu.
    /// </summary>
    public static class MenuGarage
    {
        public static void Build(MainMenuController menu, MenuCameraScript browser, string[] slotNames)
        {
            var select = Panel(menu, "carSelectPanel").transform;
            Label("CarSelectTitle", select, "Choose your car");
            // menuQuickRaceCarsTab holds the showroom places, so carsTab is their transforms in
            // car id order, and CarGarageIndexes maps each position to itself: with four places it
            // is {0, 1, 2, 3}.
            browser.carsTab = menu.menuQuickRaceCarsTab.Select(c => c.transform).ToArray();
            browser.CarGarageIndexes = Enumerable.Range(0, browser.carsTab.Length).ToArray();
            var names = Obj("CarNames", select).transform;
            // One label per CarNames key, localised once at build time; the index i only goes into
            // the object name, as in CarName_0.
            browser.carNamesTab = menu.CarNames.Select((key, i) => Label("CarName_" + i, names, LocalizationManager.Localize(key)).transform).ToArray();
            browser.CarIndex = Label("CarIndex", select, "");
            // Either side of the car's name an arrow for the mouse: a click steps the showroom and
            // pulses the arrow (UIText).
            menu.carSelectLeftArrow = Arrow("CarArrowLeft", select, "<", browser.MoveLeft);
            menu.carSelectRightArrow = Arrow("CarArrowRight", select, ">", browser.MoveRight);
            // Stat returns the value text and passes the caption object out: "Top speed" gives the
            // caption TopspeedLabel and the value text Topspeed.
            browser.CountryText = Stat(select, "Country", out browser.CountryLabelText);
            browser.PowerText = Stat(select, "Power", out browser.PowerLabelText);
            browser.WeightText = Stat(select, "Weight", out browser.WeightLabelText);
            browser.DriveText = Stat(select, "Drive", out browser.DriveLabelText);
            browser.VmaxText = Stat(select, "Top speed", out browser.VmaxLabelText);
            browser.DistanceText = Stat(select, "Distance", out browser.DistanceLabelText);
            browser.RacesText = Stat(select, "Races", out browser.RacesLabelText);
            browser.PodiumsText = Stat(select, "Podiums", out browser.PodiumsLabelText);
            browser.LockerIcon = Sign("CarLocked", select, "LOCKED - win it in the Grand Prix");
            browser.LockedInDemo = Sign("CarLockedInDemo", select, "Full game only");

            var tuning = menu.VisualTuningPanel;
            var t = tuning.transform;
            tuning.AudioController = menu.AudioController;
            // One translation key per slot name, in Prefabs.SlotNames order, each prefixed with
            // MainMenu.TuningSlot.
            Set(tuning, "slotTranslationKeysTab", slotNames.Select(s => "MainMenu.TuningSlot." + s).ToArray());
            var rows = tuning.gameObject.AddComponent<ArrowValueChangerTuningSlots>();
            // The Slot, Part and Colour rows sit at rows 0 to 2 with no click handler. The texts
            // inside them go to the tuning panel, and ArrowValueChangerTuningSlots gets the three
            // row objects at the end.
            var slot = Btn("RowSlot", t, "Slot", null, 0);
            Set(tuning, "slotName", Label("Value", slot.transform, ""));
            Set(tuning, "slotIndex", Label("Index", slot.transform, ""));
            var part = Btn("RowPart", t, "Part", null, 1);
            Set(tuning, "partName", Label("Value", part.transform, ""));
            Set(tuning, "partIndex", Label("Index", part.transform, ""));
            Set(tuning, "partPrice", Label("Price", part.transform, ""));
            var color = Btn("RowColor", t, "Colour", null, 2);
            // One swatch per LevelParameters.MaxCarColors, with zero-based names and one-based
            // captions: c = 0 is Swatch0 showing "Colour 1".
            var swatches = new GameObject[LevelParameters.MaxCarColors];
            for (int c = 0; c < swatches.Length; c++)
            {
                swatches[c] = Sign("Swatch" + c, color.transform, "Colour " + (c + 1));
            }
            var switcher = color.gameObject.AddComponent<UI_Tuning_ColorSwitchPanel>();
            Set(switcher, "colorSwatches", swatches);
            Set(tuning, "colorSwitcher", switcher);
            Set(tuning, "ColorsPanel", color.gameObject);
            // Ready sits at row 3 and uses the menu's ButtonSelectCar handler, so confirming the
            // tuning panel confirms the car choice.
            Btn("ButtonReady", t, "Ready", menu.ButtonSelectCar, 3);
            Set(tuning, "walletValue", Value("Wallet", t, "Wallet"));
            Set(tuning, "walletBuyFxAnim", Add<Animator>("WalletBuyFx", t));
            Set(tuning, "walletCantBuyFxAnim", Add<Animator>("WalletCantBuyFx", t));
            Set(tuning, "MultiNoSavePanel", Sign("MultiNoSave", t, "Split screen: bought from the race budget, not saved"));
            // The PanelController that MainMenuScene.Panel created for this panel starts selection
            // on the Slot row.
            tuning.GetComponent<PanelController>().FirstSelected = slot.gameObject;
            Set(rows, "TuningPanelSlots", slot.gameObject);
            Set(rows, "TuningPanelParts", part.gameObject);
            Set(rows, "TuningPanelColor", color.gameObject);

            // Instantiated when the next player's turn to choose begins.
            var overlay = Add<UI_FX_PlayerChosenOverlay>("PlayerChosenOverlay");
            Set(overlay, "playerText", Label("PlayerText", overlay.transform, ""));
            Deserialise(overlay.gameObject);
            // The overlay is built at the scene root, deserialised and made a prefab before the
            // menu keeps it.
            Host.MakePrefab(overlay.gameObject);
            Set(menu, "fx_playerChosenOverlay", overlay);
        }

        static UIText Arrow(string name, Transform panel, string text, UnityEngine.Events.UnityAction step)
        {
            var button = UIButton(name, panel, null, step);
            // Navigation None keeps pad and keyboard navigation off the arrow buttons, so they are
            // reached only by clicking.
            button.navigation = new UnityEngine.UI.Navigation { mode = UnityEngine.UI.Navigation.Mode.None };
            var arrow = Label("Arrow", button.transform, text).gameObject.AddComponent<UIText>();
            Set(arrow, "minScale", 0.8f);
            Set(arrow, "maxScale", 1.2f);
            Set(arrow, "effectDuration", 0.5f);
            // Each click also pulses the arrow label between the 0.8 and 1.2 scale limits set
            // above.
            button.onClick.AddListener(() => arrow.Pulse(0f));
            return arrow;
        }

        static UnityEngine.UI.Text Stat(Transform panel, string caption, out GameObject label)
        {
            // Spaces are dropped from the caption for both object names, while the shown caption
            // text keeps them.
            label = Label(caption.Replace(" ", "") + "Label", panel, caption).gameObject;
            return Label(caption.Replace(" ", ""), panel, "");
        }
    }
}
