/*
 * Drives one player's race HUD from calls made by the race. The update methods rewrite their texts
 * on each call, and the Show methods switch a notice on and start a coroutine that switches it off
 * after noticeTime seconds. Each notice keeps its own Coroutine field, so a repeated call stops
 * the running timer and starts a new one. Laps and cars in race come from the GameState found in
 * Awake, and all times are formatted by that state's scoreboard.
 */
using System.Collections;
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A player's race HUD: speed, lap timer and laps, race position, the hints and notices of the
/// race and the result at the finish. Lap and sector notices hide again after noticeTime seconds.
/// </summary>
public class CarHudController : MonoBehaviour
{
    public MiniMap Minimap;
    public JoystickDisconnectedPanelController joystickDisconnected;
    public int MyPlayerID;

    [Header("Race panel (shown unless the HUD setup is Clean)")]
    [SerializeField] private GameObject racePanel;
    [SerializeField] private Text speedText;
    [SerializeField] private Text speedUnitsText;
    [SerializeField] private Text lapTimerText;
    [SerializeField] private Text bestLapTimerText;
    [SerializeField] private Text lapsText;
    [SerializeField] private Text positionText;
    [SerializeField] private Text carsInRaceText;
    [SerializeField] private GameObject rpmOutline;
    [SerializeField] private GameObject wrongWay;

    [Header("Notices")]
    [SerializeField] private Text playerIDText;
    [SerializeField] private Text checkpointTimeText;
    [SerializeField] private Text metaTimeText;
    // The two labels sit under metaTimeText, so they hide with it.
    [SerializeField] private GameObject metaLapLabel;
    [SerializeField] private GameObject metaSectorLabel;
    [SerializeField] private Text eliminatedCarText;
    [SerializeField] private GameObject bestLapNotice;
    [SerializeField] private GameObject finalLapNotice;
    [SerializeField] private GameObject resetingHint;
    [SerializeField] private float noticeTime = 3f;
    [SerializeField] private Color betterTimeColor = Color.green;
    [SerializeField] private Color worseTimeColor = Color.red;
    [SerializeField] private Color firstTimeColor = Color.white;

    /// <summary>
    /// In DisplayTutorialOnHud order: gas, line, collectible, brake, camera change, reset,
    /// handbrake.
    /// </summary>
    [SerializeField] private GameObject[] tutorials = new GameObject[7];

    [Header("Finish")]
    [SerializeField] private GameObject victoryPanel;
    [SerializeField] private Text victoryPositionText;
    [SerializeField] private Text victoryNameText;
    [SerializeField] private Text victoryTimeText;
    [SerializeField] private GameObject victoryEliminated;
    [SerializeField] private GameObject quitRaceMultiPanel;

    /// <summary>
    /// Found on the object named TrackLogic in Awake, so it is set before Start reads CarsInRace
    /// and MaxLaps.
    /// </summary>
    private GameState gameState;
    /// <summary>
    /// There is one handle per notice. The stored handle is stopped before a new one is stored, so
    /// notices never share a timer.
    /// </summary>
    private Coroutine checkpointRoutine;
    private Coroutine metaRoutine;
    private Coroutine eliminatedRoutine;
    private Coroutine bestLapRoutine;
    private Coroutine finalLapRoutine;
    private Coroutine resetingRoutine;

    private void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
    }

    private void Start()
    {
        // The value 1 means mph, and UpdateSpedometer makes the same test; any other value shows
        // km/h.
        speedUnitsText.text = LevelParameters.SelectedSpeedType == 1 ? "mph" : "km/h";
        UpdatePlayerLaps(1);
        UpdateCarsInRaceText(gameState.CarsInRace);
        UpdateBestLapTimerText(100000f);
    }

    public void RegisterCarCamera(CarCameraController carCamera)
    {
        // The HUD canvas takes this car's camera as its worldCamera.
        GetComponent<Canvas>().worldCamera = carCamera.Camera;
    }

    public void SetHudSettup(LevelParameters.HudSetupEnum value)
    {
        // Every setup except Clean shows the race panel.
        racePanel.SetActive(value != LevelParameters.HudSetupEnum.Clean);
    }

    public void ShowPlayerID()
    {
        // MyPlayerID counts from 0, so player 0 reads "P1".
        playerIDText.text = "P" + (MyPlayerID + 1);
        playerIDText.gameObject.SetActive(true);
    }

    public void HideTimer()
    {
        lapTimerText.gameObject.SetActive(false);
    }

    /// <summary>
    /// speed is the car's speed in m/s as CarController scales it; shown in km/h, or in mph when
    /// chosen (1.6 km to the mile, as the menu counts).
    /// </summary>
    public void UpdateSpedometer(float speed)
    {
        // For example, 25 m/s gives 90 km/h and shows 90; in mph it is 90 / 1.6 = 56.25, rounded
        // to 56.
        float kmh = speed * 3.6f;
        speedText.text = Mathf.RoundToInt(LevelParameters.SelectedSpeedType == 1 ? kmh / 1.6f : kmh).ToString();
    }

    public void UpdateLapTimerText(float time)
    {
        lapTimerText.text = FloatToTime(time);
    }

    public void UpdateBestLapTimerText(float time)
    {
        bestLapTimerText.text = FloatToTime(time);
    }

    public void UpdatePlayerLaps(int lap)
    {
        // With lap 2 and MaxLaps 3 this reads "2/3"; Start shows lap 1.
        lapsText.text = lap + "/" + gameState.MaxLaps;
    }

    public void UpdatePlayerPosition(int position)
    {
        positionText.text = position.ToString();
    }

    public void UpdateCarsInRaceText(int carsInRace)
    {
        carsInRaceText.text = carsInRace.ToString();
    }

    public void ShowSomeoneEliminatedText(string carName)
    {
        // The car name serves as the localization key, so the text follows the current language.
        eliminatedCarText.text = LocalizationManager.Localize(carName);
        eliminatedRoutine = ShowNotice(eliminatedRoutine, eliminatedCarText.gameObject);
    }

    public void ShowWrongWay(bool value)
    {
        wrongWay.SetActive(value);
    }

    /// <summary>
    /// betterOrWorse: 1 a best sector, -1 a slower one, 0 the first lap (nothing to compare).
    /// </summary>
    public void ShowCheckpointText(float time, int betterOrWorse)
    {
        SetTime(checkpointTimeText, time, betterOrWorse);
        checkpointRoutine = ShowNotice(checkpointRoutine, checkpointTimeText.gameObject);
    }

    /// <summary>
    /// The lap time, or the last sector's time, at the finish line, shown time_postMeta seconds
    /// after the crossing (the lap time waits while the last sector's time is on show);
    /// bestLap_1_or_notBestLap_minus1 colours it as in ShowCheckpointText.
    /// </summary>
    public void ShowLapOrSectorTimeText_OnMeta(float time, bool isLapTime, float time_postMeta, int bestLap_1_or_notBestLap_minus1)
    {
        // Stopping the running coroutine also drops a reveal that is still waiting on its delay,
        // so only the newest crossing is shown.
        if (metaRoutine != null)
        {
            StopCoroutine(metaRoutine);
        }
        metaRoutine = StartCoroutine(ShowMetaTime(time, isLapTime, time_postMeta, bestLap_1_or_notBestLap_minus1));
    }

    public void ShowBestLapText()
    {
        bestLapRoutine = ShowNotice(bestLapRoutine, bestLapNotice);
    }

    public void ShowFinalLapText()
    {
        finalLapRoutine = ShowNotice(finalLapRoutine, finalLapNotice);
    }

    public void ShowResetingHint()
    {
        resetingRoutine = ShowNotice(resetingRoutine, resetingHint);
    }

    public void SetVictory(int position, string name, float raceTime, bool isAlive)
    {
        victoryPositionText.text = position.ToString();
        victoryNameText.text = name;
        victoryTimeText.text = FloatToTime(raceTime);
        // The eliminated mark shows only when isAlive is false. The panel is switched on after all
        // its texts are set.
        victoryEliminated.SetActive(!isAlive);
        victoryPanel.SetActive(true);
    }

    /// <summary>
    /// Each method uses the index given in the tutorials summary, so the array needs at least seven
    /// entries.
    /// </summary>
    public void ShowGasTutorial(bool value) { tutorials[0].SetActive(value); }
    public void ShowLineTutorial(bool value) { tutorials[1].SetActive(value); }
    public void ShowCollectibleTutorial(bool value) { tutorials[2].SetActive(value); }
    public void ShowBrakeTutorial(bool value) { tutorials[3].SetActive(value); }
    public void ShowCameraChangeTutorial(bool value) { tutorials[4].SetActive(value); }
    public void ShowResetTutorial(bool value) { tutorials[5].SetActive(value); }
    public void ShowHandbrakeTutorial(bool value) { tutorials[6].SetActive(value); }

    public void ShowRPMOutline(bool value)
    {
        rpmOutline.SetActive(value);
    }

    public void Show_QuitRaceMulti_Panel()
    {
        quitRaceMultiPanel.SetActive(true);
    }

    private IEnumerator ShowMetaTime(float time, bool isLapTime, float delay, int betterOrWorse)
    {
        // A delay of zero or less shows the time at once. The time is on screen from delay until
        // delay + noticeTime.
        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
        // Exactly one label is active: the lap label for a lap time, the sector label otherwise.
        metaLapLabel.SetActive(isLapTime);
        metaSectorLabel.SetActive(!isLapTime);
        SetTime(metaTimeText, time, betterOrWorse);
        metaTimeText.gameObject.SetActive(true);
        yield return new WaitForSeconds(noticeTime);
        metaTimeText.gameObject.SetActive(false);
    }

    private Coroutine ShowNotice(Coroutine running, GameObject notice)
    {
        // With noticeTime 3, a call at 0 s and another at 2 s stop the first timer, so the notice
        // hides at 5 s instead of 3 s.
        if (running != null)
        {
            StopCoroutine(running);
        }
        return StartCoroutine(HideLater(notice));
    }

    private IEnumerator HideLater(GameObject notice)
    {
        notice.SetActive(true);
        yield return new WaitForSeconds(noticeTime);
        notice.SetActive(false);
    }

    private void SetTime(Text text, float time, int betterOrWorse)
    {
        text.text = FloatToTime(time);
        // Only the sign matters: any positive value gives betterTimeColor, any negative value
        // gives worseTimeColor, and 0 gives firstTimeColor.
        text.color = betterOrWorse > 0 ? betterTimeColor : betterOrWorse < 0 ? worseTimeColor : firstTimeColor;
    }

    // The race formats its times (mm:ss:fff) in the scoreboard.
    private string FloatToTime(float time)
    {
        return gameState.ScoreBoardController.FloatToTime(time);
    }
}
