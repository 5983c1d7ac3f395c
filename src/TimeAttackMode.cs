/*
 * Time-attack mode that times each lap of every car and reports best and ordinary laps on the HUD.
 * At the finish, it separates results that would display as the same time. Awake finds GameState
 * and CarsRecorder on TrackLogic and applies the LevelParameters selections through SetDefault.
 * Start resets Laptime and calls StartMode, so ghost recording runs only if IsGhost is set. Each
 * override calls the base first, then finds the car's CarsList entry and writes LapTime and
 * BestLapTime, plus RaceTime at the finish.
 */
using Cinemachine;
using FMODUnity;
using PathCreation;
using Rewired;
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TimeAttackMode : GameMode
{
    void Awake()
    {
        if (GameObject.Find("TrackLogic"))
        {
            Gamestate = GameObject.Find("TrackLogic").GetComponent<GameState>();
            carsRecorder = GameObject.Find("TrackLogic").GetComponent<CarsRecorder>();
            SetDefault(LevelParameters.SelectedController, LevelParameters.SelectedBotSkillsLevel, LevelParameters.SelectedLapsNr, LevelParameters.SelectedBotsNr);
        }
    }
    private void Start()
    {
        Laptime = 0;
        StartMode();
    }
    /// <summary>
    /// Unlike the other settings here, IsGhost keeps whatever value it already has.
    /// </summary>
    public override void SetDefault(LevelParameters.SteeringControllerEnum gameControler, LevelParameters.BotSkillsLevelEnum botLvl, int laps, int bots)
    {
        currentGameMode = LevelParameters.RaceModeEnum.TimeAttackMode;
        raceType = LevelParameters.RaceTypeEnum.TimeAttack;
        ChangeInputMode(gameControler);
        botSkillsLevel = botLvl;
        hudSetup = LevelParameters.HudSetupEnum.Default;
        IsMulti = false;
        Laps = laps;
        Bots = bots;
        IsPlayableInput = true;

        PlayersNr = 1;
    }

    public override void CarNextLap(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Base ghost handling runs before this mode's own timing, which recomputes Laptime
        // afterwards.
        base.CarNextLap(car, lineTime);
        int n = 0;
        n = 0;
        for (; n < Gamestate.CarsList.Count; n++)
        {
            if (Gamestate.CarsList[n].Id == car.CarID) break;
        }
        Laptime = lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap;
        Gamestate.CarsList[n].LapTime = Laptime;

        // A new best updates BestLapTime, the best-lap timer and the lap text with flag 1;
        // otherwise the lap text gets flag -1. HUD work needs a Hud and an owner ID other than -1.
        if (Laptime < Gamestate.CarsList[n].BestLapTime) 
        {
            Gamestate.CarsList[n].BestLapTime = Laptime;

            if (car.Hud && car.CarOwnerID != -1)
            {
                car.Hud.ShowBestLapText();
                UnityEngine.Debug.Log("bestlap wyswietlanie");

                car.Hud.UpdateBestLapTimerText(Laptime);

                car.PingSectorTime(Gamestate.CheckpointsNumber, car.CurrentLap);
                car.Hud.ShowLapOrSectorTimeText_OnMeta(Laptime, true, 2.3f, 1);
            }
            
        }
        else
        {
            if (car.Hud && car.CarOwnerID != -1)
            {
                car.PingSectorTime(Gamestate.CheckpointsNumber, car.CurrentLap);
                car.Hud.ShowLapOrSectorTimeText_OnMeta(Laptime, true, 2.3f, -1);
            }
        }

        // Final-lap text when Laps equals CurrentLap + 1, e.g. Laps 3 with CurrentLap 2.
        if (Laps == car.CurrentLap + 1 && car.Hud && car.CarOwnerID != -1) car.Hud.ShowFinalLapText();
    }

    /// <summary>
    /// Formats seconds as minutes:seconds:milliseconds, e.g. 75.1234 gives "01:15:123"; values of
    /// 6000 or more give the dashed placeholder.
    /// </summary>
    private string FloatToTime(float toConvert)
    {
        if (toConvert >= 6000)
        {
            return "--:--:---";
        }
        else
        {
            return string.Format("{0:00}:{1:00}:{2:000}", Mathf.Floor(toConvert / 60), (Mathf.Floor(toConvert) % 60), Mathf.Floor((toConvert * 1000) % 1000));
        } 
    }

    public override void CarOnFinish(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        base.CarOnFinish(car, lineTime);

        int n = 0;
        n = 0;
        for (; n < Gamestate.CarsList.Count; n++)
        {
            if (Gamestate.CarsList[n].Id == car.CarID) break;
        }

        // Two times tie when they format to the same string, i.e. they match to the millisecond.
        // Only a tie with the entry at index 0 is adjusted, by 0.005 seconds: that entry's
        // RaceTime drops if its CarOwner is above 0, otherwise this car's lineTime rises.
        for (int i = 0; i < Gamestate.CarsList.Count; i++) //Check All racers if none have the same time at the finish
        {
            if (Gamestate.CarsList[i].Id != car.CarID)
            {
                if (Gamestate.CarsList[i].isFinished && FloatToTime(Gamestate.CarsList[i].RaceTime).Equals(FloatToTime(lineTime)))
                {
                    if (Gamestate.CarsList[i].CarOwner > 0 && i == 0) Gamestate.CarsList[i].RaceTime -= 0.005f;
                    if (Gamestate.CarsList[i].CarOwner <= 0 && i == 0) lineTime += 0.005f;
                }
            }
        }

        // Computed after the tie adjustment, so any added 0.005 is included in this lap time and
        // in RaceTime.
        Laptime = lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap;
        Gamestate.CarsList[n].LapTime = Laptime;

        if (Laptime < Gamestate.CarsList[n].BestLapTime)  Gamestate.CarsList[n].BestLapTime = Laptime;

        Gamestate.CarsList[n].RaceTime = lineTime;
    }


}
