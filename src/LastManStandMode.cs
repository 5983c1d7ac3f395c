/*
 * Last-man-standing mode. At a lap line, the car just behind the crossing car in CarsList is
 * eliminated once the crossing car sits at index CarsInRace - 2 or later. Awake finds GameState
 * and CarsRecorder on TrackLogic and calls SetDefault, which turns ghost mode off. As a result,
 * the base calls in Start, CarNextLap and CarOnFinish do nothing unless IsGhost is set again. Lap
 * events update lap times and the HUD only for live cars; a finish by the first entry eliminates
 * the second. EliminateCar lowers CarsInRace, records the car as finished, removes its minimap
 * icons and ends its race.
 */
using Cinemachine;
using FMODUnity;
using PathCreation;
using Rewired;
using UnityStandardAssets.Vehicles.Car;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LastManStandMode : GameMode
{
    /// <summary>
    /// Count of cars still racing: set to bots plus selected players, then lowered by one per
    /// elimination. The elimination threshold in CarNextLap depends on it.
    /// </summary>
    public int CarsInRace;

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

    public override void SetDefault(LevelParameters.SteeringControllerEnum gameControler, LevelParameters.BotSkillsLevelEnum botLvl, int laps, int bots)
    {
        currentGameMode = LevelParameters.RaceModeEnum.LastManStand;
        raceType = LevelParameters.RaceTypeEnum.LastManStand;
        ChangeInputMode(gameControler);
        botSkillsLevel = botLvl;
        hudSetup = LevelParameters.HudSetupEnum.Default;
        IsMulti = false;
        IsGhost = false;
        Laps = laps;
        Bots = bots;
        IsPlayableInput = true;

        // E.g. 3 bots and 1 player give 4 cars in race.
        CarsInRace = bots + LevelParameters.SelectedPlayers;

        PlayersNr = 1;
    }
    public override void CarOnFinish(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        // Base ghost logic runs first; with IsGhost false, as SetDefault leaves it, it does
        // nothing.
        base.CarOnFinish(car, lineTime);

        int n = 0;
        for (; n < Gamestate.CarsList.Count; n++)
        {
            if (Gamestate.CarsList[n].Id == car.CarID) break;
        }

        // An eliminated car gets no further timing updates and cannot trigger another elimination.
        if (Gamestate.CarsList[n].IsAlive == false)
        {
            //nie eliminuj
            return;
        }
        else
        { 
        Laptime = lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap;
        Gamestate.CarsList[n].LapTime = Laptime;

        if (Laptime < Gamestate.CarsList[n].BestLapTime) Gamestate.CarsList[n].BestLapTime = Laptime;

        Gamestate.CarsList[n].RaceTime = lineTime;

        // When the leader finishes, the second car (if there is one) is eliminated.
        if (n == 0 && Gamestate.CarsList.Count > 1 && Gamestate.CarsList[0].IsAlive == true && Gamestate.CarsList[1].IsAlive == true)
        {
            // Both of the first two entries must be alive, so this elimination of the second entry
            // happens at most once.
            EliminateCar(Gamestate.CarsList[1].Car, 1);
        }

        }
    }

    public override void CarNextLap(UnityStandardAssets.Vehicles.Car.CarController car, float lineTime)
    {
        base.CarNextLap(car, lineTime);

        int n = 0;
        for (; n < Gamestate.CarsList.Count; n++)
        {
            if (Gamestate.CarsList[n].Id == car.CarID) break;
        }
        if (Gamestate.CarsList[n].IsAlive == false)
        {
            //nie eliminuj
            return;
        }
        else
        {
            Laptime = lineTime - Gamestate.CarsList[n].Car.GlobalTimeAtLastLap;
            Gamestate.CarsList[n].LapTime = Laptime;

            bool isNewBest = false;
            // A new best updates BestLapTime, the best-lap timer and the lap text with flag 1;
            // otherwise the lap text gets flag -1. HUD work needs a Hud and an owner ID other than
            // -1.
            if (Laptime < Gamestate.CarsList[n].BestLapTime)
            {
                Gamestate.CarsList[n].BestLapTime = Laptime;
                isNewBest = true;
                if (car.Hud && car.CarOwnerID != -1)
                {
                    car.Hud.ShowBestLapText();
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

            // Final-lap text when one lap remains, e.g. Laps 3 with CurrentLap 2.
            if (Laps == car.CurrentLap + 1 && car.Hud && car.CarOwnerID != -1) car.Hud.ShowFinalLapText();
            Gamestate.CarsList[n].RaceTime = lineTime;

            UnityEngine.Debug.Log("Ja żyje na pozycji =" + (n).ToString());
            UnityEngine.Debug.Log("Czy gość za mną żyje na pozycji =" + (n + 1).ToString());
            // No car behind the last one in the list.
            if (n + 1 < Gamestate.CarsList.Count && Gamestate.CarsList[n + 1].IsAlive == true)
            {
                // Eliminates only from index CarsInRace - 2 onward. With 4 cars in race, a
                // crossing at index 2 eliminates index 3; CarsInRace then becomes 3, and a
                // crossing at index 1 eliminates index 2.
                if (n >= CarsInRace - 2)
                {
                    UnityEngine.Debug.Log("Eliminuje auto na pozycji =" + (n + 1).ToString());
                    EliminateCar(Gamestate.CarsList[n + 1].Car, n + 1);
                }
                else
                {
                    UnityEngine.Debug.Log("Nie eliminuję bo nie jestem przedostatni pozycja = " + (n).ToString());
                    if (car.Hud&& car.CarOwnerID !=-1)
                    {
                        UnityEngine.Debug.Log("Nie eliminuję. Wyświetlam mój czas okrążenia");
                        // When no elimination happens, the lap time is shown again with the
                        // best-lap flag chosen above.
                        car.Hud.ShowLapOrSectorTimeText_OnMeta(Laptime, true, 2.3f, isNewBest ? 1 : -1);
                    }
                }
            }
        }

    }

    private void EliminateCar(CarController car, int positionInCarList)
    {
        // Decremented before SetEliminationHudChange, so the HUD receives the new count.
        CarsInRace--;
        Gamestate.SetEliminationHudChange(CarsInRace, car);
        UnityEngine.Debug.Log(string.Format("Eliminuję Auto na pozycji = {0}", positionInCarList));
        Gamestate.CarsList[positionInCarList].IsAlive = false;
        // Eliminated cars join FinishedCarsList in elimination order, earliest eliminated first.
        Gamestate.FinishedCarsList.Add(Gamestate.CarsList[positionInCarList]);
        // Removes the car's minimap icon from every non-null HUD.
        for (int i = 0; i < Gamestate.hud_Controll.Length; ++i)
        {
            if (Gamestate.hud_Controll[i] != null)
            {
                Gamestate.hud_Controll[i].Minimap.DestroyCorrespondingMiniMapIcon(car.MiniMapWorldObject);
            }
        }
        
        car.resetScript.EliminateCar();
        // Owner ID -1 takes the AI path: its behaviour is marked as having reached its target, the
        // object is deactivated and EndOfRaceForBot runs. Any other owner ends through EndOfRace.
        if (car.CarOwnerID == -1)
        {
            UnityEngine.Debug.Log("Eliminuję Bota na pozycji = " + (positionInCarList).ToString());
            car.gameObject.GetComponent<CarAIControl>().CurrentBehaviour.ReachTarget(true);
            car.gameObject.SetActive(false);
            Gamestate.EndOfRaceForBot(car);

        }
        else
        {
            Gamestate.EndOfRace(car);
        }
    }

}
