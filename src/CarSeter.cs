/*
 * Spawns the player's and the bots' cars onto a grid of start transforms and registers each with
 * GameState. The player and bot methods share placeCounter, so cars take consecutive slots in the
 * order they are called. Bot modes that read GameState.EnemyCarsNumbersTab need
 * FindBotCarsFited2PlayerCarCat to run first, since it fills that list from the player's car
 * category. Every spawn casts a ray down from above its slot and sets the car just above what it
 * hits.
 */
using System.Collections.Generic;
using SGP;
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;

public class CarSeter : MonoBehaviour
{
    /// <summary>
    /// Grid slots used in index order; an empty slot makes the spawn methods skip it, and more
    /// calls than entries index past the end of the array.
    /// </summary>
    [SerializeField] private Transform[] startPositionsList;
    /// <summary>
    /// Next free slot for either car type; it only grows and nothing here resets it, so one
    /// instance fills one grid.
    /// </summary>
    private int placeCounter;
    /// <summary>
    /// Bots spawned so far; it picks the skill tier and the cyclic prefab choice in SetBot.
    /// </summary>
    private int botCounter;
    [SerializeField] private GameState GameState;
    private LevelParameters levelParametersObj;

    [SerializeField] private LayerMask TrackLayers;
    /// <summary>
    /// Pool of enemy prefab indexes still to be drawn in QuickRace; it lives across SetBot calls
    /// and is refilled only when empty.
    /// </summary>
    private List<int> BotToSpawnIndexList;
    private List<int> BotToSpawnIndexTempList;
    /// <summary>
    /// Category 1 to 5 found by FindPlayerCarCar; it keeps its previous value, 0 at first, when the
    /// car is in no category list.
    /// </summary>
    private int playersCarCat;

    /// <summary>
    /// Height above the hit surface for a spawned car; the ray starts at twice this, 2.4 units
    /// above the slot.
    /// </summary>
    float spawnDistance = 1.2f;



    private void Awake()
    {
        levelParametersObj = LevelParameters.instance;
    }

    /// <summary>
    /// Searches the five category arrays in order 1 to 5 and stops at the first match, so an ID
    /// listed in two categories gets the lower one.
    /// </summary>
    void FindPlayerCarCar(int playerCarID)
    {
        for (int i = 0; i < SceneManagment.instance.botCat1_Cars.Length; i++ )
        {
            if (SceneManagment.instance.botCat1_Cars[i] == playerCarID)
            {
                playersCarCat = 1;
                return;
            }
        }

        for (int i = 0; i < SceneManagment.instance.botCat2_Cars.Length; i++)
        {
            if (SceneManagment.instance.botCat2_Cars[i] == playerCarID)
            {
                playersCarCat = 2;
                return;
            }
        }

        for (int i = 0; i < SceneManagment.instance.botCat3_Cars.Length; i++)
        {
            if (SceneManagment.instance.botCat3_Cars[i] == playerCarID)
            {
                playersCarCat = 3;
                return;
            }
        }

        for (int i = 0; i < SceneManagment.instance.botCat4_Cars.Length; i++)
        {
            if (SceneManagment.instance.botCat4_Cars[i] == playerCarID)
            {
                playersCarCat = 4;
                return;
            }
        }

        for (int i = 0; i < SceneManagment.instance.botCat5_Cars.Length; i++)
        {
            if (SceneManagment.instance.botCat5_Cars[i] == playerCarID)
            {
                playersCarCat = 5;
                return;
            }
        }
    }

    /// <summary>
    /// Appends one category's cars to the enemy list without clearing it, so consecutive calls
    /// combine; a category outside 1 to 5 adds nothing.
    /// </summary>
    void BuildEnemyCarList(int carCategory)
    {
        switch (carCategory)
        {
            case 1:
                for (int i = 0; i < SceneManagment.instance.botCat1_Cars.Length; i++)
                {
                    this.GameState.EnemyCarsNumbersTab.Add(SceneManagment.instance.botCat1_Cars[i]);
                }
                break;
            case 2:
                for (int i = 0; i < SceneManagment.instance.botCat2_Cars.Length; i++)
                {
                    this.GameState.EnemyCarsNumbersTab.Add(SceneManagment.instance.botCat2_Cars[i]);
                }
                break;
            case 3:
                for (int i = 0; i < SceneManagment.instance.botCat3_Cars.Length; i++)
                {
                    this.GameState.EnemyCarsNumbersTab.Add(SceneManagment.instance.botCat3_Cars[i]);
                }
                break;
            case 4:
                for (int i = 0; i < SceneManagment.instance.botCat4_Cars.Length; i++)
                {
                    this.GameState.EnemyCarsNumbersTab.Add(SceneManagment.instance.botCat4_Cars[i]);
                }
                break;
            case 5:
                for (int i = 0; i < SceneManagment.instance.botCat5_Cars.Length; i++)
                {
                    this.GameState.EnemyCarsNumbersTab.Add(SceneManagment.instance.botCat5_Cars[i]);
                }
                break;
        }

    }

    /// <summary>
    /// Clears and rebuilds the enemy list from the player's category. Example: a category 2 car
    /// with Hard bots gives every category 2 car followed by every category 3 car; category 5 on
    /// Hard gives category 5 alone since there is no sixth.
    /// </summary>
    public void FindBotCarsFited2PlayerCarCat(int playerCarID)
    {
        FindPlayerCarCar(playerCarID);
        this.GameState.EnemyCarsNumbersTab.Clear();
        BuildEnemyCarList(playersCarCat);

        if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Hard && playersCarCat != 5)
        {
            BuildEnemyCarList(playersCarCat + 1);
        }
    }


    /// <summary>
    /// Spawns the car described by the player's tuning entry at the next slot, tagged Player, with
    /// its owner ID set to playerID.
    /// </summary>
    public void SetPlayerCar(int playerID)
    {

        // Spawns only into a non-empty slot; otherwise nothing is created and placeCounter stays
        // put.
        if (startPositionsList[placeCounter])
        {
            levelParametersObj = LevelParameters.instance;
            // A missing prefab is replaced by index 1 and that choice is written back into the
            // player's tuning entry, so later reads of CarPrefab see 1 too.
            if (levelParametersObj.CarPlayablePrefabsTab[LevelParameters.NearestRace_CarsTuningTab[playerID].CarPrefab] == null)
            {
                Debug.Log($"auto: {LevelParameters.NearestRace_CarsTuningTab[playerID].CarPrefab} jest nullem postawie 1");
                LevelParameters.NearestRace_CarsTuningTab[playerID].CarPrefab = 1;
            }
            GameObject tempCar = Instantiate(levelParametersObj.CarPlayablePrefabsTab[LevelParameters.NearestRace_CarsTuningTab[playerID].CarPrefab]);

            CarController carController = tempCar.GetComponentInChildren<CarController>();
            carController.CarOwnerID = playerID;
            carController.PrefabID = LevelParameters.NearestRace_CarsTuningTab[playerID].CarPrefab;
            carController.VisualTuningController.SetFullTuningOnCar(LevelParameters.NearestRace_CarsTuningTab[playerID].TuningElements, LevelParameters.NearestRace_CarsTuningTab[playerID].ElementsColor);

            Vector3 spawnPoint = startPositionsList[placeCounter].position;
            Quaternion spawnRotation = startPositionsList[placeCounter].rotation;

             RaycastHit hit;
            // Casts only against TrackLayers, from 2.4 units above the slot, at most 10 units
            // down. Example: slot at y 5 and a track hit at y 4.9 put the car at y 6.1; on a miss
            // the slot's own position and rotation are kept.
            if(Physics.Raycast(new Vector3(startPositionsList[placeCounter].position.x,startPositionsList[placeCounter].position.y + 2*spawnDistance, startPositionsList[placeCounter].position.z),-Vector3.up, out hit, 10f,TrackLayers))
            {
                spawnPoint.y = hit.point.y + spawnDistance;
                spawnRotation = Quaternion.FromToRotation(Vector3.up, hit.normal) * Quaternion.Euler(0,0,0);
            }

            tempCar.transform.position = spawnPoint;
            // Takes pitch and roll from the surface normal but yaw from the slot, so the car
            // follows the slope while facing along the grid.
            tempCar.transform.rotation = Quaternion.Euler(spawnRotation.eulerAngles.x, startPositionsList[placeCounter].rotation.eulerAngles.y, spawnRotation.eulerAngles.z); 
            tempCar.tag = "Player";
            carController.RegisterThisCar(this.GameState);
            placeCounter++;
        }
    }

    #region Bots

    /// <summary>
    /// Draws indexes in [valueStart, valueEnd), since integer Random.Range excludes the upper
    /// bound, until one has a bot prefab; at least one index in the range must have a prefab for it
    /// to return.
    /// </summary>
    public int RandomBotUntil(int valueStart, int valueEnd)
    {
        int value = Random.Range(valueStart, valueEnd);
        while (!levelParametersObj.BotPrefabsTab[value])
        {
            value = Random.Range(valueStart, valueEnd);
        }
        return value;
    }

    /// <summary>
    /// Draws from a pool that is refilled from valuesTab only when empty, removing each draw, so
    /// bots repeat only after the pool is used up. A different valuesTab is ignored until then.
    /// Entries with no prefab are dropped from the pool; with none left it returns 0 even if that
    /// prefab is missing (SetBot then falls back to index 1).
    /// </summary>
    public int RandomBotUntil(int[] valuesTab)
    {

        if (BotToSpawnIndexList == null || BotToSpawnIndexList.Count == 0)
        {
            BotToSpawnIndexList = new List<int>();
            BotToSpawnIndexTempList = new List<int>();

            for (int i = 0; i < valuesTab.Length; i++)
            {
                BotToSpawnIndexList.Add(valuesTab[i]);
            }
            BotToSpawnIndexTempList.Clear();
        }

        int value = 0;

        if (BotToSpawnIndexList.Count > 0)
        {
            value = BotToSpawnIndexList[Random.Range(0, BotToSpawnIndexList.Count-1)];
        }

        while (!levelParametersObj.BotPrefabsTab[value] && BotToSpawnIndexList.Count > 0)
        {
            BotToSpawnIndexList.Remove(value);
            value = 0;
            if (BotToSpawnIndexList.Count > 0)
            {
                value = BotToSpawnIndexList[Random.Range(0, BotToSpawnIndexList.Count - 1)];
            }
        }

        // Removes only the first occurrence, so a value listed twice in valuesTab can be drawn
        // again before the refill.
        BotToSpawnIndexList.Remove(value);

        return value;
    }
    #endregion


    #region Setting Cars
    /// <summary>
    /// Spawns one bot at the next slot. The prefab comes from a random pool in QuickRace, from the
    /// Grand Prix race's boss cars when it lists any, or otherwise from the enemy list in turn;
    /// autoDemoBot switches the car's owner ID and tags from a bot's to the player's.
    /// </summary>
    public void SetBot(bool autoDemoBot)
    {
        if (startPositionsList[placeCounter])
        {
            levelParametersObj = LevelParameters.instance;
            int botPrefabIndex = 0;
            if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.QuickRace)
            {
                botPrefabIndex = RandomBotUntil(this.GameState.EnemyCarsNumbersTab.ToArray());
            }
            else
            {
                if (LevelParameters.SelectedGameplayMode == LevelParameters.GameplayModeEnum.GranPrix && SceneManagment.instance.GrandPrix_RaceContionTab[this.GameState.CurrentGPRaceIndex].BossCars.Length > 0)
                {
                    // Bosses cycle by bot number. Example: two boss cars give bots 0, 1 and 2 the
                    // prefabs boss[0], boss[1] and boss[0].
                    botPrefabIndex = SceneManagment.instance.GrandPrix_RaceContionTab[this.GameState.CurrentGPRaceIndex].BossCars[botCounter % SceneManagment.instance.GrandPrix_RaceContionTab[this.GameState.CurrentGPRaceIndex].BossCars.Length];
                }
                else
                {
                    // Same cycling over the enemy list, which must be non-empty here since its
                    // count is the divisor.
                    botPrefabIndex = this.GameState.EnemyCarsNumbersTab[botCounter % this.GameState.EnemyCarsNumbersTab.Count];
                }
            }
            // NUlLcheck
            if (!levelParametersObj.BotPrefabsTab[botPrefabIndex])
            {
                // Index 1 is the fallback for a missing prefab, and PrefabID below records the
                // fallback rather than the drawn index.
                botPrefabIndex = 1;
            }
            GameObject tempCar = Instantiate(levelParametersObj.BotPrefabsTab[botPrefabIndex]);

            CarController carController = tempCar.GetComponentInChildren<CarController>();
            CarAIControl carAIControl = tempCar.GetComponentInChildren<CarAIControl>();

            // Skill is set by grid order, strongest first. Easy gives Medium then Easy; Medium
            // gives Hard, Medium, then Easy; Hard gives every bot NoRubberbunding. Other levels
            // keep the prefab's value.
            switch (LevelParameters.SelectedBotSkillsLevel)
            {
                case LevelParameters.BotSkillsLevelEnum.Easy:
                    if (botCounter == 0)
                    {
                        carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.Medium;
                    }
                    if (botCounter > 0)
                    {
                        carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.Easy;
                    }

                    break;
                case LevelParameters.BotSkillsLevelEnum.Medium:
                    if (botCounter == 0)
                    {
                        carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.Hard;
                    }
                    if (botCounter == 1)
                    {
                        carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.Medium;
                    }
                    if (botCounter > 1)
                    {
                        carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.Easy;
                    }

                    break;
                case LevelParameters.BotSkillsLevelEnum.Hard:
                    carAIControl.MySkill = LevelParameters.BotSkillsLevelEnum.NoRubberbunding;
                    break;



            }

            RaycastHit hit;
            Vector3 spawnPoint;
            // A normal bot gets owner ID -1 and the Bot tag; the auto-demo bot gets -3 and the
            // Player tag. The tag also goes to each collider in resetScript.filtredCollidersTab,
            // not only to the root object.
            if (autoDemoBot == false)
            {

                carController.CarOwnerID = -1;
                tempCar.tag = "Bot";
                for (int i = 0; i < carController.resetScript.filtredCollidersTab.Length; i++)
                {
                    carController.resetScript.filtredCollidersTab[i].tag = "Bot";
                }

            }
            else                        //Bot na AutoDemo
            {
                carController.CarOwnerID = -3;
                tempCar.tag = "Player";
                for (int i = 0; i < carController.resetScript.filtredCollidersTab.Length; i++)
                {
                    carController.resetScript.filtredCollidersTab[i].tag = "Player";
                }

            }
            carController.PrefabID = botPrefabIndex;
            spawnPoint = startPositionsList[placeCounter].position;
            tempCar.transform.rotation = startPositionsList[placeCounter].rotation;
            // Unlike SetPlayerCar this ray has no layer mask, so any collider below the slot sets
            // the height.
            if (Physics.Raycast(new Vector3(startPositionsList[placeCounter].position.x, startPositionsList[placeCounter].position.y + 2 * spawnDistance, startPositionsList[placeCounter].position.z), -Vector3.up, out hit, 10f))
            {
                spawnPoint.y = hit.point.y + spawnDistance;
            }


            // Rotates the car's current up onto the surface normal on top of the slot's rotation,
            // which keeps its heading.
            tempCar.transform.rotation = Quaternion.FromToRotation(tempCar.transform.up, hit.normal) * tempCar.transform.rotation;
            tempCar.transform.position = spawnPoint;

            carController.RegisterThisCar(this.GameState);
            // Both counters advance only after a bot was placed.
            botCounter++;
            placeCounter++;
        }
        else // default
        {
            // An empty slot logs an error about more bots than start places and spawns nothing.
            Debug.LogError("Chcesz zespawnować więcej botów niż jest miejsc startowych - miejsce dla graczy");
            return;
        }

    }
    #endregion

}
