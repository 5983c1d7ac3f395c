using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandardAssets.Vehicles.Car;

/// <summary>
/// Counts laps per car and reports lap and finish events to GameState.
/// </summary>
[RequireComponent(typeof(Collider))]
public class StartFinishLine : MonoBehaviour
{
    [SerializeField]
    [Header("Cars stats settings")]
    private string carColliderName = "caroseria";

    private GameState gameState;

    /// <summary>
    /// Per car ID: 0 means not yet crossed, 1 means the first crossing has started lap 1, up to
    /// Laps, and Laps + 1 means finished. A finished car's later crossings match no branch and are
    /// ignored.
    /// </summary>
    private Dictionary<int, int> racersLapsDict;

    private Collider myCollider;

    private void Awake()
    {
        // GameState and the trigger setup are resolved only once scene loading is confirmed, so
        // TrackLogic exists by then.
        WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
    }

    private void OnSceneLoaded(Scene scene)
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        myCollider = GetComponent<Collider>();
        myCollider.isTrigger = true;
    }

    private void OnDestroy()
    {
        WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
    }

    // Use this for initialization
    void Start()
    {
        racersLapsDict = new Dictionary<int, int>();
    }

    void OnTriggerEnter(Collider col)
    {
        if (col.CompareTag("Bot") || col.CompareTag("Player"))
        {
            // Only the collider with this name counts. Other colliders on the same car would
            // otherwise register the crossing again.
            if (col.gameObject.name == carColliderName)
            {
                CarController collCar = col.GetComponent<ICollider>().Car;

                if (!racersLapsDict.ContainsKey(collCar.CarID))
                {
                    racersLapsDict[collCar.CarID] = 0;
                }

                // The first crossing starts the race rather than completing a lap. Ghost recording
                // starts only for an owned car.
                if (racersLapsDict[collCar.CarID] == 0) // если гонщик еще не проезжал финишную прямую
                {
                    racersLapsDict[collCar.CarID] = 1; // увеличиваем его круг
                    if (collCar.CarOwnerID >= 0 && LevelParameters.isGhost)
                    {
                        gameState.StartRecordingAndPlayOldRecord();
                    }
                }
                else if (racersLapsDict[collCar.CarID] < gameState.CurrentMode.Laps) // если гонщик проезжал финишную прямую менее раз, чем кругов в заезде
                {
                    // A lap counts only if every checkpoint was visited. Checkpoints are cleared
                    // either way, so a partial lap must be driven in full again.
                    if (collCar.AllCheckpointWasVisited() == true) // проверяем, прошел ли он все чекпоинты
                    {
                        racersLapsDict[collCar.CarID]++;
                        gameState.CarNextLap(collCar, gameState.GlobalTime);
                        collCar.ResetCheckpoints();
                    }
                    else
                    {
                        collCar.ResetCheckpoints();
                    }
                }
                else if (racersLapsDict[collCar.CarID] == gameState.CurrentMode.Laps) // на последнем круге
                {
                    // On the final lap a crossing without all checkpoints leaves them untouched,
                    // so the car can still finish on a later crossing.
                    if (collCar.AllCheckpointWasVisited() == true) // проверяем, прошел ли он все чекпоинты
                    {
                        racersLapsDict[collCar.CarID] = gameState.CurrentMode.Laps + 1;
                        // The final lap's last sector is timed as the modes time it on every other
                        // lap, and the optimal lap is summed before the finish stores it.
                        if (collCar.Hud && collCar.CarOwnerID != -1) collCar.PingSectorTime(gameState.CheckpointsNumber, collCar.CurrentLap);
                        collCar.ResetCheckpoints();
                        gameState.CarOnFinish(collCar, gameState.GlobalTime);  // достиг финиша
                    }
                }
            }
        }
    }
}
