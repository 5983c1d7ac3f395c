/*
 * Ghost race mode that keeps its own GameState and CarsRecorder references, looked up on the
 * TrackLogic object in Awake; its methods work mainly through these rather than the base fields.
 * Start repeats the base StartMode steps on those references: it snapshots the stored ghost
 * record's lap time and car name, then loads the best recording. Lap and finish events split by
 * owner ID. Cars whose owner ID is neither -1 nor -2 drive the recorder, update the HUD and save
 * new best laps. Cars with those IDs are only timed in CarsList. On finish, the recorded car and a
 * synthetic ghost entry are added to FinishedCarsList in order of lap time.
 */
using Cinemachine;
using FMODUnity;
using PathCreation;
using Rewired;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GhostMode : GameMode
{
    /// <summary>
    /// Serialized per instance; replaced in Awake when a TrackLogic object exists, otherwise left
    /// as assigned in the Inspector.
    /// </summary>
    [SerializeField] private CarsRecorder carsRecorder;
    [SerializeField] private GameState gameState;


    /// <summary>
    /// Snapshot of the stored ghost record taken in Start; CarOnFinish uses it to pick the ghost's
    /// time, name and ranking.
    /// </summary>
    [SerializeField] private float startGhostLapTime;
    [SerializeField] private string startGhostCarName;

    [SerializeField] private bool isEmptyRecordOnStart;

    void Awake()
    {
        if (GameObject.Find("TrackLogic"))
        {
            gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
            carsRecorder = GameObject.Find("TrackLogic").GetComponent<CarsRecorder>();
        }

        SetDefault(LevelParameters.SelectedController, LevelParameters.BotSkillsLevelEnum.Ghost, LevelParameters.SelectedLapsNr, LevelParameters.SelectedBotsNr);
    }

    // Use this for initialization
    void Start()
    {
        // Skipped when no recorder is set; gameState must also be set, since its track indices are
        // read.
        if (carsRecorder != null)
        {
            Laptime = 0;
            carsRecorder.enabled = true;
            carsRecorder.TrackRecorderID = gameState.CurrentTrackIndex;
            carsRecorder.VariantRecorderID = gameState.CurrentTrackVariantIndex;

            CarRecordData ghostRecorder_leaderboard = LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData;

            // A missing record, or one with an empty RecordedTab, falls back to 90000 and "-";
            // isEmptyRecordOnStart later decides which lap time and car name the ghost entry gets.
            if (ghostRecorder_leaderboard!=null && ghostRecorder_leaderboard.RecordedTab.Length > 0)
            {
                startGhostLapTime = ghostRecorder_leaderboard.BestLapTime;
                startGhostCarName = ghostRecorder_leaderboard.CarName;
                isEmptyRecordOnStart = false;
            }
            else
            {
                startGhostLapTime = 90000;
                startGhostCarName = "-";
                isEmptyRecordOnStart = true;
            }

            carsRecorder.LoadBestRecordOnThatTrack();
        }
    }
    public override void SetDefault(LevelParameters.SteeringControllerEnum gameControler, LevelParameters.BotSkillsLevelEnum botLvl, int laps, int bots)
    {

    }

    public override void CarNextLap(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Owner IDs -1 and -2 go to the timing-only branch below.
        if (car.CarOwnerID != -2 && car.CarOwnerID != -1)
        {
            int n = 0;
            for (; n < gameState.CarsList.Count; n++)
            {
                if (gameState.CarsList[n].Id == car.CarID) break;
            }
            // StopRecording receives the Laptime left by the previous event, because Laptime is
            // recomputed only on the next line.
            carsRecorder.StopRecording(Laptime);
            carsRecorder.StopPlaying();
            Laptime = lineTime - gameState.CarsList[n].Car.GlobalTimeAtLastLap;
            gameState.CarsList[n].LapTime = Laptime;
            gameState.CarsList[n].RaceTime = lineTime;

            // Shows the lap time with the best-lap flag at 0, before the best-lap check below.
            car.Hud.ShowLapOrSectorTimeText_OnMeta(Laptime, true, time_postMeta: 0, bestLap_1_or_notBestLap_minus1: 0);

            // On a new best, the old threshold becomes SecondBestLapTime and the HUD shows the
            // best-lap text. The record is then saved and the lists switched, all before recording
            // restarts.
            if (Laptime < carsRecorder.MaxRecordedLapTime)
            {
                gameState.CarsList[n].SecondBestLapTime = carsRecorder.MaxRecordedLapTime;

                carsRecorder.MaxRecordedLapTime = Laptime;
                gameState.CarsList[n].BestLapTime = Laptime;

                car.Hud.ShowBestLapText();

                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();
                carsRecorder.SwitchList();
            }
            // Final-lap text appears when Laps equals CurrentLap + 1, e.g. Laps 3 with CurrentLap
            // 2.
            if (Laps == car.CurrentLap + 1) car.Hud.ShowFinalLapText();
            carsRecorder.StartRecording();
            carsRecorder.StartPlaying();
        }
        else
        {
            // Timing-only path: no recorder calls, and the best lap is compared against the
            // entry's own BestLapTime.
            int i = 0;
            for (; i < gameState.CarsList.Count; i++)
            {
                if (gameState.CarsList[i].Id == car.CarID) break;
            }
            Laptime = lineTime - gameState.CarsList[i].Car.GlobalTimeAtLastLap;
            gameState.CarsList[i].LapTime = Laptime;

            // HUD calls need a Hud and an owner ID other than -1.
            if (car.Hud && car.CarOwnerID != -1) car.Hud.ShowLapOrSectorTimeText_OnMeta(Laptime, true, time_postMeta: 0, bestLap_1_or_notBestLap_minus1: 0);

            if (Laptime < gameState.CarsList[i].BestLapTime)
            {
                gameState.CarsList[i].SecondBestLapTime = gameState.CarsList[i].BestLapTime;
                gameState.CarsList[i].BestLapTime = Laptime;

                if (car.Hud && car.CarOwnerID != -1) car.Hud.ShowBestLapText();
            }
            if (Laps == car.CurrentLap + 1 && car.Hud && car.CarOwnerID != -1) car.Hud.ShowFinalLapText();
        }
    }
    public override void CarOnFinish(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Same owner split as CarNextLap: only cars whose owner ID is neither -1 nor -2 stop the
        // recorder and produce a ghost entry.
        if (car.CarOwnerID != -2 && car.CarOwnerID != -1)
        {
            int n = 0;
            for (; n < gameState.CarsList.Count; n++)
            {
                if (gameState.CarsList[n].Id == car.CarID) break;
            }

            carsRecorder.StopRecording(Laptime);
            carsRecorder.StopPlaying();

            Laptime = lineTime - gameState.CarsList[n].Car.GlobalTimeAtLastLap;
            Gamestate.CarsList[n].LapTime = Laptime;
            Gamestate.CarsList[n].RaceTime = lineTime;

            if (Laptime < carsRecorder.MaxRecordedLapTime)
            {
                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();
                gameState.CarsList[n].SecondBestLapTime = carsRecorder.MaxRecordedLapTime;
                gameState.CarsList[n].BestLapTime = Laptime;
                carsRecorder.MaxRecordedLapTime = Laptime;
                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();
            }


            //Add to the final results moved Data of ghost
            GameState.CarInfo ghost = new GameState.CarInfo();
            // The ghost's time is SecondBestLapTime when no record existed at start, otherwise the
            // snapshot from Start.
            ghost.BestLapTime = isEmptyRecordOnStart ? gameState.CarsList[n].SecondBestLapTime : startGhostLapTime;
            ghost.CarOwner = -2;
            ghost.IsAlive = true;
            ghost.isFinished = true;
            ghost.DriverName = "Ghost";
            ghost.RaceTime = 6005;
            ghost.Car = null;
            ghost.Id = 600;

            // Ranking uses the snapshot from Start. A lap below it, or below 90000 when there was
            // no record, puts the player first; if no record existed, the ghost is also named
            // after the player's car.
            if (Laptime < startGhostLapTime)
            {
                gameState.FinishedCarsList.Add(gameState.CarsList[n]);
                gameState.FinishedCarsList.Add(ghost);
                gameState.ScoreBoardController.ghostCarName = isEmptyRecordOnStart ? gameState.CarsList[n].Car.CarName : startGhostCarName;
            }
            else
            {
                gameState.FinishedCarsList.Add(ghost);
                gameState.FinishedCarsList.Add(gameState.CarsList[n]);
                gameState.ScoreBoardController.ghostCarName = startGhostCarName;
            }
        }
        else
        {
            // Timing-only finish for owner IDs -1 and -2: updates LapTime, the best laps and
            // RaceTime without touching the recorder or FinishedCarsList.
            int i = 0;
            for (; i < gameState.CarsList.Count; i++)
            {
                if (gameState.CarsList[i].Id == car.CarID) break;
            }

            Laptime = lineTime - gameState.CarsList[i].Car.GlobalTimeAtLastLap;
            gameState.CarsList[i].LapTime = Laptime;

            if (Laptime < gameState.CarsList[i].BestLapTime)
            {
                gameState.CarsList[i].SecondBestLapTime = gameState.CarsList[i].BestLapTime;
                gameState.CarsList[i].BestLapTime = Laptime;
            }
            gameState.CarsList[i].RaceTime = lineTime;
        }
    }


}
