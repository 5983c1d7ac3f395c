/*
 * Fills a fixed table of UI rows with leaderboard results fetched through PlayfabHighscoreUtility.
 * It shows either the full board for the selected global track variant or only the entries driven
 * with the current car. Row widgets live in parallel arrays indexed by table row;
 * UpdateScoreBoardLine writes their text and CleanTable resets their styling. Car names come from
 * GameState on a track scene or from MainMenuController in the menu, as chosen by IsMainMenu.
 * Enabling or disabling resets the table to a Loading or Offline placeholder, and Reset on any of
 * four Rewired players requests a fresh global board.
 */
using Assets.SimpleLocalization;
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LeaderboardMain : MonoBehaviour
{
    /// <summary>
    /// Minimum seconds between two Reset-triggered refreshes.
    /// </summary>
    private float InputCooldownTime = 0.3f;

    /// <summary>
    /// The row arrays are indexed with the same row number up to Numbers.Length, so each needs at
    /// least that many elements.
    /// </summary>
    public Text[] Numbers;
    public Text[] BestTime;
    public Text[] DriverName;
    public Text[] CarName;
    public Image[] Tiles;
    public Image[] PlayerBG;
    public GameState GameState;
    public MainMenuController MenuController;
    [SerializeField]
    public bool IsMainMenu;
    private bool isGlobal;
    private bool isCarGlobal;
    [SerializeField]
    private Text debugText;

    private Rewired.Player player;
    private Rewired.Player player2;
    private Rewired.Player player3;
    private Rewired.Player player4;

    /// <summary>
    /// Game time until which Reset presses are ignored.
    /// </summary>
    private float lastMove;

    private IReadOnlyList<LeaderboardEntry> currentLeaderboard;

    void Awake()
    {
        // Track scenes take GameState from the object named TrackLogic, while the menu takes
        // MainMenuController from a parent; either supplies CarNames indexed by a highscore's
        // CarPrefab.
        if (!IsMainMenu)
        {
            GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        }
        else
        {
            MenuController = GetComponentInParent<MainMenuController>();
        }
    }

    // Use this for initialization
    void Start()
    {
        isGlobal = false;
        isCarGlobal = false;
        // Players 0 to 3 are polled in Update so any controller can trigger a refresh.
        player = Rewired.ReInput.players.GetPlayer(0);
        player2 = Rewired.ReInput.players.GetPlayer(1);
        player3 = Rewired.ReInput.players.GetPlayer(2);
        player4 = Rewired.ReInput.players.GetPlayer(3);

    }

    private void OnEnable()
    {
        debugText.text = "";
        // Shows the placeholder right away, so rows from an earlier board are not visible while a
        // new one loads.
        CleanTableToLoadingState();
    }

    private void OnDisable() => CleanTableToLoadingState();

    void Update()
    {
        if (player.GetButtonDown("Reset") || player2.GetButtonDown("Reset") || player3.GetButtonDown("Reset") || player4.GetButtonDown("Reset"))
        {
            // activeInHierarchy keeps hidden tables from requesting, and the cooldown turns a
            // burst of presses within 0.3 s into one request.
            if (lastMove < Time.time && gameObject.activeInHierarchy)
            {
                lastMove = Time.time + InputCooldownTime;
                // Clearing first also undoes the bold and yellow styling, which the draw methods
                // set but never clear.
                CleanTableToLoadingState();
                // The placeholder goes in row 0's driver column; the empty car name blanks the
                // position and car, and 800000 exceeds the 6000 s limit, so the time is blank too.
                UpdateScoreBoardLine(0, 1, LocalizationManager.Localize("LoadingScreen.Loading..."), "", 800000);
                UISetGlobal();
            }
        }

        // While the session is not both logged in and networked and no net-check coroutine is
        // stored, the Offline placeholder is rewritten every frame, replacing any drawn board.
        if (!(PlayfabUserSession.ImLoginToPlayfab && PlayfabUserSession.ImNetworked))
        {
            if (PlayfabUserSession.instance.lastWorkingNetCheckAndGetLB_Coroutine == null)
            {
                CleanTableToLoadingState();
                UpdateScoreBoardLine(0, 1, "Offline", "", 800000);
            }
        }
    }

    /// <summary>
    /// Builds one debug message with a line per entry's position, name, time and car index.
    /// </summary>
    private void LogEntries(string header, IReadOnlyList<LeaderboardEntry> entries)
    {
        StringBuilder builder = new StringBuilder();
        builder.AppendLine(header);
        foreach (var entry in entries)
        {
            builder.AppendLine($"Entry {entry.Position} ({entry.DisplayName}): {entry.Highscore.Time} with car {entry.Highscore.CarPrefab}");
        }

        Debug.Log(builder);
    }

    private void DrawEntries(IReadOnlyList<LeaderboardEntry> entries)
    {
        // Looked up again if still null, because CarNames is read from it below.
        if (!IsMainMenu && GameState == null)
        {
            GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        }

        // Blanks every row first, so rows past the end of a shorter list keep no old text.
        for (int i = 0; i < Numbers.Length; i++)
        {
            UpdateScoreBoardLine(i, i + 1, "", "", 800000);
        }

        // A null list leaves the table blank, while an empty list shows the Loading or Offline
        // placeholder instead.
        if (entries == null)
        {
            return;
        }
        if (entries.Count == 0)
        {
            CleanTableToLoadingState();
            return;
        }

        // Only the first Numbers.Length entries are shown.
        for (int i = 0; i < Numbers.Length; i++)
        {
            if (i < entries.Count)
            {
                if (!IsMainMenu)
                {
                    // Position is passed as received and shown plus one; CarPrefab indexes
                    // CarNames directly.
                    UpdateScoreBoardLine(i, entries[i].Position, entries[i].DisplayName, GameState.CarNames[entries[i].Highscore.CarPrefab], entries[i].Highscore.Time);
                }
                else
                {
                    UpdateScoreBoardLine(i, entries[i].Position, entries[i].DisplayName, MenuController.CarNames[entries[i].Highscore.CarPrefab], entries[i].Highscore.Time);
                }
                // The local player's row turns bold and yellow with its background on; other rows
                // only have the background hidden and keep whatever style they had.
                if (entries[i].ItsMe)
                {
                    if (Numbers[i] != null)
                    {
                        Numbers[i].fontStyle = FontStyle.Bold;
                    }
                    if (BestTime[i] != null)
                    {
                        BestTime[i].fontStyle = FontStyle.Bold;
                    }
                    if (DriverName[i] != null)
                    {
                        DriverName[i].fontStyle = FontStyle.Bold;
                    }
                    if (CarName[i] != null)
                    {
                        CarName[i].fontStyle = FontStyle.Bold;
                    }
                    if (Numbers[i] != null)
                    {
                        Numbers[i].color = Color.yellow;
                    }
                    if (BestTime[i] != null)
                    {
                        BestTime[i].color = Color.yellow;
                    }
                    if (DriverName[i] != null)
                    {
                        DriverName[i].color = Color.yellow;
                    }
                    if (CarName[i] != null)
                    {
                        CarName[i].color = Color.yellow;
                    }
                    if (PlayerBG[i] != null)
                    {
                        PlayerBG[i].enabled = true;
                    }
                }
                else
                {
                    if (PlayerBG[i] != null)
                    {
                        PlayerBG[i].enabled = false;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Shows only entries whose car index equals carPrefabID, numbered by their order among the
    /// matches rather than by board position.
    /// </summary>
    private void DrawEntriesFiltredByCar(IReadOnlyList<LeaderboardEntry> entries, int carPrefabID)
    {
        if (!IsMainMenu && GameState == null)
        {
            GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        }
        for (int i = 0; i < Numbers.Length; i++)
        {
            UpdateScoreBoardLine(i, i + 1, "", "", 800000);
        }
        // Unlike DrawEntries, an empty list gets no placeholder and the table simply stays blank.
        if (entries == null)
        {
            return;
        }
        int counterPos = 1;
        for (int i = 0; i < entries.Count; i++)
        {
            if (entries[i].Highscore.CarPrefab == carPrefabID)
            {
                // Example: the third matching entry has counterPos 3, so it goes to row 2 and is
                // passed position 2, which displays as 3.
                int row = counterPos - 1;
                if (row >= Numbers.Length)
                {
                    break;
                }

                if (!IsMainMenu)
                {
                    UpdateScoreBoardLine(row, row, entries[i].DisplayName, GameState.CarNames[entries[i].Highscore.CarPrefab], entries[i].Highscore.Time);
                }
                else
                {
                    UpdateScoreBoardLine(row, row, entries[i].DisplayName, MenuController.CarNames[entries[i].Highscore.CarPrefab], entries[i].Highscore.Time);
                }
                if (entries[i].ItsMe)
                {

                    Numbers[row].fontStyle = FontStyle.Bold;
                    BestTime[row].fontStyle = FontStyle.Bold;
                    DriverName[row].fontStyle = FontStyle.Bold;
                    CarName[row].fontStyle = FontStyle.Bold;
                    Numbers[row].color = Color.yellow;
                    BestTime[row].color = Color.yellow;
                    DriverName[row].color = Color.yellow;
                    CarName[row].color = Color.yellow;
                    PlayerBG[row].enabled = true;

                }
                else
                {
                    PlayerBG[row].enabled = false;
                }
                counterPos++;
            }
        }
    }

    public void UISetGlobal()
    {
        isGlobal = true;
        isCarGlobal = false;
        // The board is chosen by the last selected global variant and by whether the mode is
        // Challange, and the callback draws whatever list arrives.
        PlayfabHighscoreUtility.TryToUpdateLeaderboard(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Track_ID, SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].Variant_ID, LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange, IsMainMenu, list => DrawEntries(list));
    }

    public void UISetGlobalByCar()
    {
        isGlobal = false;
        isCarGlobal = true;
        // The callback reads the first tuning tab entry's car when the list arrives, not when the
        // request is made.
        PlayfabHighscoreUtility.TryToUpdateLeaderboard(LevelParameters.LastSelectedTrackIndex, LevelParameters.LastSelectedVariantIndex, LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.Challange, IsMainMenu, list => DrawEntriesFiltredByCar(list, LevelParameters.NearestRace_CarsTuningTab[0].CarPrefab));
    }

    public void UpdateScoreBoardLine(int posOnTab, int positionInLB, string driverName, string carName, float bestLapTime)
    {
        if (Numbers[posOnTab] != null)
        {
            // An empty car name marks a placeholder or blank row, so the position number is left
            // empty.
            if (carName != "")
            {
                Numbers[posOnTab].text = (positionInLB + 1).ToString(); // leaderboard positions start at zero
            }
            else
            {
                Numbers[posOnTab].text = "";
            }
        }
        if (DriverName[posOnTab] != null)
        {
            DriverName[posOnTab].text = driverName;
        }
        if (CarName[posOnTab] != null)
        {
            if (carName != "")
            {
                CarName[posOnTab].text = LocalizationManager.Localize(carName);
            }
            else
            {
                CarName[posOnTab].text = "";
            }
        }
        if (BestTime[posOnTab] != null)
        {
            // Times of 6000 s or more count as no time; callers pass 800000 for blank rows.
            if (bestLapTime < 6000)
            {
                BestTime[posOnTab].text = FloatToTime(bestLapTime);
            }
            else
            {
                BestTime[posOnTab].text = "";
            }
        }
    }

    /// <summary>
    /// Moves the highlight to row pos by hiding every other row's background.
    /// </summary>
    private void SetPlayerScoreLine(LeaderboardEntry e, int pos)
    {
        for (int i = 0; i < PlayerBG.Length; i++)
        {
            PlayerBG[i].enabled = false;
        }
        PlayerBG[pos].enabled = true;
    }

    /// <summary>
    /// The same call shows Offline or Loading depending on the current login and network state.
    /// </summary>
    public void CleanTableToLoadingState()
    {
        CleanTable();
        if (!(PlayfabUserSession.ImLoginToPlayfab && PlayfabUserSession.ImNetworked))
        {
            UpdateScoreBoardLine(0, 1, "Offline", "", 800000);
        }
        else
        {
            UpdateScoreBoardLine(0, 1, LocalizationManager.Localize("LoadingScreen.Loading..."), "", 800000);
        }
    }

    /// <summary>
    /// This is the only place that returns row styling to normal weight and white.
    /// </summary>
    public void CleanTable()
    {
        for (int i = 0; i < Numbers.Length; i++)
        {
            UpdateScoreBoardLine(i, i + 1, "", "", 800000);
            if (PlayerBG[i] != null)
            {
                PlayerBG[i].enabled = false;
            }

            Numbers[i].fontStyle = FontStyle.Normal;
            BestTime[i].fontStyle = FontStyle.Normal;
            DriverName[i].fontStyle = FontStyle.Normal;
            CarName[i].fontStyle = FontStyle.Normal;
            Numbers[i].color = Color.white;
            BestTime[i].color = Color.white;
            DriverName[i].color = Color.white;
            CarName[i].color = Color.white;
        }
    }

    /// <summary>
    /// Example: 125.5 gives 02:05:500; minutes are not wrapped at 60.
    /// </summary>
    public string FloatToTime(float toConvert)
    {
        return string.Format("{0:00}:{1:00}:{2:000}", Mathf.Floor(toConvert / 60), (Mathf.Floor(toConvert) % 60), Mathf.Floor(toConvert * 1000 % 1000));
    }

}
