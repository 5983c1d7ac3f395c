using UnityEngine;
using SGP;
using UnityStandardAssets.Vehicles.Car;

public class AutoDemoMode : TimeAttackMode
{
    private bool anyKeyPressed;

    public AutoDemoMode()
    {

    }

    private void Awake()
    {
        Gamestate = GameObject.Find("TrackLogic").GetComponent<GameState>();
        // The ghost skill level replaces the selected difficulty, while laps and bot count come
        // from the player's selection.
        SetDefault(LevelParameters.SelectedController, LevelParameters.BotSkillsLevelEnum.Ghost, LevelParameters.SelectedLapsNr, LevelParameters.SelectedBotsNr);
    }

    // Use this for initialization
    void Start()
    {
        anyKeyPressed = false;
    }

    public override void SetDefault(LevelParameters.SteeringControllerEnum gameControler, LevelParameters.BotSkillsLevelEnum botLvl, int laps, int bots)
    {
        raceType = LevelParameters.RaceTypeEnum.Circuit;
        botSkillsLevel = botLvl;
        hudSetup = LevelParameters.HudSetupEnum.AutoDemo;
        IsMulti = IsGhost = false;
        Laps = laps;
        Bots = bots;
        // No input and zero players, so the race is run by bots alone; the AutoDemo HUD setup makes
        // the first bot the demo car that takes the player's HUD and camera.
        IsPlayableInput = false;
        PlayersNr = 0;
    }

    /// <summary>
    /// Adds no behaviour of its own beyond the base finish handling.
    /// </summary>
    public override void CarOnFinish(CarController car, float lineTime)
    {
        base.CarOnFinish(car, lineTime);
    }

}
