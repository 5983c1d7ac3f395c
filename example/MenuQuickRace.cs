// The host's part: the quick race panels of the main menu: the summary with its race, car and track
// cards (QuickRacePanelManager), the game mode panel (race card) and the track panel (track card),
// each a TrackDetailsPanelController whose rows ArrowValueChangerTrackDetails steps left and right.
using UnityEngine;
using UnityEngine.UI;
using static GameHost.Kit;
using static GameHost.MenuPanels;

namespace GameHost
{
    /// <summary>
    /// Builds the quick race summary panel and its two settings panels, fetching each panel by
    /// field name. The summary gets a QuickRacePanelManager, linked both ways with the menu, plus
    /// the race, car and track cards it fills; four car cards are prepared, one per player. The
    /// game mode and track panels each get their own TrackDetailsPanelController and
    /// ArrowValueChangerTrackDetails, both pointing back at the same manager. Each row on them is a
    /// Btn whose object the arrow stepper receives.
    /// </summary>
    public static class MenuQuickRace
    {
        public static void Build(MainMenuController menu)
        {
            var summary = Panel(menu, "QuickRace_Panel");
            // The manager is stored on the menu and given the menu back, so each can reach the
            // other.
            var cards = summary.gameObject.AddComponent<QuickRacePanelManager>();
            Set(menu, "quickRacePanelMan", cards);
            Set(cards, "mainMenu", menu);
            var t = summary.transform;
            // Four buttons at rows 0 to 3; selection starts on the first, Game mode.
            summary.FirstSelected = Btn("ButtonGameMode", t, "Game mode", menu.ButtonMenuQuickRace_Gamemode, 0).gameObject;
            Btn("ButtonTrack", t, "Track", menu.ButtonMenuQuickRace_Track, 1);
            Btn("ButtonCar", t, "Car", menu.ButtonMenuQuickRace_CarSelect, 2);
            Btn("ButtonStartRace", t, "Start race", menu.ButtonMenuQuickRace_StartRace, 3);

            var race = Obj("RaceCard", t).transform;
            Set(cards, "raceModeText", Label("RaceMode", race, ""));
            // ModeIcons creates a new icon pair on each call, so the summary and the game mode row
            // each own a separate TimeAttack and LastManStand pair.
            Set(cards, "raceModeIconTab", ModeIcons(race));
            Set(cards, "botsNumberText", Value("Bots", race, "Bots"));
            Set(cards, "difficultyLevelText", Value("BotSkill", race, "Bot skill"));
            Set(cards, "playersNumberText", Value("Players", race, "Players"));
            // Four car cards, P1 to P4, each with its own render camera and an empty transform
            // named CarPosition.
            var carCards = new QuickRacePanelManager.CarsCard[4];
            for (int i = 0; i < carCards.Length; i++)
            {
                var card = Obj("CarCard" + (i + 1), t);
                Label("Player", card.transform, "P" + (i + 1));
                carCards[i] = new QuickRacePanelManager.CarsCard
                {
                    panel = card,
                    carNameText = Label("CarName", card.transform, ""),
                    renderCam = Add<Camera>("RenderCamera", card.transform),
                    position = Obj("CarPosition", card.transform).transform,
                };
            }
            Set(cards, "playersCarsCards", carCards);
            var track = Obj("TrackCard", t).transform;
            Set(cards, "trackIcon", Add<Image>("TrackLayout", track));
            Set(cards, "trackNameText", Label("TrackName", track, ""));
            Set(cards, "variantNameText", Label("VariantName", track, ""));
            Set(cards, "lapsNumberText", Value("Laps", track, "Laps"));

            BuildRaceSettings(menu, cards);
            BuildTrackSettings(menu, cards);
        }

        static GameObject[] ModeIcons(Transform parent)
        {
            // The order matches MainMenuController.RaceModeNames: index 0 is time attack and index
            // 1 is last man standing.
            return new[] { Obj("TimeAttackIcon", parent), Obj("LastManStandIcon", parent) };
        }

        // The game mode panel: mode, players, bots and their skill, ghost; Submit confirms it.
        static void BuildRaceSettings(MainMenuController menu, QuickRacePanelManager cards)
        {
            var panel = Panel(menu, "QuickRace_GameMode_Panel");
            var t = panel.transform;
            // The controller and the stepper share this panel object and use the same
            // QuickRacePanelManager as the track panel.
            var card = panel.gameObject.AddComponent<TrackDetailsPanelController>();
            var rows = panel.gameObject.AddComponent<ArrowValueChangerTrackDetails>();
            Set(card, "quickRacePanelMan", cards);

            // Rows 0 to 3 hold mode, players, bots and bot skill. Their texts go to the panel
            // controller, and their objects go to the stepper at the end.
            var mode = Btn("RowRaceMode", t, "Mode", null, 0);
            Set(card, "changeRaceModeText", Label("Value", mode.transform, ""));
            Set(card, "changeRaceModeDescriptionsText", Label("Description", mode.transform, ""));
            Set(card, "raceModeIconTab", ModeIcons(mode.transform));
            var players = Btn("RowPlayers", t, "Players", null, 1);
            Set(card, "changePlayersText", Label("Value", players.transform, ""));
            var bots = Btn("RowBots", t, "Bots", null, 2);
            Set(card, "changeBotsText", Label("Value", bots.transform, ""));
            var skill = Btn("RowBotSkill", t, "Bot skill", null, 3);
            Set(card, "changeBotsSkillsLevelText", Label("Value", skill.transform, ""));
            var ghost = Add<Toggle>("GhostToggle", t);
            // y -160 is where Btn would put row 4, so the toggle sits directly under the bot skill
            // row.
            ghost.transform.localPosition = new Vector3(0f, -160f, 0f);
            Label("Text", ghost.transform, "Ghost");
            // Every change sends the toggle's new value straight to ButtonSetGhostmode, and the
            // same toggle is stored on the panel controller.
            ghost.onValueChanged.AddListener(menu.ButtonSetGhostmode);
            Set(card, "GhostModeToggle", ghost);

            panel.FirstSelected = mode.gameObject;
            // Submit on the ghost toggle switches it instead of confirming the panel.
            panel.IfObjectSelected = ghost.gameObject;
            Set(rows, "RacemodeIconsGO", mode.gameObject);
            Set(rows, "PlayersGO", players.gameObject);
            Set(rows, "AIOponentsGO", bots.gameObject);
            Set(rows, "DificultyGO", skill.gameObject);
        }

        // The track panel: track, variant (locked ones marked and refused), laps and the records.
        static void BuildTrackSettings(MainMenuController menu, QuickRacePanelManager cards)
        {
            var panel = Panel(menu, "QuickRace_Track_Panel");
            var t = panel.transform;
            var card = panel.gameObject.AddComponent<TrackDetailsPanelController>();
            var rows = panel.gameObject.AddComponent<ArrowValueChangerTrackDetails>();
            Set(card, "quickRacePanelMan", cards);

            // Track, Variant and Laps sit at rows 0 to 2. The lock signs inside their rows start
            // shown, while the demo variant sign starts hidden.
            var track = Btn("RowTrack", t, "Track", null, 0);
            Set(card, "changeTrackText", Label("Value", track.transform, ""));
            Set(card, "trackLockIcon", Sign("TrackLocked", track.transform, "LOCKED"));
            var variant = Btn("RowVariant", t, "Variant", null, 1);
            Set(card, "VariantArrowLeft", Sign("ArrowLeft", variant.transform, "<"));
            Set(card, "changeVariantText", Label("Value", variant.transform, ""));
            Set(card, "VariantArrowRight", Sign("ArrowRight", variant.transform, ">"));
            Set(card, "variantLockIcon", Sign("VariantLocked", variant.transform, "LOCKED"));
            Set(card, "DemoVariantLockedText", Sign("DemoVariantLocked", variant.transform, "Full game only", false));
            var laps = Btn("RowLaps", t, "Laps", null, 2);
            Set(card, "changeLapText", Label("Value", laps.transform, ""));

            // The description, layout image, postcard and record rows sit on the panel itself,
            // outside the three stepped rows.
            Set(card, "changeVariantDescriptionsText", Label("Description", t, ""));
            Set(card, "trackLayoutIcon", Add<Image>("TrackLayout", t));
            Set(card, "trackVariantPostcard", Add<Image>("Postcard", t));
            Set(card, "trackRecordText", Value("WorldRecord", t, "World record"));
            Set(card, "yourRecordText", Value("YourRecord", t, "Your record"));
            Set(card, "carRecordText", Value("CarRecord", t, "Car record"));
            Set(card, "optimalRecordText", Value("OptimalTime", t, "Optimal lap"));
            Set(card, "LeaderboardTipIcon", Sign("LeaderboardTip", t, "[L] Leaderboard"));
            Set(card, "LeaderboardTipIcon2", Obj("LeaderboardTipIcon", t));
            // A locked track and a locked variant each have their own warning animator.
            Set(card, "lockedTrackWarningAnim", Add<Animator>("TrackLockedWarning", t));
            Set(card, "lockedVariantWarningAnim", Add<Animator>("VariantLockedWarning", t));

            // Selection starts on the Track row.
            panel.FirstSelected = track.gameObject;
            Set(rows, "TrackIconsGO", track.gameObject);
            Set(rows, "VariantIconsGO", variant.gameObject);
            Set(rows, "LapsGO", laps.gameObject);
        }
    }
}
