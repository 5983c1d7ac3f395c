/*
 * Reads one Rewired player's input for a car and passes it on: reset, camera and radio buttons on
 * each Tick, and driving axes to CarController.Move on each FixedTick. The player is picked in
 * Start by the car's CarOwnerID, so the CarController found in Awake must have its ID set by then.
 * SetKeyset sets IsSteeringWheel from the current mode and runs again whenever the game state
 * reports a changed device.
 */
using UnityEngine;

using Rewired;
using SGP;

namespace UnityStandardAssets.Vehicles.Car {
  [RequireComponent(typeof(CarController))]

  public class CarUserControl : MonoBehaviour {

    // setting up references
    private GameState gameState;
    private CarController carController;
    private CarResetScript carReseter;
    public bool IsSteeringWheel;
    private float brake;
    private float accel;
    private float steering;
    private bool handbrake;
    private Player player;
    private void Start() {
      // The car's owner ID is used directly as the Rewired player ID.
      player = ReInput.players.GetPlayer(carController.CarOwnerID);
      TickingMachine.Tick += NewUpdate;
      TickingMachine.FixedTick += NewFixedUpdate;
      SetKeyset();
    }
    private void OnDestroy() {
      TickingMachine.Tick -= NewUpdate;
      TickingMachine.FixedTick -= NewFixedUpdate;
    }
    private void Awake() {
      gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
      carController = GetComponent<CarController>();
      carController.carUserControler = this;
      carController.isSteeringWheel = false;
      carReseter = GetComponent<CarResetScript>();
    }

    private void SetKeyset() {
      // The wheel and both pad types count as a steering wheel here; every other controller type
      // does not.
      if (gameState.CurrentMode.controlerType == LevelParameters.SteeringControllerEnum.SteeringWheel ||
        gameState.CurrentMode.controlerType == LevelParameters.SteeringControllerEnum.XboxLikePad ||
        gameState.CurrentMode.controlerType == LevelParameters.SteeringControllerEnum.PS4LikePad) {
        IsSteeringWheel = true;
      }
      else{
       IsSteeringWheel = false;
      }
    }
    private void NewUpdate(float deltaTime) {
      if (gameState.IsDeviceChanged) {
        SetKeyset();
      }
      if (carController.IsInputEnable && !gameState.IsPhotomode) {
        if (player.GetButtonDown("Reset")) {
          // The reset script is looked up again if Awake found none.
          if (carReseter == null) {
            carReseter = GetComponent<CarResetScript>();
          }
          carReseter.ResetCarByKey();
        }
        if (player.GetButtonDown("CameraSwitch")) {
          carController.CarCamera.SwitchCameraMode();
        }
        
        // Look-back lasts from the press to the release of the same button.
        if (player.GetButtonDown("CameraBack")) {
          carController.CarCamera.LookBack(true);
        }
        if (player.GetButtonUp("CameraBack")) {
          carController.CarCamera.LookBack(false);
        }
        
        // The radio only changes station while the race timer runs.
        if (player.GetButtonDown("NextRadiostation") && gameState.IsTimerRunning) {
          gameState.radio.NextRadiostation(-1);
        }
      }
    }
    private void NewFixedUpdate(float deltaTime) {

      // In photo mode Move is not called at all, so the car gets no driving input.
      if(gameState.IsPhotomode){
        return;
      }

      accel = player.GetAxis("Accelerator");
      brake = player.GetAxis("Brake");
      steering = player.GetAxisRaw("Steering");
      handbrake = player.GetButton("Handbrake");

#region PhotoMode
      if (carController != null && carController.CarCamera != null) {
        carController.CarCamera.AutoCam.FotoModeInputX = player.GetAxis("Camera_Horizontal");
        // Keyboard camera input is scaled to 2.5 %; other controllers pass their axis unchanged.
        carController.CarCamera.AutoCam.FotoModeInputX *= LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard ? 0.025f : 1;
        carController.CarCamera.AutoCam.FotoModeInputY = player.GetAxis("Camera_Vertical");
        carController.CarCamera.AutoCam.FotoModeInputY *= LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.Keyboard ? 0.025f : 1;
      }
#endregion

      // This test uses LevelParameters.SelectedController rather than IsSteeringWheel, so an
      // XboxLikePad takes the else branch here.
      if (LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.SteeringWheel ||
        LevelParameters.SelectedController == LevelParameters.SteeringControllerEnum.PS4LikePad) {
        carController.isSteeringWheel = true;
        // When both pedals read non-zero, each is mapped from -1..1 to 0..1: -1 becomes 0, 0
        // becomes 0.5 and 0.5 becomes 0.75.
        if (accel != 0 && brake != 0) {
          accel = (accel + 1) / 2;
          brake = (brake + 1) / 2;
        }
      }
      else {
        carController.isSteeringWheel = false;
      }

      // With input disabled, steering is still passed on, but accelerator, brake and handbrake are
      // zeroed.
      if (carController.IsInputEnable) {
        carController.Move(steering, accel, brake, handbrake,deltaTime);
      }
      else {
        carController.Move(steering, 0, 0, false,deltaTime);
      }
    }
  }
}
