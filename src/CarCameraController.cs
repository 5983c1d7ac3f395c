/*
 * Drives one player's race camera. Awake gathers the AutoCam_ER rig, the MilkShake shaker and the
 * player profile. Start subscribes NewUpdate to SGP.TickingMachine.Tick and applies mode 3.
 * RegisterCar supplies the CarController whose CameraPositions, CurrentSpeed and MaxSpeed the
 * modes and shakes read, so car must be set before Start and before the first tick. SetCameraMode
 * rewrites the AutoCam tuning and the rig offsets for each mode and remembers the previous mode
 * for LookBack. Each tick recomputes screenshakeFactor, and every shake method scales its preset
 * by that factor and keeps its instance so StopShakeCameraEffect and FinishLineCameraEffect can
 * halt it.
 */
using System;
using Cinemachine;
using FMODUnity;
using MilkShake;
using UnityEngine;
using UnityEngine.Rendering.Universal;
using UnityStandardAssets.Cameras;
using UnityStandardAssets.ImageEffects;
using UnityStandardAssets.Vehicles.Car;

public class CarCameraController : MonoBehaviour
{

	/// <summary>
	/// Looks up the object named "TrackLogic" by name. Camera is taken from AutoCam.CameraToSteer,
	/// so an AutoCam_ER component must sit on this same object or the line after it throws.
	/// </summary>
	private void Awake() {
        this.gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
		this.AutoCam = base.GetComponent<AutoCam_ER>();
		this.MyShaker = base.GetComponentInChildren<global::MilkShake.Shaker>();
        this.listener= base.GetComponentInChildren<FMODUnity.StudioListener>();
		this.Camera = this.AutoCam.CameraToSteer;
        this._playerProfile = MELMERENPlayerProfile.Profile;
    }

	private void Start() {
		SGP.TickingMachine.Tick += NewUpdate;
        // currentCameraMode is seeded with 0 so that the mode-3 call passes SetCameraMode's change
        // check. Afterwards lastCameraMode is 0 and currentCameraMode is 3.
        lastCameraMode = 3;
        currentCameraMode = 0;
		this.SetCameraMode(3);


        // A profile with no screenshake value falls back to 50.
        screenshakeFactor = this._playerProfile.ScreenshakeFactor ?? 50;
        
        // Layer 10 gets TerrainLayer_RenderDist and layer 11 gets 0, which Unity treats as "use
        // farClipPlane". All other layers get NoSkyLayers_RenderDist. The public distance fields
        // are read only here, so changing them later has no effect on this camera.
        this.Camera.layerCullDistances=new float[32] { NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, TerrainLayer_RenderDist, 0, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist,
            NoSkyLayers_RenderDist , NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist, NoSkyLayers_RenderDist };
        
    }

    /// <summary>
    /// Runs once per SGP tick. deltaTime is not used; the work depends only on the profile, the
    /// car's speed and the mode flags.
    /// </summary>
    private void NewUpdate(float deltaTime)
    {

        screenshakeFactor = this._playerProfile.ScreenshakeFactor ?? 50;
        // The profile value is scaled by 1.5 and truncated, then capped at 50 below. For example,
        // 20 becomes 30, 40 becomes 60 and then 50, and the default 50 becomes 75 and then 50. The
        // result is therefore at most 50, or 0 when the profile value is 0.
        screenshakeFactor = (int)(this.screenshakeFactor*1.5f);
        if (screenshakeFactor == 0)
        {
            // A factor of 0 stops every shake each tick and skips the speed check.
            StopShakeCameraEffect();
            return;
        }

        if (screenshakeFactor > 50.0f)
        {
            screenshakeFactor = 50;
        }

        

        // Above speedShakeSpeed the speed shake is started or updated. Otherwise it fades out over
        // 0.05 s without being removed, so CarSpeedCameraShake can restart the same instance
        // later.
        if (this.car.CurrentSpeed > this.speedShakeSpeed)
        {
            CarSpeedCameraShake();
        }
        else 
        {
            if (speedShakeInstance != null)
                speedShakeInstance.Stop(0.05f, false);
        }
    }

    /// <summary>
    /// true switches to mode 0 and records the current mode in lastCameraMode. false returns to
    /// that recorded mode.
    /// </summary>
    public void LookBack(bool value) {
		if (value) {
			this.SetCameraMode(0);
		} else {
			this.SetCameraMode(lastCameraMode);
		}
	}

	/// <summary>
	/// Cycles through the modes from 1 upward, so mode 0 is reached only through LookBack. Outside
	/// trailer builds the last three enum values are skipped. For example, with 8 enum values a
	/// normal build cycles 1, 2, 3, 4, 1, and a trailer build cycles 1 to 7. From mode 0 the next
	/// mode is 1.
	/// </summary>
	public void SwitchCameraMode() {
        int maxM = Enum.GetValues(typeof(LevelParameters.CameraEnum)).Length;
        if(!LevelParameters.IS_BuildForTrailer) maxM -= 3;
        
        if (this.currentCameraMode + 1 >= maxM) {
            this.SetCameraMode(1);
		} else {
			this.SetCameraMode(this.currentCameraMode + 1);
		}
	}

	/// <summary>
	/// Does nothing when the mode is unchanged. Values other than 0 to 7 still update
	/// lastCameraMode and currentCameraMode but leave the rig untouched. Each case reads
	/// car.CameraPositions[n] and its first child, so that array needs an entry with a child for
	/// every mode used.
	/// </summary>
	private void SetCameraMode(int cameraMode) {
		if (cameraMode != currentCameraMode) {
			this.lastCameraMode = this.currentCameraMode;
			this.currentCameraMode = cameraMode;
			switch (cameraMode) {
			case 7:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = false;
				this.AutoCam.m_FollowTilt = false;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 75f;
                this.AutoCam.nitroFOV = 75f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                // The camera's parent takes the child's local position, and the grandparent takes
                // the mode anchor's local position and rotation, which gives a two-level offset
                // from the car.
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[7].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[7].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[7].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 5f;
				this.AutoCam.m_MoveHorizontalSpeed = 90f;
				this.AutoCam.m_MoveVerticalSpeed = 90f;
				this.AutoCam.m_SpinTurnLimit = 180f;
				this.AutoCam.m_TargetVelocityLowerLimit = 999f;
				break;
			case 6:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = false;
				this.AutoCam.m_FollowTilt = false;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 52f;
				this.AutoCam.nitroFOV = 60f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[6].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[6].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[6].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 5f;
				this.AutoCam.m_MoveHorizontalSpeed = 90f;
				this.AutoCam.m_MoveVerticalSpeed = 90f;
				this.AutoCam.m_SpinTurnLimit = 180f;
				this.AutoCam.m_TargetVelocityLowerLimit = 999f;
				break;
			case 5:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = false;
				this.AutoCam.m_FollowTilt = false;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 52f;
                this.AutoCam.nitroFOV = 60f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[5].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[5].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[5].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 5f;
				this.AutoCam.m_MoveHorizontalSpeed = 90f;
				this.AutoCam.m_MoveVerticalSpeed = 90f;
				this.AutoCam.m_SpinTurnLimit = 180f;
				this.AutoCam.m_TargetVelocityLowerLimit = 999f;
				break;
			case 4:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = true;
				this.AutoCam.m_FollowTilt = true;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 85f;
				this.AutoCam.nitroFOV = 95f;
                this.AutoCam.IsCarStaticCamera = false;
                this.AutoCam.IsSpeedFovChangeAvalible = true;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[4].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[4].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[4].localRotation;
				// Only modes 3 and 4 enable speed and nitro shake and set
				// IsSpeedFovChangeAvalible. Every other case clears both shake flags.
				this.isSpeedShake = true;
				this.isNitroShake = true;
				this.AutoCam.m_TurnSpeed = 5f;
				this.AutoCam.m_MoveHorizontalSpeed = 45f;
				this.AutoCam.m_MoveVerticalSpeed = 24f;
				this.AutoCam.m_SpinTurnLimit = 90f;
				this.AutoCam.m_TargetVelocityLowerLimit = 4f;
				break;
			case 3:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = true;
				this.AutoCam.m_FollowTilt = true;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 85f;
				this.AutoCam.nitroFOV = 95f;
                this.AutoCam.IsCarStaticCamera = false;
                this.AutoCam.IsSpeedFovChangeAvalible = true;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[3].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[3].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[3].localRotation;
				this.isSpeedShake = true;
				this.isNitroShake = true;
				this.AutoCam.m_TurnSpeed = 5f;
				this.AutoCam.m_MoveHorizontalSpeed = 45f;
				this.AutoCam.m_MoveVerticalSpeed = 24f;
				this.AutoCam.m_SpinTurnLimit = 90f;
				this.AutoCam.m_TargetVelocityLowerLimit = 4f;
				break;
			case 2:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = false;
				this.AutoCam.m_FollowTilt = false;
				this.AutoCam.minFOV = 55f;
				this.AutoCam.maxFOV = 55f;
				this.AutoCam.nitroFOV = 55f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[2].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[2].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[2].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 30f;
				this.AutoCam.m_MoveHorizontalSpeed = 90f;
				this.AutoCam.m_MoveVerticalSpeed = 90f;
				this.AutoCam.m_SpinTurnLimit = 180f;
				this.AutoCam.m_TargetVelocityLowerLimit = 9999f;
				break;
			case 1:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = false;
				this.AutoCam.m_FollowTilt = false;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 65f;
				this.AutoCam.nitroFOV = 70f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[1].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[1].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[1].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 30f;
				this.AutoCam.m_MoveHorizontalSpeed = 90f;
				this.AutoCam.m_MoveVerticalSpeed = 90f;
				this.AutoCam.m_SpinTurnLimit = 180f;
				this.AutoCam.m_TargetVelocityLowerLimit = 9999f;
				break;
			case 0:
                this.AutoCam.m_UpdateType = AbstractTarget_Follower.UpdateType.FixedUpdate;
                this.AutoCam.m_FollowVelocity = true;
				this.AutoCam.m_FollowTilt = true;
				this.AutoCam.minFOV = 50f;
				this.AutoCam.maxFOV = 70f;
				this.AutoCam.nitroFOV = 82f;
                this.AutoCam.IsCarStaticCamera = true;
                this.AutoCam.IsSpeedFovChangeAvalible = false;
                this.Camera.transform.parent.localPosition = this.car.CameraPositions[0].GetChild(0).localPosition;
				this.Camera.transform.parent.parent.localPosition = this.car.CameraPositions[0].localPosition;
				this.Camera.transform.parent.parent.localRotation = this.car.CameraPositions[0].localRotation;
				this.isSpeedShake = false;
				this.isNitroShake = false;
				this.AutoCam.m_TurnSpeed = 22f;
				this.AutoCam.m_MoveHorizontalSpeed = 45f;
				this.AutoCam.m_MoveVerticalSpeed = 24f;
				this.AutoCam.m_SpinTurnLimit = 90f;
				this.AutoCam.m_TargetVelocityLowerLimit = 4f;
				break;
			}
            // With more than two players, speed and nitro shake stay off until the mode changes
            // again. screenshakeFactor is recomputed from the profile on the next tick, so
            // collision, landing and burnout shakes, which check only the factor, fire again after
            // that.
            if (LevelParameters.SelectedPlayers > 2) {
                this.isSpeedShake = false;
                this.isNitroShake = false;
                this.screenshakeFactor = 0;
            }
        }
	}

	/// <summary>
	/// The follow target and the cached CarController both come from the same transform. car is
	/// null if that transform has no CarController.
	/// </summary>
	public void RegisterCar(Transform carTrans) {
		this.AutoCam.SetTarget(carTrans);
		this.car = carTrans.GetComponent<CarController>();
	}

	/// <summary>
	/// Rect uses normalized viewport coordinates with y measured from the bottom. With 2 players,
	/// player 1 takes the bottom half and any other index the top half. With 3 players, 0 is
	/// top-left, 1 is top-right and 2 spans the bottom. With 4 players, 0 is top-left, 1 top-right,
	/// 2 bottom-right and 3 bottom-left. Other player counts leave the rect unchanged.
	/// </summary>
	public void SetSplitscreen(int currentPlayer, int playersNr) {
		if (playersNr == 2) {
			if (currentPlayer == 1) {
				this.Camera.rect = new Rect(0f, 0f, 1f, 0.5f);
			} else {
				this.Camera.rect = new Rect(0f, 0.5f, 1f, 0.5f);
			}
		}
		if (playersNr == 3) {
			if (currentPlayer == 0) {
				this.Camera.rect = new Rect(0f, 0.5f, 0.5f, 0.5f);
			}
			if (currentPlayer == 1) {
				this.Camera.rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
			}
			if (currentPlayer == 2) {
				this.Camera.rect = new Rect(0f, 0f, 1f, 0.5f);
			}
		}
		if (playersNr == 4) {
			if (currentPlayer == 0) {
				this.Camera.rect = new Rect(0f, 0.5f, 0.5f, 0.5f);
			}
			if (currentPlayer == 1) {
				this.Camera.rect = new Rect(0.5f, 0.5f, 0.5f, 0.5f);
			}
			if (currentPlayer == 2) {
				this.Camera.rect = new Rect(0.5f, 0f, 0.5f, 0.5f);
			}
			if (currentPlayer == 3) {
				this.Camera.rect = new Rect(0f, 0f, 0.5f, 0.5f);
			}
		}
	}

	/// <summary>
	/// Stops all five shake instances at once (zero fade, removal flag set), then turns off URP
	/// post-processing. The camera must carry UniversalAdditionalCameraData.
	/// </summary>
	public void FinishLineCameraEffect() {
		if (this.burnoutShakeInstance != null) {
			this.burnoutShakeInstance.Stop(0f, true);
		}
		if (this.speedShakeInstance != null) {
			this.speedShakeInstance.Stop(0f, true);
		}
		if (this.collisionShakeInstance != null) {
			this.collisionShakeInstance.Stop(0f, true);
		}
		if (this.landingShakeInstance != null) {
			this.landingShakeInstance.Stop(0f, true);
		}
		if (this.nitroShakeInstance != null) {
			this.nitroShakeInstance.Stop(0f, true);
		}
        this.Camera.GetComponent<UniversalAdditionalCameraData>().renderPostProcessing = false;
    }

	/// <summary>
	/// Turning nitro off only resets the FOV; any running nitro shake is not stopped here.
	/// </summary>
	public void CarNitroCameraEffects(bool value)
    {
		if (value) {
			this.CarNitroCameraShake();
            AutoCam.SetNitroFov(true);
        }
		else
        {
            AutoCam.SetNitroFov(false);
 
        }
	}

	public void CarNitroCameraShake() {
		if (this.isNitroShake && this.screenshakeFactor != 0) {
			// Each call starts a new instance and replaces the stored reference. Strength is the
			// preset strength times factor/100, so at the capped factor of 50 the shake runs at
			// half strength.
			this.nitroShakeInstance = this.MyShaker.Shake(this.nitroShakePreset,null);
			this.nitroShakeInstance.StrengthScale = this.nitroShakePreset.Strength * (this.screenshakeFactor / 100f);
        }
	}

	public void CarSpeedCameraShake() {
        // Speed_t is normalized speed above the threshold. With threshold 50 and MaxSpeed 150, a
        // speed of 100 gives 0.5. Mathf.Lerp clamps t to 0..1, so roughness stops growing at
        // MaxSpeed.
        Speed_t = (this.car.CurrentSpeed - this.speedShakeSpeed) / (this.car.MaxSpeed - this.speedShakeSpeed);
		if (this.isSpeedShake && this.screenshakeFactor != 0) {
			if (this.speedShakeInstance == null) {
				// The speed shake instance is created once and reused, and restarted with a 0.05 s
				// fade-in whenever it has stopped.
				this.speedShakeInstance = this.MyShaker.Shake(this.speedShakePreset, null);
			}
			if (this.speedShakeInstance.State == ShakeState.Stopped) {
				this.speedShakeInstance.Start(0.05f);
			}
			this.speedShakeInstance.RoughnessScale = Mathf.Lerp(0f, this.speedShakePreset.Roughness, Speed_t);
			this.speedShakeInstance.StrengthScale = this.speedShakePreset.Strength * (this.screenshakeFactor / 100f);
        }
	}

	public void CarCollisionCameraEffect(float force) {
		if (this.screenshakeFactor != 0) {
			// Force is clamped to 0..50 and then divided by 100, so roughness reaches at most half
			// the preset value. For example, a force of 30 gives 0.3 of the preset roughness.
			// Strength is likewise at most half, since the factor never exceeds 50.
			force = Mathf.Clamp(force, 0f, 50f);
			this.collisionShakeInstance = this.MyShaker.Shake(this.collisionShakePreset, null);
			this.collisionShakeInstance.StrengthScale = Mathf.Lerp(0f, this.collisionShakePreset.Strength, this.screenshakeFactor / 100f);
			this.collisionShakeInstance.RoughnessScale = Mathf.Lerp(0f, this.collisionShakePreset.Roughness, force / 100f);
        }
	}

	/// <summary>
	/// Starts one landing shake per call, scaled like the nitro shake.
	/// </summary>
	public void CarFlightCameraEffect() {
		if (this.screenshakeFactor != 0) {
			this.landingShakeInstance = this.MyShaker.Shake(this.landingShakePreset, null);
			this.landingShakeInstance.StrengthScale = this.landingShakePreset.Strength * (this.screenshakeFactor / 100f);
        }
	}

	/// <summary>
	/// Starts one burnout shake per call, scaled like the nitro shake.
	/// </summary>
	public void CarBurnoutCameraEffect() {
		if (this.screenshakeFactor != 0) {
			this.burnoutShakeInstance = this.MyShaker.Shake(this.burnoutShakePreset, null);
			this.burnoutShakeInstance.StrengthScale = this.burnoutShakePreset.Strength * (this.screenshakeFactor / 100f);
        }
	}

	/// <summary>
	/// Only values strictly between 500 and 1800 are applied. Anything else, including exactly 500
	/// or 1800, is ignored without notice.
	/// </summary>
	public void SetDrawdistance(float value) {
		if (value < 1800f && value > 500f) {
			this.Camera.farClipPlane = value;
		}
	}

	/// <summary>
	/// Same immediate stop as FinishLineCameraEffect, but post-processing is left as it is.
	/// </summary>
	public void StopShakeCameraEffect() {
		if (this.burnoutShakeInstance != null) {
			this.burnoutShakeInstance.Stop(0f, true);
		}
		if (this.speedShakeInstance != null) {
			this.speedShakeInstance.Stop(0f, true);
		}
		if (this.collisionShakeInstance != null) {
			this.collisionShakeInstance.Stop(0f, true);
		}
		if (this.landingShakeInstance != null) {
			this.landingShakeInstance.Stop(0f, true);
		}
		if (this.nitroShakeInstance != null) {
			this.nitroShakeInstance.Stop(0f, true);
		}
	}

	private GameState gameState;
	public AutoCam_ER AutoCam;
	public CarController car;
	private StudioListener listener;
    public Camera Camera;
    public GameObject MySkyCamera;


	public VignetteAndChromaticAberration CameraVignetteAndAberration;


	public Shaker MyShaker;

	/// <summary>
	/// Shake intensity as a percentage, at most 50 after NewUpdate. 0 disables every shake method.
	/// </summary>
	private int screenshakeFactor;

	private bool work;

	private bool isWorking;
    private MELMERENPlayerProfile _playerProfile;

    [SerializeField]
	[Header("Nitro Effects")]
	private ShakePreset nitroShakePreset;

	/// <summary>
	/// Latest nitro shake. Each new nitro shake overwrites this reference, so the stop methods
	/// reach only the most recent one.
	/// </summary>
	private ShakeInstance nitroShakeInstance;

	private bool isNitroShake;

	[SerializeField]
	private ShakePreset speedShakePreset;

	private ShakeInstance speedShakeInstance;

	private bool isSpeedShake;

	[SerializeField]
	[Header("Speed Effects")]
	private float speedShakeSpeed = 50f;

	[SerializeField]
	[Header("Collision Effects")]
	private ShakePreset collisionShakePreset;

	private ShakeInstance collisionShakeInstance;

	[SerializeField]
	[Header("Landing Effects")]
	private ShakePreset landingShakePreset;

	private ShakeInstance landingShakeInstance;

	[SerializeField]
	[Header("Burnout Effects")]
	private ShakePreset burnoutShakePreset;

	private ShakeInstance burnoutShakeInstance;

	/// <summary>
	/// Index of the active mode in LevelParameters.CameraEnum order; SwitchCameraMode advances it
	/// by one.
	/// </summary>
	[SerializeField]
	public int currentCameraMode;

	/// <summary>
	/// Mode active before the latest change; LookBack(false) returns to it.
	/// </summary>
	[SerializeField]
	private int lastCameraMode;

	/// <summary>
	/// Normalized speed from the last CarSpeedCameraShake call, used as the roughness interpolation
	/// factor.
	/// </summary>
	private float Speed_t;
    
    /// <summary>
    /// Applied only once, in Start, to every culling layer except 10 and 11.
    /// </summary>
    public float NoSkyLayers_RenderDist= 1000;
    public float TerrainLayer_RenderDist = 1200;
}
