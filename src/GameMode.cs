/*
 * Base class for race modes. It receives lap-line and finish-line events for a car and times each
 * lap from the car's GlobalTimeAtLastLap. When IsGhost is set, it also drives a CarsRecorder that
 * records the player's lap and replays the best stored one. StartMode must run before those
 * events: it resets Laptime, points the recorder at the registered GameState's track and variant,
 * and snapshots the stored ghost record's time and car name. CarNextLap restarts recording at each
 * lap line and keeps the recorder's best time. CarOnFinish adds the player and a synthetic ghost
 * entry to FinishedCarsList, ordered by who was faster. SetDefault is the hook for filling the
 * settings fields and does nothing here.
 */
using Cinemachine;
using FMODUnity;
using PathCreation;
using Rewired;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public abstract class GameMode : MonoBehaviour
{
    public LevelParameters.RaceModeEnum currentGameMode;
    public LevelParameters.RaceTypeEnum raceType;
    public LevelParameters.SteeringControllerEnum controlerType;
    public LevelParameters.BotSkillsLevelEnum botSkillsLevel;
    public LevelParameters.HudSetupEnum hudSetup;

    public bool IsMulti;
    public bool IsGhost;
    public int PlayersNr;
    public int Laps;
    public int Bots;
    public bool IsPlayableInput;
    public GameState Gamestate;
    public float Laptime;

    public CarsRecorder carsRecorder;
    /// <summary>
    /// Snapshot of the stored ghost record, taken in StartMode before any lap of this race can
    /// overwrite it; CarOnFinish ranks the player against this snapshot.
    /// </summary>
    private float startGhostLapTime;
    private string startGhostCarName;
    private bool isEmptyRecordOnStart;

    public void SetHudSetup(LevelParameters.HudSetupEnum value)
    {
        switch (value)
        {
            case LevelParameters.HudSetupEnum.Clean:
                break;
            case LevelParameters.HudSetupEnum.AutoDemo:
                break;
            case LevelParameters.HudSetupEnum.Default:
                break;
        }

        hudSetup = value;
    }

    public virtual void SetDefault(LevelParameters.SteeringControllerEnum gameControler, LevelParameters.BotSkillsLevelEnum botLvl, int laps, int bots)
    {

    }

    public void RegisterGamestate(GameState value)
    {
        Gamestate = value;
    }

    public void StartMode()
    {
        // Does nothing unless ghost mode is on and a recorder is attached, so every mode can call
        // it unconditionally.
        if(IsGhost && carsRecorder != null)
        {
            Laptime = 0;
            carsRecorder.enabled = true;
            carsRecorder.TrackRecorderID = Gamestate.CurrentTrackIndex;
            carsRecorder.VariantRecorderID = Gamestate.CurrentTrackVariantIndex;

            CarRecordData ghostRecorder_leaderboard = LevelParameters.VariantsData(LevelParameters.LastSelected_My_GlobalVariantID).GhostRecordData;

            // A missing record, or one with an empty RecordedTab, counts as no record: the time
            // falls back to 90000 and the name to "-", so any finishing lap below 90000 puts the
            // player ahead of the ghost.
            if(ghostRecorder_leaderboard!=null && ghostRecorder_leaderboard.RecordedTab.Length > 0)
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

            // Uses the track and variant IDs assigned above, so those assignments must come first.
            carsRecorder.LoadBestRecordOnThatTrack();
        }
    }

    public virtual void CarOnFinish(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Runs only in ghost mode and only for cars whose owner ID is neither -1 nor -2; -2 is
        // also the owner given to the synthetic ghost entry below.
        if (IsGhost && car.CarOwnerID != -2 && car.CarOwnerID != -1)
        {
            // Linear search for the car's entry; if the car is absent, n ends at Count and the
            // indexing below throws.
            int n = 0;
            for (; n < Gamestate.CarsList.Count; n++)
            {
                if (Gamestate.CarsList[n].Id == car.CarID) break;
            }

            // Called before Laptime is recomputed, so StopRecording receives the value left by the
            // previous lap event.
            carsRecorder.StopRecording(Laptime);
            carsRecorder.StopPlaying();


            // Finish-line time minus the time at the last lap line, e.g. 185.2 - 124.0 = 61.2.
            Laptime = lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap;
            Gamestate.CarsList[n].LapTime = Laptime;
            Gamestate.CarsList[n].RaceTime = lineTime;


            // On a new best, the old recorder threshold becomes SecondBestLapTime, and this lap
            // becomes both BestLapTime and the new threshold that is saved.
            if (Laptime < carsRecorder.MaxRecordedLapTime)
            {
                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();

                Gamestate.CarsList[n].SecondBestLapTime = carsRecorder.MaxRecordedLapTime;
                Gamestate.CarsList[n].BestLapTime = Laptime;

                carsRecorder.MaxRecordedLapTime = Laptime;
                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();
            }


            //Add to the final results moved Data of ghost
            GameState.CarInfo ghost = new GameState.CarInfo();
            // With no record at start, the ghost shows SecondBestLapTime, which after a new best
            // holds the recorder's previous threshold; otherwise it shows the snapshot time.
            ghost.BestLapTime = isEmptyRecordOnStart ? Gamestate.CarsList[n].SecondBestLapTime : startGhostLapTime;
            ghost.CarOwner = -2;
            ghost.IsAlive = true;
            ghost.isFinished = true;
            ghost.DriverName = "Ghost";
            ghost.RaceTime = 6005;
            ghost.Car = null;
            ghost.Id = 600;

            // Ranks against the start snapshot, not the updated recorder best: with a snapshot of
            // 62.0, a lap of 60.5 puts the player first. With no record, the ghost name becomes
            // the player's own car name.
            if (Laptime < startGhostLapTime)
            {
                Gamestate.FinishedCarsList.Add(Gamestate.CarsList[n]);
                Gamestate.FinishedCarsList.Add(ghost);
                Gamestate.ScoreBoardController.ghostCarName = isEmptyRecordOnStart ? Gamestate.CarsList[n].Car.CarName : startGhostCarName;
            } 
            else 
            {
                Gamestate.FinishedCarsList.Add(ghost);
                Gamestate.FinishedCarsList.Add(Gamestate.CarsList[n]);
                Gamestate.ScoreBoardController.ghostCarName = startGhostCarName;
            }
        }

    }

    public virtual void CarNextLap(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Only non-negative owner IDs drive the recorder.
        if (IsGhost && car.CarOwnerID >= 0)
        {

            int n = 0;
            for (; n < Gamestate.CarsList.Count; n++)
            {
                if (Gamestate.CarsList[n].Id == car.CarID) break;
            }


            // Recording and playback stop at the lap line and restart at the end of this block, so
            // each lap is recorded and replayed from its start.
            carsRecorder.StopRecording(Laptime);
            carsRecorder.StopPlaying();
            // This local lap time leaves Laptime untouched; of the CarsList timing fields, only
            // SecondBestLapTime changes on this path.
            float lapTime = (lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap);



            if (lapTime < carsRecorder.MaxRecordedLapTime)
            {
                Gamestate.CarsList[n].SecondBestLapTime = carsRecorder.MaxRecordedLapTime;

                carsRecorder.MaxRecordedLapTime = lapTime;
                carsRecorder.SaveBestRecordFromThatTrackToLevelParameters();
                // SwitchList runs only after a new best has been saved.
                carsRecorder.SwitchList();
            }

            carsRecorder.StartRecording();
            carsRecorder.StartPlaying();
        }
    }

    public void ChangeInputMode(LevelParameters.SteeringControllerEnum value)
    {
        controlerType = value;
        // Also written to LevelParameters.SelectedController, which each Awake shown passes back
        // into SetDefault.
        LevelParameters.SelectedController = value;
    }
}
