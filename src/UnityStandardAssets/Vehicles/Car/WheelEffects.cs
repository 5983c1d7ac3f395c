/*
 * Drives one wheel's visual and sound feedback from its WheelCollider. On each Tick,
 * CheckWheelSpeed swaps between the slow and fast wheel meshes by speed. SkidUpdate plays sidewall
 * and off-track sounds from the ground hit and lays skid marks while isSkidding is set. Skidding
 * is switched by EmitTyreSmoke, StopTyreSmoke and EndSkidTrail, and the skid sound by PlayAudio,
 * UpdateAudio and StopAudio. The pause and resume hooks freeze the smoke and bring it back to its
 * state before the pause.
 */
using SGP;
using UnityEngine;

namespace UnityStandardAssets.Vehicles.Car {
  [RequireComponent(typeof(WheelCollider))]
  public class WheelEffects : MonoBehaviour {
    [HideInInspector]
    public bool IsPlayingAudio { get; private set; }
    private ParticleSystem skidParticles;
    private bool isSkidding;
    private bool wasSmoking;
    private WheelCollider wheelCollider;
    private CarSoundsController carSoundController;
    [SerializeField]
    public MeshRenderer wheelModel_Slow;
    [SerializeField]
    public MeshRenderer wheelModel_Fast;
    /// <summary>
    /// Speed in km/h above which the fast mesh is shown; the slow mesh returns only below 10.
    /// </summary>
    private const float MESH_SWITCH_SpeedTrashhold = 20f;
    private bool isFastWheelEffect = false;
    private CarController car;
    private Rigidbody rb;
    private Skidmarks skidmarksController;
    private WheelHit wheelHitInfo;
    /// <summary>
    /// A skid total below SKID_FX_SPEED lays no mark; a total of MAX_SKID_INTENSITY or more gives
    /// full intensity.
    /// </summary>
    private const float SKID_FX_SPEED = 0.025f;
    private const float MAX_SKID_INTENSITY = 2.5f;
    private const float WHEEL_SLIP_MULTIPLIER = 45;
    private float lastFixedUpdateTime;
    private Transform wheeltransform;
    private bool isPlayingOnSidewall;
    private bool isPlayingOffTrack;
    private bool isPlayingSurfaceFromDragMod;
    [SerializeField]
    private TrailRenderer trail;
    /// <summary>
    /// Index returned by AddSkidMark and passed back on the next call so that marks join into one
    /// trail; -1 starts a new trail.
    /// </summary>
    private int lastSkid = -1;
    ICollider icol;
    public int MyID;
    private void Awake() {
      carSoundController = GetComponentInParent<CarSoundsController>();
      skidParticles = GetComponentInChildren<ParticleSystem>();
      wheelCollider = GetComponent<WheelCollider>();
      wheeltransform = transform;
      // Places the smoke emitter one radius below the wheel centre, at the contact point.
      skidParticles.transform.position = wheeltransform.position - wheeltransform.up * wheelCollider.radius;
      skidmarksController = GameObject.Find("TrackLogic").GetComponent<Skidmarks>();
      icol = GetComponentInParent<ICollider>();
    }

    // Use this for initialization
    private void Start() {
      car = GetComponentInParent<CarController>();
      rb = car.M_Rigidbody;
      TickingMachine.Tick += CheckWheelSpeed;
      TickingMachine.OnPauseGame += OnPauseGame;
      TickingMachine.OnResumeGame += OnResumeGame;
      TickingMachine.Tick += SkidUpdate;
      if (skidParticles == null) {
        Debug.LogWarning(" no particle system found in wheel to generate smoke particles");
      }
      else {
        skidParticles.Stop();
      }
      IsPlayingAudio = false;
      isFastWheelEffect = false;
      isPlayingOnSidewall = false;
      isPlayingSurfaceFromDragMod = false;
    }

    private void SkidUpdate(float deltaTime) {

      #region DisablingWhenCarIsOffScene
      // For owner -1 cars, when the player is out of range or not behind them, all surface sounds
      // stop, the trail breaks and nothing else runs.
      if(car.CarOwnerID == -1 && !car.CarAi.IsPlayerInRange) {
          lastSkid = -1;
          if (isPlayingOnSidewall) {
            car.CarSoundController.StopSideWall();
            isPlayingOnSidewall = false;
          }
          if (isPlayingOffTrack) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingOffTrack = false;
          }
          if (isPlayingSurfaceFromDragMod) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingSurfaceFromDragMod = false;
          }
          return;
        }
      if(car.CarOwnerID == -1 && !car.CarAi.CurrentBehaviour.IsPlayerBehindMe) {
          lastSkid = -1;
          if (isPlayingOnSidewall) {
            car.CarSoundController.StopSideWall();
            isPlayingOnSidewall = false;
          }
          if (isPlayingOffTrack) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingOffTrack = false;
          }
          if (isPlayingSurfaceFromDragMod) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingSurfaceFromDragMod = false;
          }
          return;
       }
       #endregion

      if (wheelCollider.GetGroundHit(out wheelHitInfo)) {
        // Surface sounds and vibration are handled only for cars whose owner ID is not -1.
        if(car.CarOwnerID != -1) {
          // Each surface sound follows the same pattern: start on the first hit, update and
          // vibrate while it lasts, and stop on the first frame without it.
          if (wheelHitInfo.collider.gameObject.CompareTag("SideWallSounds")) {
            if (!isPlayingOnSidewall) {
              isPlayingOnSidewall = true;
              car.CarSoundController.PlaySideWall(wheeltransform);
            }
            else {
              car.CarSoundController.UpdateSideWall(wheeltransform);
              VibrationController.VibreOnBurnout(car.CarOwnerID, 0.1f);
            }
          }
          else if (isPlayingOnSidewall) {
            car.CarSoundController.StopSideWall();
            isPlayingOnSidewall = false;
          }
          // Ground colliders on layer 6 trigger the off-track sound.
          if (wheelHitInfo.collider.gameObject.layer.Equals(6)) {
            if (!isPlayingOffTrack) {
              car.CarSoundController.PlayOffTrackRide(wheeltransform);
              isPlayingOffTrack = true;
            }
            else {
              car.CarSoundController.UpdateOffTrackRide(wheeltransform);
              VibrationController.VibreOnBurnout(car.CarOwnerID, 0.1f);
            }
          }
          else if (isPlayingOffTrack) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingOffTrack = false;
          }
          // Public flag set from outside; it uses the same off-track sound calls as the layer 6
          // case.
          if (SoundOnSurfaceFromDragMod) {
            if (!isPlayingSurfaceFromDragMod) {
              car.CarSoundController.PlayOffTrackRide(wheeltransform);
              isPlayingSurfaceFromDragMod = true;
            }
            else {
              car.CarSoundController.UpdateOffTrackRide(wheeltransform);
              VibrationController.VibreOnBurnout(car.CarOwnerID, 0.1f);
            }
          }
          else if (isPlayingSurfaceFromDragMod) {
            car.CarSoundController.StopOffTrackRide();
            isPlayingSurfaceFromDragMod = false;
          }

        }
        if (isSkidding) {


          // Sideways slip is the wheel-local x component of the car's velocity.
          Vector3 localVelocity = wheeltransform.InverseTransformDirection(rb.velocity);
          float skidTotal = Mathf.Abs(localVelocity.x);


          // Rim speed in m/s is radius times 2π times rpm / 60; for example, radius 0.35 and rpm
          // 600 give about 22 m/s.
          float wheelAngularVelocity = wheelCollider.radius * ((2 * Mathf.PI) * wheelCollider.rpm / 60);
          float carForwardVel = Vector3.Dot(rb.velocity, wheeltransform.forward);

          float wheelSpin = Mathf.Abs(carForwardVel - wheelAngularVelocity) * WHEEL_SLIP_MULTIPLIER;
          // Spin counts only below a forward speed of 10. For example, forward 2 and rim 3 give 1
          // × 45 × 8 = 360, while at forward 10 or faster it is 0.
          wheelSpin = Mathf.Max(0.0f, wheelSpin * (10 - carForwardVel));


          skidTotal += wheelSpin;
          if (skidTotal >= SKID_FX_SPEED) {
            // For example, a skid total of 1 gives an intensity of 0.4, and any total of 2.5 or
            // more gives 1.
            float intensity = Mathf.Clamp01(skidTotal / MAX_SKID_INTENSITY);
            Vector3 skidPoint = wheeltransform.position - (wheeltransform.up * wheelCollider.radius);
            lastSkid = skidmarksController.AddSkidMark(skidPoint, wheelHitInfo.normal, intensity, lastSkid);
          }
          else {
            lastSkid = -1;
          }
        }
        else {
          lastSkid = -1;
        }
      }
      else {
        // A wheel off the ground breaks its trail and stops all three surface sounds.
        lastSkid = -1;
        if (isPlayingOnSidewall) {
          car.CarSoundController.StopSideWall();
          isPlayingOnSidewall = false;
        }
        if (isPlayingOffTrack) {
          car.CarSoundController.StopOffTrackRide();
          isPlayingOffTrack = false;
        }
        if (isPlayingSurfaceFromDragMod) {
          car.CarSoundController.StopOffTrackRide();
          isPlayingSurfaceFromDragMod = false;
        }
      }
    }
    public bool SoundOnSurfaceFromDragMod;
    private void CheckWheelSpeed(float deltaTime) {
      // Converts rpm to km/h. For example, radius 0.35 and rpm 300 give about 11 m/s, which is
      // about 39.6 km/h, so the fast mesh is used.
      var wheelSpeed = (wheelCollider.rpm * (2 * Mathf.PI * wheelCollider.radius) / 60) * 3.6f;
      // Hysteresis: the mesh switches to fast above 20 and back to slow below 10, and anything in
      // between keeps the current mesh. The absolute value makes reverse spin count the same.
      if (Mathf.Abs(wheelSpeed) > Mathf.Abs(MESH_SWITCH_SpeedTrashhold)) {
        if (!isFastWheelEffect) {
          wheelModel_Slow.enabled = false;
          wheelModel_Fast.enabled = true;
          isFastWheelEffect = true;
        }
      }
      else {
        if (Mathf.Abs(wheelSpeed) < Mathf.Abs(-10f)) {
          if (isFastWheelEffect) {
            wheelModel_Slow.enabled = true;
            wheelModel_Fast.enabled = false;
            isFastWheelEffect = false;
          }
        }
      }
    }

    /// <summary>
    /// Setting isSkidding makes SkidUpdate start laying marks on the next Tick.
    /// </summary>
    public void EmitTyreSmoke() {
      skidParticles.Play();
      isSkidding = true;
    }


    public void StopTyreSmoke() {
      skidParticles.Stop();
      isSkidding = false;
    }
    private void OnDestroy() {
      skidParticles.Stop();
      TickingMachine.Tick -= CheckWheelSpeed;
      TickingMachine.OnPauseGame -= OnPauseGame;
      TickingMachine.OnResumeGame -= OnResumeGame;
      TickingMachine.Tick -= SkidUpdate;
    }

    private void OnPauseGame(float delta) {
      // Whether smoke was being emitted is saved, so OnResumeGame can restore that state.
      wasSmoking = skidParticles.isEmitting;
      skidParticles.Pause();
    }

    private void OnResumeGame(float delta) {
      skidParticles.Play();
      // Play also starts the emission again: a wheel that was not smoking before the pause only
      // lets its last smoke fade out.
      if (!wasSmoking) {
        skidParticles.Stop();
      }
    }
    /// <summary>
    /// IsPlayingAudio is set here and cleared only by StopAudio.
    /// </summary>
    public void PlayAudio(float value) {
      carSoundController.PlaySkiddingSound(skidParticles.transform,value);
      IsPlayingAudio = true;
    }
    public void UpdateAudio(float value) {
      carSoundController.UpdateSkiddingSoundParam(skidParticles.transform, value);
    }
    public void StopAudio() {
      carSoundController.StopSkiddingSound();
      IsPlayingAudio = false;
    }
    /// <summary>
    /// Stops skid marks while leaving the smoke particles running.
    /// </summary>
    public void EndSkidTrail() {
      isSkidding = false;
    }
  }
}
