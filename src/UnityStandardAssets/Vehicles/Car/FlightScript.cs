/*
 * Decides on each Tick whether the car is airborne by casting two short rays down along the car's
 * down axis from origin and origin2. The car counts as grounded only when both rays hit within
 * deadZone. It sets IsFlying, which CarResetScript reads, and runs landing effects or starts the
 * fly sound on each change. The owner ID decides which sounds, camera effects and vibrations a car
 * gets.
 */
using UnityEngine;
using UnityStandardAssets.Utility;
using SGP;

namespace UnityStandardAssets.Vehicles.Car {
  public class FlightScript : MonoBehaviour {

    [SerializeField]
    public Transform origin;
    [SerializeField]
    public Transform origin2;
    [Header("Fly Detection")]
    [SerializeField]
    private float deadZone = 0.5f;
    private CarController car;
    WaypointProgressTracker progressTracker;
    public bool IsFlying;
    private SoundsController soundController;
    private CarSoundsController carSoundController;
    private Transform m_Transform;

    private void Awake() {
      soundController = GameObject.Find("TrackLogic").GetComponent<SoundsController>();
      carSoundController = GetComponent<CarSoundsController>();
      car = GetComponent<CarController>();
      progressTracker = GetComponent<WaypointProgressTracker>();
      m_Transform = GetComponent<Transform>();
    }

    private void Start() {
      TickingMachine.Tick += NewUpdate;
      TickingMachine.OnResumeGame += OnResumeGame;
    }
    private void OnDestroy() {
      TickingMachine.Tick -= NewUpdate;
      TickingMachine.OnResumeGame -= OnResumeGame;
    }
    /// <summary>
    /// Acts only on the change into flight; owner IDs -1 and -2 get no fly sound.
    /// </summary>
    private void onFlight() {
      if (IsFlying == false) {
        IsFlying = true;
        if (car.CarOwnerID != -1 && car.CarOwnerID != -2) {
          soundController.PlayFlySound();
        }
      }
    }

    private void onLanding() {
      IsFlying = false;
      // The camera effect and vibration also skip owner ID -3.
      if(car.CarOwnerID != -1 && car.CarOwnerID != -3 && car.CarOwnerID != -2) {
        car.CarCamera.CarFlightCameraEffect();
        VibrationController.VibreOnLanding(car.CarOwnerID);
      }
      // The fly sound stops for every car that started it, -3 included.
      if (car.CarOwnerID != -1 && car.CarOwnerID != -2) {
        soundController.StopFlySound();
      }
      // Every car plays the ground-hit sound on landing, whatever its owner ID.
      carSoundController.PlayOnceCarHitGround(0.1f);
    }

    private void NewUpdate(float deltaTime) {

      RaycastHit hit;
      RaycastHit hit2;
      // If either ray misses within deadZone, the car counts as flying.
      if (Physics.Raycast(origin.position, -m_Transform.up, out hit, deadZone) && Physics.Raycast(origin2.position, -m_Transform.up, out hit2, deadZone)) {
        if (IsFlying == true) {
          onLanding();
        }
      }
      else {
        onFlight();
      }
    }

    /// <summary>
    /// Clears IsFlying on resume, so the next Tick that finds the car in the air runs onFlight
    /// again, while a grounded car gets no onLanding call.
    /// </summary>
    private void OnResumeGame(float deltaTime) {
      if (IsFlying) {
        IsFlying = false;
        if (car.CarOwnerID != -1 && car.CarOwnerID != -2) {
          soundController.PlayFlySound();
        }
      }
    }
  }
}
