// The host's part: the race's commands. `race` starts a race as the menu starts one - the selections
// the menu's race panels leave in LevelParameters, then MainMenuController.PlayScene:
//   race MODE LAPS BOTS [PLAYERS] [ghost] [Easy|Medium|Hard] [VARIANT] [carN]
// (MODE: TimeAttackMode, LastManStand; VARIANT: Beach_A ...), then `press Submit` on the loading
// screen's start button; `race gp N` and `race challenge N` start that Grand Prix race or challenge
// (`race challenge N demo`: that challenge run in the AutoDemo mode, as the editor sets a race
// condition's GameMode; the row gets its own mode back once the race has taken it).
// `pad plug PLAYER [xbox|ps4]` and `pad pull PLAYER` plug a pad into a player's hands or pull it.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace GameHost
{
    public static class RaceStart
    {
        public static void QuickRace(LevelParameters.RaceModeEnum mode, int laps, int bots, int players = 1, bool ghost = false,
            LevelParameters.BotSkillsLevelEnum skill = LevelParameters.BotSkillsLevelEnum.Medium,
            SceneManagment.VariantsEnum variant = SceneManagment.VariantsEnum.Beach_A, int car = 2)
        {
            LevelParameters.SelectedGameplayMode = LevelParameters.GameplayModeEnum.QuickRace;
            LevelParameters.SelectedRaceMode = mode;
            LevelParameters.SelectedLapsNr = laps;
            LevelParameters.SelectedBotsNr = bots;
            LevelParameters.SelectedBotSkillsLevel = skill;
            LevelParameters.SelectedPlayers = players;
            LevelParameters.isSplitscreen = players > 1;
            LevelParameters.isGhost = ghost;
            SelectVariant((int)variant);
            for (int i = 0; i < players; i++)
            {
                LevelParameters.NearestRace_CarsTuningTab[i].CarPrefab = (car + 5 * i) % Prefabs.CarNames.Length;
            }
            Play();
        }

        // A Grand Prix race or a challenge: the menu selects its variant (the GP board's camera
        // stands on the race); PlayScene takes laps, bots and mode from the race's conditions.
        public static void ConditionRace(LevelParameters.GameplayModeEnum gameplay, int index, bool demo = false)
        {
            LevelParameters.SelectedGameplayMode = gameplay;
            var races = gameplay == LevelParameters.GameplayModeEnum.GranPrix ? SceneManagment.instance.GrandPrix_RaceContionTab : SceneManagment.instance.Challange_RaceContionTab;
            var mode = races[index].GameMode;
            if (demo)
            {
                races[index].GameMode = LevelParameters.RaceModeEnum.AutoDemo;
            }
            LevelParameters.LastSelectedChallangeIndex = gameplay == LevelParameters.GameplayModeEnum.Challange ? index : 0;
            SelectVariant((int)races[index].My_Variant);
            var board = UnityEngine.Object.FindObjectOfType<MenuCameraSwitch>();
            board.currentNr = index;
            Play();
            // PlayScene has taken the mode; the row keeps its own for the next start of that race.
            races[index].GameMode = mode;
        }

        static void SelectVariant(int variant)
        {
            LevelParameters.LastSelected_My_GlobalVariantID = variant;
            LevelParameters.LastSelectedTrackIndex = SceneManagment.instance.GlobalTrackVariants[variant].Track_ID;
            LevelParameters.LastSelectedVariantIndex = SceneManagment.instance.GlobalTrackVariants[variant].Variant_ID;
        }

        static void Play()
        {
            GameObject.Find("___MenuCanvas").GetComponent<MainMenuController>().PlayScene();
            Host.Run(0.2f);
        }

        static readonly Guid XboxPad = Guid.Parse("d74a350e-fe8b-4e9e-bbcd-efff16d34115"), OtherPad = Guid.Parse("00000000-0000-0000-0000-0000000000a1");

        public static Rewired.Joystick Plug(int player, bool xbox = true)
        {
            return Rewired.RewiredHost.PlugJoystick(player, xbox ? XboxPad : OtherPad, xbox ? "Xbox pad" : "Pad");
        }

        public static void Pull(int player)
        {
            Rewired.RewiredHost.PullJoystick(Rewired.ReInput.players.GetPlayer(player).controllers.Joysticks[0]);
        }

        // The `race` and `pad` commands; false when the words are neither.
        public static bool Execute(string[] w, TextWriter output)
        {
            if (w.Length >= 3 && w[0] == "pad")
            {
                int player = Int(w[2]);
                if (w[1] == "plug")
                {
                    output.WriteLine("Plugged " + Plug(player, w.Length < 4 || w[3] != "ps4").name + " into player " + player);
                }
                else
                {
                    Pull(player);
                    output.WriteLine("Pulled player " + player + "'s pad");
                }
                Host.Step();
                return true;
            }
            if (w.Length < 3 || w[0] != "race")
            {
                return false;
            }
            if (w[1] == "gp" || w[1] == "challenge")
            {
                var gameplay = w[1] == "gp" ? LevelParameters.GameplayModeEnum.GranPrix : LevelParameters.GameplayModeEnum.Challange;
                ConditionRace(gameplay, Int(w[2]), w.Length > 3 && w[3] == "demo");
                output.WriteLine("Loading " + (SceneManagment.VariantsEnum)LevelParameters.LastSelected_My_GlobalVariantID + " (" + gameplay + " race " + w[2] + ": "
                    + LevelParameters.SelectedRaceMode + ", " + LevelParameters.SelectedLapsNr + " laps, " + LevelParameters.SelectedBotsNr + " bots)");
                return true;
            }
            var mode = (LevelParameters.RaceModeEnum)Enum.Parse(typeof(LevelParameters.RaceModeEnum), w[1], true);
            int players = 1, car = 2;
            bool ghost = false;
            var skill = LevelParameters.BotSkillsLevelEnum.Medium;
            var variant = SceneManagment.VariantsEnum.Beach_A;
            for (int i = 4; i < w.Length; i++)
            {
                if (int.TryParse(w[i], out int n)) players = n;
                else if (w[i] == "ghost") ghost = true;
                else if (w[i].StartsWith("car")) car = Int(w[i].Substring(3));
                else if (Enum.TryParse(w[i], true, out LevelParameters.BotSkillsLevelEnum s)) skill = s;
                else variant = (SceneManagment.VariantsEnum)Enum.Parse(typeof(SceneManagment.VariantsEnum), w[i], true);
            }
            QuickRace(mode, Int(w[2]), Int(w[3]), players, ghost, skill, variant, car);
            output.WriteLine("Loading " + variant + " (" + mode + ", " + w[2] + " laps, " + w[3] + " bots " + skill + ", " + players + " player(s)" + (ghost ? ", ghost" : "") + ")");
            return true;
        }

        static int Int(string s) => int.Parse(s, CultureInfo.InvariantCulture);
    }
}
