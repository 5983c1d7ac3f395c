// The host's part: the leaderboard table (LeaderboardMain, its rows and its ArrowValueChangerLeaderboards)
// under the main menu's LeaderboardsPanel and under the race score board's LeaderboardPanel.
using UnityEngine;
using UnityEngine.UI;
using static GameHost.Kit;

namespace GameHost
{
    public static class Leaderboards
    {
        // One row a record that PlayfabHighscoreUtility asks for around the player. The view
        // changer's arrows are locked in the game; the table's own UISetGlobal/UISetGlobalByCar are
        // the scene's buttons ("LeaderboardGlobal", "LeaderboardByCar").
        public static LeaderboardMain Build(Transform parent, bool isMainMenu)
        {
            var table = Add<LeaderboardMain>("Leaderboard", parent);
            table.IsMainMenu = isMainMenu;
            int rows = PlayfabHighscoreUtility.VisibleRecords;
            table.Numbers = new Text[rows];
            table.DriverName = new Text[rows];
            table.CarName = new Text[rows];
            table.BestTime = new Text[rows];
            table.Tiles = new Image[rows];
            table.PlayerBG = new Image[rows];
            for (int i = 0; i < rows; i++)
            {
                table.Tiles[i] = Add<Image>("Row" + (i + 1), table.transform);
                var row = table.Tiles[i].transform;
                table.PlayerBG[i] = Add<Image>("PlayerBG", row);
                table.Numbers[i] = Label("Number", row, "");
                table.DriverName[i] = Label("Driver", row, "");
                table.CarName[i] = Label("Car", row, "");
                table.BestTime[i] = Label("BestLap", row, "");
            }
            Set(table, "debugText", Label("DebugText", table.transform, ""));

            var changer = Add<ArrowValueChangerLeaderboards>("LeaderboardChanger", table.transform);
            Set(changer, "LeaderboardChangerGO", changer.gameObject);
            Set(changer, "leftArrow", Obj("LeftArrow", changer.transform));
            Set(changer, "rightArrow", Obj("RightArrow", changer.transform));
            Add<Button>("LeaderboardGlobal", changer.transform).onClick.AddListener(table.UISetGlobal);
            Add<Button>("LeaderboardByCar", changer.transform).onClick.AddListener(table.UISetGlobalByCar);
            return table;
        }
    }
}
