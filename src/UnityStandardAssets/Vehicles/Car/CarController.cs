/*
 * Drives one race car on Unity wheel colliders and keeps its lap and sector timing. Move is the
 * driving entry point: it stores the inputs, samples velocity and wheel ground hits, then runs
 * Steering, ApplyDrive, CapSpeed, AddDownForce, CheckForWheelSpin and TractionControl in that
 * order, so traction factors computed at the end of one call scale drive torque in the next.
 * NewUpdate, hooked to TickingMachine.Tick in Start and unhooked in OnDestroy, moves the wheel
 * meshes and feeds speed and lap time to the HUD. UpdateCarBalance loads tuning from
 * BalanceManager and resets the stiffness baselines that handbrake drift and outside scaling
 * multiply. CarOwnerID picks the behaviour: -1 runs the AI paths, non-negative values the player
 * HUD and camera paths.
 */
using SGP;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FMODUnity;
using UnityStandardAssets.Utility;
using Assets.BalanceSystem;

namespace UnityStandardAssets.Vehicles.Car
{
	public class CarController : MonoBehaviour
	{
		[Header("Game")]
		[HideInInspector] public GameState GameState;
		/// <summary>
		/// Set from the value GameState.RegisterCar returns in RegisterThisCar.
		/// </summary>
		[HideInInspector] public int CarID;
		[HideInInspector] public int PrefabID;
		/// <summary>
		/// -1 takes the AI branches (CarAi calls, raised top speed, inverted footbrake); values of
		/// 0 and up get the HUD, camera, vibration and wrong-way feedback; -2 is ignored by
		/// VisitCheckpoint; -3 shares the footbrake inversion in Move.
		/// </summary>
		public int CarOwnerID;
		[HideInInspector] public CarSoundsController CarSoundController;
		public string CarName;

		[Header("Car Parts")]
		bool isFreze = false;
		[SerializeField]
		Transform MassCenter;
		[HideInInspector]
		public bool IsInputEnable;

		[SerializeField]
		private Renderer brakeLight;
		/// <summary>
		/// BackLightEffect switches elements 0 and 1, so this needs at least two entries.
		/// </summary>
		[SerializeField]
		private GameObject[] backLight;
		[SerializeField]
		private GameObject headLights;
		[HideInInspector] public CarHudController Hud;
		[HideInInspector] public CarCameraController CarCamera;
		[HideInInspector] public WaypointProgressTracker ProgressTracker;
		[HideInInspector] public CarResetScript resetScript;
		[HideInInspector] public CarColorsController ColorController;
		[HideInInspector] public VisualTuningController VisualTuningController;
		float m_OldRotation;
		[SerializeField] public Transform[] CameraPositions;

		/// <summary>
		/// Indexed like m_WheelColliders; Awake gives each its index as MyID, and entries 2 and 3
		/// are the rear wheels that smoke under nitro and handbrake.
		/// </summary>
		[SerializeField]
		public WheelEffects[] m_WheelEffects = new WheelEffects[4];

		[SerializeField]
		private DriveType driveType = DriveType.AWD;

		/// <summary>
		/// Order matters: 0 and 1 are the steered front pair and 2 and 3 the rear pair.
		/// SetWheelsStiffness writes index and index + 1, and the start baselines are read from
		/// wheels 0 and 2.
		/// </summary>
		[SerializeField]
		public WheelCollider[] m_WheelColliders = new WheelCollider[4];
		/// <summary>
		/// Each tick NewUpdate copies the world pose of the collider with the same index onto these
		/// meshes.
		/// </summary>
		[SerializeField]
		private GameObject[] m_WheelMeshes = new GameObject[4];

		[Header("Car Setup")]
		[Range(0, 1)]
		[SerializeField]
		private float m_TractionControl = 1;
		/// <summary>
		/// AdjustTorque only lowers a factor while it is above this, so the floor can be overshot
		/// by one step, e.g. 0.305 drops to 0.295 and then stops falling.
		/// </summary>
		[Range(0, 1)]
		[SerializeField]
		private float minTcrReduction = 0.3f;
		/// <summary>
		/// Total thrust at full throttle, split by driveType: a quarter per wheel for AWD, half per
		/// driven wheel for RWD and FWD, e.g. 6200 AWD gives 1550 per wheel.
		/// </summary>
		[SerializeField]
		public float m_FullTorqueOverAllWheels = 6200;
		[SerializeField]
		private float m_ReverseTorque = 4000;
		/// <summary>
		/// AddDownForce multiplies this by speed in m/s, e.g. 100 at 20 m/s gives 2000, applied as
		/// 500 at each wheel.
		/// </summary>
		[SerializeField]
		private float m_Downforce = 100f;
		/// <summary>
		/// Not a hard limit: CapSpeed divides current speed by it to find how far drag moves toward
		/// its high end. AI cars replace it with 220 in Start.
		/// </summary>
		[SerializeField]
		public float m_Topspeed = 140;
		public float m_Topspeed_AIBackup= 140;
		[SerializeField]
		public float m_TopspeedBack = 60;
		/// <summary>
		/// Forward slip at which traction control cuts torque; CheckForWheelSpin also uses it as
		/// the player's forward smoke limit while reversing.
		/// </summary>
		float TCRSlipForwardLimit = 0.95f;
		/// <summary>
		/// Player slip limits for tyre smoke in CheckForWheelSpin; the _Bot pair below replaces
		/// them for AI cars.
		/// </summary>
		float m_SlipSidewaysLimit = 0.5f;
		float m_SlipForwardLimit = 0.88f;

		/// <summary>
		/// Forward slip above which a smoking wheel also drives skid audio.
		/// </summary>
		float m_SlipForward_AudioEffectLimit = 0.8f;
		float m_SlipForwardLimit_Bot = 0.95f;
		float m_SlipSidewaysLimit_Bot = 0.8f;

		[SerializeField]
		private float m_BrakeTorque = 3100;
		[SerializeField]
		private float m_SlowingTorque = 2000;
		private float clutchTime = 0.25f;
		[Tooltip("Jaki procent siły przypada na przód")]
		[SerializeField]
		private float brakeBalance = 0.5f;

		/// <summary>
		/// Upper and lower bounds for CurrentMaxSteerAngle in Steering; LowSpeedSteerAngle is also
		/// used outright below 5.
		/// </summary>
		[HideInInspector] public float LowSpeedSteerAngle = 45.0f;
		[HideInInspector] float highSpeedSteerAngle = 15.0f;
		/// <summary>
		/// ApplyDrive changes this only below 2 m/s, from whichever of accel and footbrake is
		/// larger; above that speed the direction stays latched.
		/// </summary>
		[HideInInspector] public bool IsRidingForward = true;
		/// <summary>
		/// Scales speed for CurrentSpeed and the speedometer, e.g. 20 m/s × 3.6 × 0.7 = 50.4.
		/// </summary>
		float SpeedCheatPar = 0.7f;

		[Header("Car Effects Setup")]
		public ParticleSystem exthaustSmoke;

		[HideInInspector] public CarUserControl carUserControler;
		[HideInInspector] public Rigidbody M_Rigidbody;
		[HideInInspector] public bool isSteeringWheel;

		// 'Boost nad zonami'
		[HideInInspector] public bool isNitroAvailable;
		[HideInInspector] public bool isAccelLocked;
		[HideInInspector] public bool isInBoostZone;
		[HideInInspector] public bool IsDoingSkids;

		[HideInInspector] public bool IsOdcinka;

		[HideInInspector] public bool IsCarUsingNitro;
		[HideInInspector] public bool IsBraking;
		public ParticleSystem nitroBackFireEffect;
		[SerializeField]
		private ParticleSystem nitroFrontEnergyEffect;
		/// <summary>
		/// Multiplies forward thrust while nitro runs and scales the extra boost force.
		/// </summary>
		float nitroFactor = 1.75f;

		public ParticleSystem antiLagEffect;
		public float CurrentMaxSteerAngle;

		private float m_SteerAngle;

		/// <summary>
		/// Friction stiffness baselines; Start reads them from wheels 0 and 2 and UpdateCarBalance
		/// overwrites them. Drift and outside scaling always multiply these, never the live values.
		/// </summary>
		float startBackSideStiff = 2;
		float startBackForwardStiff = 1.1f;
		float startFrontSideStiff = 1.5f;
		float startFrontForwardStiff = 1.0f;
		float startTractionControll;

		/// <summary>
		/// Replaced in Awake by the rigidbody's drag; it is the low end of every drag lerp in
		/// CapSpeed.
		/// </summary>
		float startDrag = 0.05f;
		float startAngDrag = 0.05f;

		/// <summary>
		/// Per-wheel scratch tables allocated in Awake, filled by ApplyDrive, written to the
		/// colliders and zeroed again in the same call.
		/// </summary>
		private float[] motorTorqueTab = null;
		private float[] brakeTorqueTab = null;
		float TCRParameter = 0.01f;
		/// <summary>
		/// Traction-control multiplier per wheel, kept across calls; starts at 1 (no cut) in Start
		/// and is moved by AdjustTorque.
		/// </summary>
		private float[] TCR_FactorTab = null;
		float driftFrontStiffnessSideFactor = 1;
		float driftFrontStiffnessForwardFactor = 1;
		/// <summary>
		/// During handbrake drift the rear sideways stiffness drops to 75 % of its baseline; the
		/// other factors keep it at 100 %.
		/// </summary>
		float driftBackStiffnessSideFactor = 0.75f;
		float driftBackStiffnessForwardFactor = 1f;
		/// <summary>
		/// Replaces rear brake torque outright while the handbrake is held above 2 speed units.
		/// </summary>
		float m_MaxHandbrakeTorque = 10000;

		/// <summary>
		/// Step by which ABS lowers or raises a wheel's brake factor each call.
		/// </summary>
		float ABSbrakingFactor = 0.05f;

		private float[] ABS_BrakeTab = null;
		/// <summary>
		/// Refilled at the start of every Move from GetGroundHit, before any pipeline step reads
		/// them.
		/// </summary>
		[HideInInspector] public WheelHit[] WheelHits = new WheelHit[4];
		[HideInInspector] public bool[] WheelGrounded = new bool[4];

		/// <summary>
		/// While it reports flying, CheckForWheelSpin stops all skid audio and smoke.
		/// </summary>
		private FlightScript flyDetection;
		[HideInInspector] public CarEngine CarEngine;

		//Drift Effect
		bool wasHandbrake = false;
		/// <summary>
		/// Sampled in Move; CurrentSpeed and NewUpdate read the value from the last Move call.
		/// </summary>
		float velocityMagnitude;
		Vector3 velocity;
		Vector3 forward;
		Transform m_Transform;
		[HideInInspector] public float AccelInput
		{
			get;
			set;
		}
		[HideInInspector] public float BrakeInput
		{
			get;
			set;
		}
		[HideInInspector] public float SteerInput
		{
			get;
			set;
		}

		[HideInInspector] public bool HandbrakeInput
		{
			get;
			set;
		}

		[HideInInspector] public float CurrentSpeed
		{
			get {
				// Converts m/s to km/h and scales it, e.g. 30 m/s gives 30 × 3.6 × 0.7 = 75.6.
				return velocityMagnitude * 3.6f * SpeedCheatPar;
			}
		}
		[HideInInspector] public float MaxSpeed { get { return m_Topspeed; } } // down shifts from AI, max speed for Car

		[HideInInspector] public CarAIControl CarAi;

		[HideInInspector] public int CurrentPlayerRacePosition;
		[HideInInspector] public float GlobalTimeAtLastLap;
		[HideInInspector] public float GlobalTimeAtLastSector;
		[HideInInspector] public float CurrentLapTime;
		[HideInInspector] public float CurrentSectorTime;
		[HideInInspector] public float MyOptimalTime;
		/// <summary>
		/// One slot per checkpoint plus one; the last index is treated as the finish line by
		/// PingSectorTime. Start fills every slot with 6000 so any shorter first time becomes the
		/// best.
		/// </summary>
		[HideInInspector] public float[] BestSectorTimesInRace;
		[HideInInspector] public int CurrentLap;
		/// <summary>
		/// Direction of the extra nitro force; SetNitroAvailableOnCar sets it and NitroOnStart
		/// refreshes it with the car's forward every frame.
		/// </summary>
		Vector3 boostZoneForward;
		float ABSminSlip;

		//Mini map
		public MiniMapWorldObject MiniMapWorldObject;
		/// <summary>
		/// Editor toggle: OnValidate runs UpdateCarBalance once and clears it again.
		/// </summary>
		[SerializeField] bool UpdateBalanceFromCSV = false;

		#region 'Optymalizacja'
		private Quaternion tempWheelQuat;
		private Vector3 tempWheelPos;

		private float tempSpeed;

		private float capSpeedFactor;

		/// <summary>
		/// When nonzero, Steering blends toward the low-speed angle by this instead of by
		/// BrakeInput.
		/// </summary>
		private float handbreakOffVelocity=0;
		float thrustTorque;
		WheelHit wheelHit;

		float downforce;
		Vector3 downforceVector;

		private float slipFactor;
		private float my_slipForwardLimit;
		private float my_slipSidewaysLimit;

		/// <summary>
		/// WheelFrictionCurve is a struct, so these copies must be assigned back to the colliders
		/// after editing.
		/// </summary>
		private WheelFrictionCurve slideCurve;
		private WheelFrictionCurve forwardCurve;
		#endregion

		/// <summary>
		/// Runs in the editor when values change; it caches the same components as Awake so
		/// UpdateCarBalance can reach the rigidbody and engine there.
		/// </summary>
		void OnValidate()
		{
			ProgressTracker = GetComponentInChildren<WaypointProgressTracker>();
			M_Rigidbody = GetComponent<Rigidbody>();
			CarEngine = GetComponent<CarEngine>();
			CarSoundController = GetComponent<CarSoundsController>();
			m_Transform = GetComponent<Transform>();
			resetScript = GetComponent<CarResetScript>();
			flyDetection = GetComponent<FlightScript>();

			VisualTuningController = GetComponentInChildren<VisualTuningController>();
			if(UpdateBalanceFromCSV == true)
			{
				UpdateCarBalance(true);
				UpdateBalanceFromCSV = false;
			}
		}

		// Use this for initialization
		void Awake()
		{
			// Caches sibling and child components, finds GameState on the object named TrackLogic
			// (GetComponent on a null Find result throws), allocates the per-wheel tables and
			// copies the rigidbody's drag values before anything else reads them.
			ProgressTracker = GetComponentInChildren<WaypointProgressTracker>();
			M_Rigidbody = GetComponent<Rigidbody>();
			CarEngine = GetComponent<CarEngine>();
			CarSoundController = GetComponent<CarSoundsController>();
			m_Transform = GetComponent<Transform>();
			resetScript = GetComponent<CarResetScript>();
			flyDetection = GetComponent<FlightScript>();

			VisualTuningController = GetComponentInChildren<VisualTuningController>();

			carUserControler = GetComponent<CarUserControl>();
			CarAi = GetComponent<CarAIControl>();
			MiniMapWorldObject = GetComponent<MiniMapWorldObject>();
			this.GameState = GameObject.Find("TrackLogic").GetComponent<GameState>();

			motorTorqueTab = new float[4];
			brakeTorqueTab = new float[4];
			TCR_FactorTab = new float[4];
			ABS_BrakeTab = new float[4];

			ColorController = GetComponent<CarColorsController>();
			startAngDrag = M_Rigidbody.angularDrag;
			startDrag = M_Rigidbody.drag;
			// Uses the inspector mass centre until UpdateCarBalance replaces it.
			M_Rigidbody.centerOfMass = MassCenter.localPosition;
			for (int i = 0; i < m_WheelEffects.Length; i++)
			{
				m_WheelEffects[i].MyID = i;
			}
		}

		// Use this for initialization
		void Start()
		{
			// Every subscription here is removed in OnDestroy; without that the static events
			// would keep calling a destroyed car.
			TickingMachine.Tick += NewUpdate;
			TickingMachine.OnPauseGame += OnPauseGame;
			TickingMachine.OnResumeGame += OnResumeGame;

			BalanceManager.UpdateBalance += UpdateCarBalance;

			SetNitroAvailableOnCar(false, Vector3.zero);
			IsDoingSkids = false;
			BackLightEffect(false);

			velocity = transform.forward;
			startTractionControll = m_TractionControl;

			// A factor of 1 means no traction or ABS cut on that wheel.
			for (int i = 0; i < 4; i++)
			{
				TCR_FactorTab[i] = 1;
				ABS_BrakeTab[i] = 1;
			}

			GlobalTimeAtLastLap = 0;
			IsInputEnable = false;
			IsBraking = false;
			wasHandbrake = false;
			CurrentLap = 1;

			if(m_Transform != null)
				forward = m_Transform.forward;

			// Baselines come from one wheel per axle, so both wheels of an axle are assumed to
			// share friction settings.
			startBackSideStiff = m_WheelColliders[2].sidewaysFriction.stiffness;
			startBackForwardStiff = m_WheelColliders[2].forwardFriction.stiffness;
			startFrontSideStiff = m_WheelColliders[0].sidewaysFriction.stiffness;
			startFrontForwardStiff = m_WheelColliders[0].forwardFriction.stiffness;

			springFromBalance[0] = m_WheelColliders[0].suspensionSpring.spring;
			springFromBalance[1] = m_WheelColliders[1].suspensionSpring.spring;
			springFromBalance[2] = m_WheelColliders[2].suspensionSpring.spring;
			springFromBalance[3] = m_WheelColliders[3].suspensionSpring.spring;

			damperFromBalance[0] = m_WheelColliders[0].suspensionSpring.damper;
			damperFromBalance[1] = m_WheelColliders[1].suspensionSpring.damper;
			damperFromBalance[2] = m_WheelColliders[2].suspensionSpring.damper;
			damperFromBalance[3] = m_WheelColliders[3].suspensionSpring.damper;

			DragSettedOutside = 1;

			ForwardSlippSettedOutside_Front = 1;
			SidewaySlippSettedOutside_Front = 1;
			ForwardSlippSettedOutside_Rear = 1;
			SidewaySlippSettedOutside_Rear = 1;

			// Needs GameState from Awake; sized one past the checkpoint count for the finish slot.
			BestSectorTimesInRace = new float[GameState.CheckpointsNumber + 1];
			MyOptimalTime = 0f;
			CurrentSectorTime = 0;
			GlobalTimeAtLastSector = 0;
			for (int i = 0; i < BestSectorTimesInRace.Length; i++)
			{
				BestSectorTimesInRace[i] = 6000f;
			}

			// AI cars keep their tuned top speed in the backup field and run with 220 as the
			// CapSpeed divisor.
			if (CarOwnerID == -1)//AI
			{
				m_Topspeed_AIBackup = m_Topspeed;
				m_Topspeed = 220;
			}
		}

		/// <summary>
		/// Reads every tuning value for CarName from BalanceManager and writes it into the fields,
		/// the engine's gear speeds, the rigidbody and both axles' colliders. Front keys go to
		/// wheels 0 and 1, rear keys to 2 and 3, and the stiffness baselines are replaced so later
		/// drift and outside scaling work from the new values.
		/// </summary>
		public void UpdateCarBalance(bool value)
		{
			Debug.Log("UpdateCarBalance");
			m_FullTorqueOverAllWheels = BalanceManager.GetCarsBalanceFloatValue(CarName, "torque"); // 1 // 8200

			// A value other than the three listed leaves driveType unchanged.
			switch (BalanceManager.GetCarsBalanceStringValue(CarName, "driveType")) // 2
			{
				case "RWD": driveType = DriveType.RWD; break;
				case "FWD": driveType = DriveType.FWD; break;
				case "AWD": driveType = DriveType.AWD; break;
			}

			m_ReverseTorque = BalanceManager.GetCarsBalanceFloatValue(CarName, "reverseTorque"); // 3 // 6000
			m_SlowingTorque = BalanceManager.GetCarsBalanceFloatValue(CarName, "slowingTorque"); // 4 // 1000
			downforce = BalanceManager.GetCarsBalanceFloatValue(CarName, "downforce"); // 5
			m_Topspeed = BalanceManager.GetCarsBalanceFloatValue(CarName, "topSpeed"); // 6
			m_TopspeedBack = BalanceManager.GetCarsBalanceFloatValue(CarName, "topSpeedBack"); // 7
			m_BrakeTorque = BalanceManager.GetCarsBalanceFloatValue(CarName, "brakeTorque"); // 8
			brakeBalance = BalanceManager.GetCarsBalanceFloatValue(CarName, "brakeBalance"); // 9

			TCRSlipForwardLimit = BalanceManager.GetCarsBalanceFloatValue(CarName, "tractionControll_ForwardSlipLimit"); //do TCR - \226

			// Fills ten gear-speed entries; CarEngine.GearSpeeds must have at least ten.
			CarEngine.GearSpeeds[0] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_00");
			CarEngine.GearSpeeds[1] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_01");
			CarEngine.GearSpeeds[2] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_10");
			CarEngine.GearSpeeds[3] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_11");
			CarEngine.GearSpeeds[4] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_20");
			CarEngine.GearSpeeds[5] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_21");
			CarEngine.GearSpeeds[6] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_30");
			CarEngine.GearSpeeds[7] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_31");
			CarEngine.GearSpeeds[8] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_40");
			CarEngine.GearSpeeds[9] = BalanceManager.GetCarsBalanceFloatValue(CarName, "GearSpeed_41");

			M_Rigidbody.mass = BalanceManager.GetCarsBalanceFloatValue(CarName, "mass");

			// X of the mass centre is always reset to zero; only height and length come from
			// balance.
			MassCenter.localPosition = new Vector3(0, BalanceManager.GetCarsBalanceFloatValue(CarName, "massCenterY"), BalanceManager.GetCarsBalanceFloatValue(CarName, "massCenterZ"));
			M_Rigidbody.centerOfMass = MassCenter.localPosition;


			m_WheelColliders[0].mass = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_mass");
			m_WheelColliders[1].mass = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_mass");

			m_WheelColliders[0].radius = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_radius");
			m_WheelColliders[1].radius = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_radius");

			// JointSpring is a struct: edit the copy, then assign it back to each collider below.
			JointSpring frontSpring = m_WheelColliders[0].suspensionSpring;
			frontSpring.spring = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_spring"); // 11 // (38000)
			frontSpring.damper = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_damper"); // 12


			springFromBalance[0] = frontSpring.spring;
			damperFromBalance[0] = frontSpring.damper;

			springFromBalance[1] = frontSpring.spring;
			damperFromBalance[1] = frontSpring.damper;

			m_WheelColliders[0].suspensionSpring = frontSpring;
			m_WheelColliders[1].suspensionSpring = frontSpring; // 13 // (0.35f)

			m_WheelColliders[0].wheelDampingRate = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_dampingRate"); // 14 // (maks: 10, default: 0.25
			m_WheelColliders[1].wheelDampingRate = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_dampingRate");


			m_WheelColliders[0].suspensionDistance = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_suspensionDistance"); // 15 // (0.6 - normalny skok zawieszenia)
			m_WheelColliders[1].suspensionDistance = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_suspensionDistance");


			// The curve is copied from wheel 0, so both front wheels also take wheel 0's other
			// curve parameters, not only the new stiffness.
			WheelFrictionCurve frontForwardCurve = m_WheelColliders[0].forwardFriction;

			startFrontForwardStiff = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_forwardStiffness"); // 16 // default 1
			frontForwardCurve.stiffness = startFrontForwardStiff;

			m_WheelColliders[0].forwardFriction = frontForwardCurve;

			m_WheelColliders[1].forwardFriction = frontForwardCurve;


			WheelFrictionCurve frontSidewaysCurve = m_WheelColliders[0].sidewaysFriction;

			startFrontSideStiff = BalanceManager.GetCarsBalanceFloatValue(CarName, "FrontWheel_sidewaysStiffness"); // 17 // default 1.5f
			frontSidewaysCurve.stiffness = startFrontSideStiff;

			m_WheelColliders[0].sidewaysFriction = frontSidewaysCurve;

			m_WheelColliders[1].sidewaysFriction = frontSidewaysCurve;



			//tył
			m_WheelColliders[2].mass = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_mass");
			m_WheelColliders[3].mass = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_mass");

			m_WheelColliders[2].radius = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_radius");
			m_WheelColliders[3].radius = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_radius");

			JointSpring backSpring = m_WheelColliders[2].suspensionSpring;
			backSpring.spring = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_spring"); // 21 // 36000
			backSpring.damper = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_damper"); // 22



			springFromBalance[2] = backSpring.spring;
			damperFromBalance[2] = backSpring.damper;

			springFromBalance[3] = backSpring.spring;
			damperFromBalance[3] = backSpring.damper;


			m_WheelColliders[2].suspensionSpring = backSpring;
			m_WheelColliders[3].suspensionSpring = backSpring; // 23 // default 0.4

			m_WheelColliders[2].wheelDampingRate= BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_dampingRate"); // 24 // default 0.25
			m_WheelColliders[3].wheelDampingRate = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_dampingRate");


			m_WheelColliders[2].suspensionDistance = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_suspensionDistance"); // 25 // default = 0.6
			m_WheelColliders[3].suspensionDistance = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_suspensionDistance");


			WheelFrictionCurve backForwardCurve = m_WheelColliders[2].forwardFriction;

			startBackForwardStiff = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_forwardStiffness"); // 26
			backForwardCurve.stiffness = startBackForwardStiff;

			m_WheelColliders[2].forwardFriction = backForwardCurve;
			m_WheelColliders[3].forwardFriction = backForwardCurve;



			WheelFrictionCurve backSidewaysCurve = m_WheelColliders[2].sidewaysFriction;

			startBackSideStiff = BalanceManager.GetCarsBalanceFloatValue(CarName, "BackWheel_sidewaysStiffness"); // 27
			backSidewaysCurve.stiffness = startBackSideStiff;

			m_WheelColliders[2].sidewaysFriction = backSidewaysCurve;
			m_WheelColliders[3].sidewaysFriction = backSidewaysCurve;
		}


		/// <summary>
		/// Tick handler: poses the wheel meshes, advances the lap timer and enables input once the
		/// countdown starts; AI cars return before the HUD part, and players without a registered
		/// HUD do too.
		/// </summary>
		void NewUpdate(float deltaTime)
		{
			for (int i = 0; i < 4; i++)
			{
				m_WheelColliders[i].GetWorldPose(out tempWheelPos, out tempWheelQuat);

				m_WheelMeshes[i].transform.position = tempWheelPos;
				m_WheelMeshes[i].transform.rotation = tempWheelQuat;
			}

			CurrentLapTime = (this.GameState.GlobalTime - GlobalTimeAtLastLap); // stoper wsm
			if (!IsInputEnable && this.GameState.IsCountDownStart)
			{
				IsInputEnable = true;
			}

			if (CarOwnerID == -1)
				return;

			// Unlike CurrentSpeed this omits the 3.6 factor, so the speedometer gets m/s ×
			// SpeedCheatPar.
			tempSpeed = (velocityMagnitude * this.SpeedCheatPar);

			if (Hud == null)
				return;

			Hud.UpdateSpedometer(tempSpeed);
			Hud.UpdateLapTimerText(CurrentLapTime);


		}

		/// <summary>
		/// Stops smoke and anti-lag effects and ends nitro effects; resume replays only smoke and
		/// anti-lag, and nitro returns only when ApplyDrive turns it on again.
		/// </summary>
		void OnPauseGame(float deltaTime)
		{
			exthaustSmoke.Pause(true);
			antiLagEffect.Pause(true);
			NitroAudioVideoMechEffects(false);
		}

		void OnResumeGame(float deltaTime)
		{
			exthaustSmoke.Play(true);
			antiLagEffect.Play(true);
		}

		private void OnDestroy()
		{
			TickingMachine.Tick -= NewUpdate;
			TickingMachine.OnPauseGame -= OnPauseGame;
			TickingMachine.OnResumeGame -= OnResumeGame;

			BalanceManager.UpdateBalance -= UpdateCarBalance;
		}

		/// <summary>
		/// Gets an ID from GameState, then sets headlights from the currently selected global track
		/// variant.
		/// </summary>
		public void RegisterThisCar(GameState gameState)
		{
			this.GameState = gameState;
			CarID = GameState.RegisterCar(this);
			TurnHeadlights(false);
			TurnHeadlights(SceneManagment.instance.GlobalTrackVariants[LevelParameters.LastSelected_My_GlobalVariantID].TurnOnHeadlights);
		}

		/// <summary>
		/// Players must have a HUD registered, as it is used without a null check here.
		/// </summary>
		public void UpdatePlayerLaps()
		{
			CurrentLap++;
			if (this.CarOwnerID != -1)
			{
				Hud.UpdatePlayerLaps(CurrentLap);
			}
		}

		public void TurnHeadlights(bool value)
		{
			headLights.SetActive(value);
		}

		/// <summary>
		/// Does nothing when the position is unchanged, so HUD and AI skill updates happen only on
		/// a change.
		/// </summary>
		public void UpdatePlayerPosition(int racePosition)
		{
			if (CurrentPlayerRacePosition != racePosition)
			{
				if (Hud != null)
				{
					Hud.UpdatePlayerPosition(racePosition);
				}

				CurrentPlayerRacePosition = racePosition;

				if (CarAi != null)
				{
					CarAi.UpdateAISkillByRacePosition(racePosition);
				}



			}
		}

		/// <summary>
		/// Only player cars show the text and play or stop the sound; Hud must be registered.
		/// </summary>
		public void ShowWrongWayText(bool setOn)
		{
			if (CarOwnerID >= 0)
			{
				Hud.ShowWrongWay(setOn);
				if (setOn)
				{
					GameState.globalSoundsController.PlayWrongWaySound();
				}
				else
				{
					GameState.globalSoundsController.StopWrongWaySound();
				}
			}
		}

		/// <summary>
		/// Sector time is global time minus the time at the previous sector, e.g. 95 − 80 = 15; if
		/// the stored best is 17 it becomes 15. The HUD gets 1 for a new best, -1 otherwise, and 0
		/// on lap 1; the last slot goes to the finish-line text. The sector start is then moved to
		/// now, and checkpointNr must be below the array length.
		/// </summary>
		public void PingSectorTime(int checkpointNr, int currentLap = 0)
		{
			CurrentSectorTime = this.GameState.GlobalTime - GlobalTimeAtLastSector;
			if (BestSectorTimesInRace[checkpointNr] > CurrentSectorTime)
			{
				BestSectorTimesInRace[checkpointNr] = CurrentSectorTime;

				if (checkpointNr == BestSectorTimesInRace.Length-1)
				{
					Hud.ShowLapOrSectorTimeText_OnMeta(CurrentSectorTime, isLapTime: false, time_postMeta: 0, currentLap == 1 ? 0 : 1);
				}
				else
				{
					Hud.ShowCheckpointText(CurrentSectorTime, currentLap == 1 ? 0 : 1);
				}

			}
			else
			{

				if (checkpointNr == BestSectorTimesInRace.Length-1)
				{
					Hud.ShowLapOrSectorTimeText_OnMeta(CurrentSectorTime, isLapTime: false, time_postMeta: 0, currentLap == 1 ? 0 : -1);
				}
				else
				{
					Hud.ShowCheckpointText(CurrentSectorTime, currentLap == 1 ? 0 : -1);
				}
			}
			GlobalTimeAtLastSector = GameState.GlobalTime;
		}

		/// <summary>
		/// Cars with owner -2 and cars going the wrong way are skipped; the tracker decides whether
		/// the checkpoint counts, and only non-AI cars then record timing and hear the sound.
		/// </summary>
		public void VisitCheckpoint(int checkpointNr)
		{
			if (CarOwnerID != -2 && !ProgressTracker.IsWrongWay && ProgressTracker.VisitCheckpoint(checkpointNr))
			{
				if (CarOwnerID != -1)
				{ 
					PingSectorTime(checkpointNr, CurrentLap);
					this.GameState.globalSoundsController.PlayCheckpointSound();
				}
			}

		}

		public bool AllCheckpointWasVisited()
		{
			return this.ProgressTracker.AllCheckpointWasVisited();
		}

		/// <summary>
		/// Sums the best sector times into MyOptimalTime before clearing the tracker; slots never
		/// beaten still add 6000 each.
		/// </summary>
		public void ResetCheckpoints()
		{
			MyOptimalTime = 0f;
			for (int i = 0; i < BestSectorTimesInRace.Length; i++)
			{
				MyOptimalTime += BestSectorTimesInRace[i];
			}
			ProgressTracker.ResetCheckpoints();
		}

		/// <summary>
		/// A downshift fires the anti-lag sound and particles.
		/// </summary>
		public void ChangeGearEffects(bool up)
		{
			if (up == true)
			{
				CarSoundController.PlayOnceGearUpSound();
			}
			else
			{
				AntiLag();
			}

		}

		public void AntiLag()
		{
			CarSoundController.PlayOnceAntilagSound(antiLagEffect.transform);
			antiLagEffect.Play(true);
		}

		/// <summary>
		/// Players get the launch boost only with throttle above 0.5; AI cars always get it.
		/// </summary>
		public void SetNitroOnStart()
		{
			if ((CarOwnerID >= 0 && AccelInput > 0.5f) || this.CarOwnerID == -1)
				StartCoroutine(NitroOnStart());
		}

		/// <summary>
		/// Keeps nitro available for about three seconds of frame time, refreshing the boost
		/// direction with the car's forward each frame, then clears it.
		/// </summary>
		IEnumerator NitroOnStart()
		{
			WaitForEndOfFrame frameWait = new WaitForEndOfFrame();
			float OnStartNitroInSeconds = 3.0f;

			while (OnStartNitroInSeconds > 0)
			{
				OnStartNitroInSeconds -= Time.deltaTime;
				SetNitroAvailableOnCar(true, m_Transform.forward);
				yield return frameWait;
			}
			SetNitroAvailableOnCar(false, Vector3.zero);
		}

		public void SetNitroAvailableOnCar(bool value, Vector3 boostzoneForward)
		{

			isNitroAvailable = value;
			boostZoneForward = boostzoneForward;
		}

		/// <summary>
		/// Starting and stopping are edge-triggered through IsCarUsingNitro, so effects play or
		/// stop once per change. While on, every call adds camera shake for players and rear tyre
		/// smoke when visible. AI cars out of player range still set the flag, so they get the
		/// thrust multiplier without effects.
		/// </summary>
		private void NitroAudioVideoMechEffects(bool setOn)
		{
			if (setOn == false)
			{
				if (IsCarUsingNitro == true)
				{
					IsCarUsingNitro = false;

					nitroFrontEnergyEffect.Stop(true);
					nitroBackFireEffect.Stop(true);
					CarSoundController.StopNitroSound();

					if (CarOwnerID >= 0)
					{
						CarCamera.CarNitroCameraEffects(false);
					}
				}
				return;
			}


			if (IsCarUsingNitro == false)
			{
				IsCarUsingNitro = true;
				if (this.CarOwnerID >= 0 || (CarOwnerID == -1 && CarAi.IsPlayerInRange))
				{
					nitroFrontEnergyEffect.Play(true);
					nitroBackFireEffect.Play(true);
					CarSoundController.PlayNitroSound();
					m_WheelEffects[2].EmitTyreSmoke();
					m_WheelEffects[3].EmitTyreSmoke();
				}
				if (CarOwnerID >= 0)
				{
					CarCamera.CarNitroCameraEffects(true);
				}
			}

			if (CarOwnerID >= 0)
			{
				CarCamera.CarNitroCameraShake();
			}
			if (CarOwnerID >= 0 || (CarOwnerID == -1 && CarAi.IsPlayerInRange))
			{
				m_WheelEffects[2].EmitTyreSmoke();
				m_WheelEffects[3].EmitTyreSmoke();
			}
		}

		/// <summary>
		/// Clamps throttle to 0..1 and stores all inputs for other readers, then runs the physics
		/// pipeline in order.
		/// </summary>
		public void Move(float steering, float accel, float footbrake, bool handbrake, float deltaTime)
		{
			accel = Mathf.Clamp(accel, 0, 1);

			// These owners pass braking as a negative value; after the flip the clamp below keeps
			// 0..1, e.g. -0.6 becomes 0.6 and any positive value becomes 0.
			if (CarOwnerID == -1 || CarOwnerID == -3)
			{
				footbrake = -1 * footbrake;
			}

			footbrake = Mathf.Clamp(footbrake, 0, 1);

			AccelInput = accel;
			BrakeInput = footbrake;
			SteerInput = steering;
			HandbrakeInput = handbrake;


			velocity = M_Rigidbody.velocity;
			velocityMagnitude = velocity.magnitude;


			for (int i = 0; i < m_WheelColliders.Length; i++)
			{
				WheelGrounded[i] = m_WheelColliders[i].GetGroundHit(out WheelHits[i]);
			}


			// Steering runs before ApplyDrive, whose handbrake branch may change friction before
			// CheckForWheelSpin and TractionControl read the hits sampled above.
			Steering(steering, deltaTime);


			ApplyDrive(accel, footbrake, handbrake, deltaTime);
			CapSpeed(footbrake, accel);


			AddDownForce();
			CheckForWheelSpin();
			TractionControl();


			// Exhaust smoke plays only near standstill (10 speed units or less), and only for
			// owner 0 or an AI car near the player; all others have it stopped.
			if (this.CarOwnerID == 0 ||
				(CarOwnerID == -1 && this.CarAi.IsPlayerInRange))
			{
				if (CurrentSpeed > 10)
				{
					if (exthaustSmoke.isPlaying)
						exthaustSmoke.Stop(true);
				}
				else
				{
					if (!exthaustSmoke.isPlaying)
						exthaustSmoke.Play(true);
				}
			}
			else
			{
				exthaustSmoke.Stop(true);
			}
		}


		#region MovePipeline
		/// <summary>
		/// Non-AI input goes through a power curve that keeps its sign, e.g. with a SteerGamma of
		/// 2, 0.5 becomes 0.25 and -0.5 becomes -0.25.
		/// </summary>
		private void Steering(float steering, float deltaTime)
		{
			if (this.CarOwnerID != -1)
			{
				if (steering > 0)
					steering = Mathf.Pow(Mathf.Abs(steering), LevelParameters.SteerGamma);
				else
					steering = Mathf.Pow(Mathf.Abs(steering), LevelParameters.SteerGamma) * -1;
				steering = Mathf.Clamp(steering, -1f, 1f);
			}

			float kmH = Math.Abs(Mathf.Floor(CurrentSpeed));

			// The limit shrinks with speed, e.g. 45 gives 25, 105 gives 25 − 60/10 = 19, 14 gives
			// 25 + 31/3 ≈ 35.3; the clamp keeps it within the high and low speed angles.
			CurrentMaxSteerAngle = 25 - (kmH - 45) / Mathf.Sqrt(kmH - 5);
			CurrentMaxSteerAngle = Mathf.Clamp(CurrentMaxSteerAngle, highSpeedSteerAngle, LowSpeedSteerAngle);

			// Below 5 the formula would take a root of a negative number, so the low-speed angle
			// is used outright; otherwise braking widens the limit toward it.
			if (kmH < 5)
				CurrentMaxSteerAngle = LowSpeedSteerAngle;
			else if (handbreakOffVelocity != 0)
				CurrentMaxSteerAngle = Mathf.Lerp(CurrentMaxSteerAngle, LowSpeedSteerAngle, handbreakOffVelocity);
			else
				CurrentMaxSteerAngle = Mathf.Lerp(CurrentMaxSteerAngle, LowSpeedSteerAngle, BrakeInput);

			//Get Current Steering
			m_SteerAngle = m_WheelColliders[0].steerAngle;
			// A steering wheel sets the angle at once; other input moves toward the target at a
			// rate per fixed step, using one rate when the target is on the current angle's side
			// and the other when returning or crossing (a current angle of 0 counts as the
			// negative side).
			bool usingSteeringWheel = (isSteeringWheel || (this.CarOwnerID >= 0 && LevelParameters.IsUseSteeringWheel));
			if (usingSteeringWheel)
				m_SteerAngle = CurrentMaxSteerAngle * steering;
			else
			{
				float newSteerAngle = CurrentMaxSteerAngle * steering;
				if (m_SteerAngle > 0)
				{
					m_SteerAngle = Mathf.MoveTowards(m_SteerAngle, newSteerAngle, ((newSteerAngle > 0) ? LevelParameters.SteeringLerpAngleForSec : LevelParameters.SteeringLerpAngleForSecBack) * Time.fixedDeltaTime);
				}
				else
				{
					m_SteerAngle = Mathf.MoveTowards(m_SteerAngle, newSteerAngle, ((newSteerAngle < 0) ? LevelParameters.SteeringLerpAngleForSec : LevelParameters.SteeringLerpAngleForSecBack) * Time.fixedDeltaTime);
				}
			}

			m_WheelColliders[0].steerAngle = m_SteerAngle;
			m_WheelColliders[1].steerAngle = m_SteerAngle;
		}

		/// <summary>
		/// Drag rises with the share of top speed reached; Lerp clamps its t to 0..1, so above top
		/// speed drag stays at the end value. E.g. forward, no brake, 70 of 140 gives lerp(0.05,
		/// 0.125, 0.5) = 0.0875 before the outside multiplier.
		/// </summary>
		private void CapSpeed(float brake, float accel)
		{
			capSpeedFactor = 0;
			if (IsRidingForward) 
			{
				capSpeedFactor = Mathf.Abs(CurrentSpeed) / m_Topspeed;
			}
			else
			{
				capSpeedFactor = Mathf.Abs(CurrentSpeed) / m_TopspeedBack;
			}

			if (wasHandbrake || HandbrakeInput == true)
			{
				// With the handbrake on or just released, drag falls toward 0.01 as speed rises.
				M_Rigidbody.drag = Mathf.Lerp(startDrag, 0.01f, capSpeedFactor);
			}
			else if (IsRidingForward)
			{
				//podwyzszenie oporu jak gaz i hamulec
				M_Rigidbody.drag = Mathf.Lerp(startDrag, Mathf.Clamp(Mathf.Abs(brake), 0.125f, 0.5f), capSpeedFactor);
			}
			else
			{
				M_Rigidbody.drag = Mathf.Lerp(startDrag, 0.5f, capSpeedFactor);
			}

			// Applied last so the outside multiplier scales whichever branch was chosen.
			M_Rigidbody.drag *= DragSettedOutside;

		}


		/// <summary>
		/// Builds per-wheel motor and brake torque from throttle, pedal, direction, nitro and
		/// handbrake, scales them by the traction and ABS factors and writes them to the colliders.
		/// </summary>
		private void ApplyDrive(float accel, float footbrake, bool handbrake, float deltaTime)
		{
			thrustTorque = 0;

			motorTorqueTab[0] = 0;
			motorTorqueTab[1] = 0;
			motorTorqueTab[2] = 0;
			motorTorqueTab[3] = 0;

			brakeTorqueTab[0] = 0;
			brakeTorqueTab[1] = 0;
			brakeTorqueTab[2] = 0;
			brakeTorqueTab[3] = 0;

			IsBraking = false;
			IsDoingSkids = false;
			// AI cars use nitro whenever it is available; players also need throttle above 0.6 and
			// no handbrake.
			if ((isNitroAvailable && accel > 0.6f && !handbrake) || (CarOwnerID == -1 && isNitroAvailable == true))
			{

				NitroAudioVideoMechEffects(true);
			}
			else
			{
				NitroAudioVideoMechEffects(false);
			}

			#region Odpowiedzialne za kierunki i reverse - free to work
			// Below 2 m/s the larger input picks the direction; when accel equals footbrake
			// neither branch runs, leaving zero thrust and brake and the direction unchanged.
			if (velocityMagnitude < 2.0f)
			{
				//gdy staje w miejscu
				if (accel > footbrake)
				{
					IsRidingForward = true;
					//thrust torque sets motor torque
					thrustTorque = m_FullTorqueOverAllWheels * accel;

					if (isFreze)
						thrustTorque = m_FullTorqueOverAllWheels * accel * 2f;

					brakeTorqueTab[0] = m_BrakeTorque * footbrake * brakeBalance;
					brakeTorqueTab[1] = m_BrakeTorque * footbrake * brakeBalance;
					brakeTorqueTab[2] = m_BrakeTorque * footbrake * (1 - brakeBalance);
					brakeTorqueTab[3] = m_BrakeTorque * footbrake * (1 - brakeBalance);
					// Also sets IsBraking, which CheckForWheelSpin treats as a skid on every
					// wheel.
					BackLightEffect(footbrake > 0);
				}
				if (accel < footbrake)
				{
					IsRidingForward = false;
					thrustTorque = -footbrake * m_ReverseTorque;
					if (isFreze)
						thrustTorque = -m_ReverseTorque * footbrake  *2f;
					brakeTorqueTab[0] = m_BrakeTorque * accel * brakeBalance;
					brakeTorqueTab[1] = m_BrakeTorque * accel * brakeBalance;
					brakeTorqueTab[2] = m_BrakeTorque * accel * (1 - brakeBalance);
					brakeTorqueTab[3] = m_BrakeTorque * accel * (1 - brakeBalance);
					if (accel > 0.1f)
						VibrationController.VibreOnBrake(CarOwnerID, accel/2f);
					BackLightEffect(accel > 0);
				}
			}
			else
			{
				if (IsRidingForward == true)
				{
					if (IsCarUsingNitro)
					{
						// Nitro also multiplies the thrust set just below by nitroFactor.
						M_Rigidbody.AddForce(boostZoneForward * nitroFactor * 2.0f);
					}

					// AI cars away from the player, with the player not behind them, get 20 % more
					// thrust.
					if (CarOwnerID == -1 && CarAi.IsPlayerInRange == false && !CarAi.CurrentBehaviour.IsPlayerBehindMe) //przyspieszenie dla botów
					{
						thrustTorque = m_FullTorqueOverAllWheels * accel * 1.2f;
					}
					else
					{
						thrustTorque = m_FullTorqueOverAllWheels * accel;
					}
					if (IsCarUsingNitro)
						thrustTorque *= nitroFactor;


					brakeTorqueTab[0] = m_BrakeTorque * footbrake * brakeBalance;
					brakeTorqueTab[1] = m_BrakeTorque * footbrake * brakeBalance;
					brakeTorqueTab[2] = m_BrakeTorque * footbrake * (1 - brakeBalance);
					brakeTorqueTab[3] = m_BrakeTorque * footbrake * (1 - brakeBalance);
					if (footbrake > 0.1f)
						VibrationController.VibreOnBrake(CarOwnerID, 0.25f);
					BackLightEffect(footbrake > 0);
				}
				else if (IsRidingForward == false)
				{
					thrustTorque = -m_ReverseTorque * footbrake;
					brakeTorqueTab[0] = m_BrakeTorque * accel * brakeBalance;
					brakeTorqueTab[1] = m_BrakeTorque * accel * brakeBalance;
					brakeTorqueTab[2] = m_BrakeTorque * accel * (1 - brakeBalance);
					brakeTorqueTab[3] = m_BrakeTorque * accel * (1 - brakeBalance);
					if (accel > 0.1f)
						VibrationController.VibreOnBrake(CarOwnerID, 0.25f);
					BackLightEffect(accel > 0);

					// When reversing faster than the reverse top speed, the throttle no longer
					// brakes.
					if (CurrentSpeed > m_TopspeedBack)
					{
						brakeTorqueTab[0] = 0f;
						brakeTorqueTab[1] = 0f;
						brakeTorqueTab[2] = 0f;
						brakeTorqueTab[3] = 0f;
					}
				}

			}
			#endregion

			// Thrust is split only between the driven wheels; the others keep zero motor torque.
			switch (driveType)
			{
				case DriveType.AWD:
					{
						//all wheels drive
						for (int i = 0; i < 4; i++)
						{
							motorTorqueTab[i] = thrustTorque / 4f;
						}
						break;
					}

				case DriveType.RWD:
					{
						motorTorqueTab[2] = thrustTorque / 2f;
						motorTorqueTab[3] = thrustTorque / 2f;
						break;
					}

				case DriveType.FWD:
					{
						motorTorqueTab[0] = thrustTorque / 2f;
						motorTorqueTab[1] = thrustTorque / 2f;
						break;
					}
			}

			// With no throttle and no pedal, every wheel gets the slowing torque as engine
			// braking.
			if (accel == 0 && footbrake == 0)
			{
				brakeTorqueTab[0] += m_SlowingTorque;
				brakeTorqueTab[1] += m_SlowingTorque;
				brakeTorqueTab[2] += m_SlowingTorque;
				brakeTorqueTab[3] += m_SlowingTorque;
			}

			if (handbrake == true)
			{
				// Above 2 speed units the rear wheels lose drive, lock with full handbrake torque
				// and get drift stiffness; at lower speed the baselines are put back.
				if (CurrentSpeed > 2f)
				{
					motorTorqueTab[2] = 0;
					motorTorqueTab[3] = 0;
					brakeTorqueTab[2] = m_MaxHandbrakeTorque;
					brakeTorqueTab[3] = m_MaxHandbrakeTorque;
					if (this.CarOwnerID >= 0)
						VibrationController.VibreOnBrake(CarOwnerID, 0.1f);

					if (CarOwnerID >= 0 || (this.CarOwnerID == -1 && CarAi.IsPlayerInRange))
					{
						m_WheelEffects[2].EmitTyreSmoke();
						m_WheelEffects[3].EmitTyreSmoke();
					}

					IsDoingSkids = true;

					SetWheelsStiffness(startBackSideStiff * driftBackStiffnessSideFactor, startBackForwardStiff * driftBackStiffnessForwardFactor, false);
					SetWheelsStiffness(startFrontSideStiff * driftFrontStiffnessSideFactor, startFrontForwardStiff * driftFrontStiffnessForwardFactor, true);
					wasHandbrake = true;
				}
				else
				{
					SetWheelsStiffness(startBackSideStiff, startBackForwardStiff, false);
					SetWheelsStiffness(startFrontSideStiff, startFrontForwardStiff, true);
					wasHandbrake = false;
				}

			}
			else if (wasHandbrake == true)
			{
				SetWheelsStiffness(startBackSideStiff, startBackForwardStiff, false);
				SetWheelsStiffness(startFrontSideStiff, startFrontForwardStiff, true);

				wasHandbrake = false;
			}

			// ABS runs on the tables built above, before they are applied.
			if (handbrake == false)
			{
				ABSBrakeSystem(footbrake);
			}

			for (int i = 0; i < 4; i++)
			{
				// With the handbrake held, traction and ABS cuts are bypassed so the rear lock is
				// not softened.
				motorTorqueTab[i] = motorTorqueTab[i] * ((handbrake == true) ? 1 : TCR_FactorTab[i]);
				brakeTorqueTab[i] = brakeTorqueTab[i] * ((handbrake == true) ? 1 : ABS_BrakeTab[i]);
			}

			for (int i = 0; i < 4; i++)
			{
				m_WheelColliders[i].motorTorque = motorTorqueTab[i];
				m_WheelColliders[i].brakeTorque = brakeTorqueTab[i];
				motorTorqueTab[i] = 0;
				brakeTorqueTab[i] = 0;
			}
		}

		/// <summary>
		/// ABS acts only on a wheel with brake torque, with the pedal at 0.5 or more and at 10
		/// speed units or less; otherwise its factor resets to 1. Each call lowers the factor by
		/// 0.05 while slip passes the curve's extremum minus 0.05, else raises it, e.g. extremum
		/// 0.4 and slip 0.5 for four calls take it from 1 to 0.8. Airborne wheels keep their
		/// factor, and outside ApplyDrive the zeroed table resets every factor to 1.
		/// </summary>
		public void ABSBrakeSystem(float footbrake)
		{
			for (int i = 0; i < m_WheelColliders.Length; i++)
			{
				if (brakeTorqueTab[i] == 0 || footbrake < 0.5f || CurrentSpeed > 10)
				{
					ABS_BrakeTab[i] = 1;
				}
				else
				{
					if (WheelGrounded[i] == false)
						continue;

					ABSminSlip = m_WheelColliders[i].forwardFriction.extremumSlip - 0.05f;

					if (Mathf.Abs(WheelHits[i].forwardSlip) > ABSminSlip)
					{
						// Held slip lowers the factor down to zero (the brake let off), never below.
						ABS_BrakeTab[i] -= ABSbrakingFactor;
						if (ABS_BrakeTab[i] <= 0)
							ABS_BrakeTab[i] = 0;
					}
					else
					{
						ABS_BrakeTab[i] += ABSbrakingFactor;
						if (ABS_BrakeTab[i] >= 1)
							ABS_BrakeTab[i] = 1;
					}


				}
			}
		}

		/// <summary>
		/// Downforce grows with speed and pushes along the car's own down axis, a quarter at each
		/// wheel so it does not tilt the car.
		/// </summary>
		private void AddDownForce()
		{
			downforce = m_Downforce;
			downforceVector = -m_Transform.up * downforce * M_Rigidbody.velocity.magnitude;
			M_Rigidbody.AddForceAtPosition(
					downforceVector / 4f, m_WheelColliders[0].transform.position);
			M_Rigidbody.AddForceAtPosition(
					downforceVector / 4f, m_WheelColliders[1].transform.position);
			M_Rigidbody.AddForceAtPosition(
					downforceVector / 4f, m_WheelColliders[2].transform.position);
			M_Rigidbody.AddForceAtPosition(
					downforceVector / 4f, m_WheelColliders[3].transform.position);
		}
		#endregion

		#region CheckForWheelSpin

		/// <summary>
		/// Starts smoke and skid audio on wheels whose slip passes the limits (or on all wheels
		/// while braking) and ends trails and audio on the rest.
		/// </summary>
		private void CheckForWheelSpin()
		{
			// loop through all wheels
			if (m_WheelColliders[0] == null)
				return;

			slipFactor = 0;

			if (IsRidingForward)
			{
				my_slipForwardLimit = (CarOwnerID == -1) ? m_SlipForwardLimit_Bot : m_SlipForwardLimit;
				my_slipSidewaysLimit = (CarOwnerID == -1) ? m_SlipSidewaysLimit_Bot : m_SlipSidewaysLimit;
			}
			else
			{
				my_slipForwardLimit = (CarOwnerID == -1) ? m_SlipForwardLimit_Bot : TCRSlipForwardLimit;
				my_slipSidewaysLimit = (CarOwnerID == -1) ? m_SlipSidewaysLimit_Bot : m_SlipSidewaysLimit;
			}

			for (int i = 0; i < 4; i++)
			{
				if (!flyDetection.IsFlying)
				{
					if (Mathf.Abs(WheelHits[i].forwardSlip) > my_slipForwardLimit ||
							Mathf.Abs(WheelHits[i].sidewaysSlip) > my_slipSidewaysLimit ||
							IsBraking)
					{
						// AI cars smoke and play audio only near the player.
						if (CarOwnerID != -1 || (CarOwnerID == -1 && this.CarAi.IsPlayerInRange == true))
						{
							m_WheelEffects[i].EmitTyreSmoke();
							if (Mathf.Abs(WheelHits[i].forwardSlip) > m_SlipForward_AudioEffectLimit || IsBraking)
							{
								// slipFactor adds up across wheels within one call, so later
								// wheels get a larger value; it can go negative when braking with
								// little slip.
								slipFactor += Mathf.Abs(WheelHits[i].forwardSlip) - my_slipForwardLimit;
								//audio
								if (AnySkidSoundPlaying() == false)
								{
									m_WheelEffects[i].PlayAudio(slipFactor);
								}

								if (m_WheelEffects[i].IsPlayingAudio)
								{
									m_WheelEffects[i].UpdateAudio(slipFactor);
								}
							}


						}

						if (CarOwnerID >= 0)
						{
							CarCamera.CarBurnoutCameraEffect();
						}

						// Skidding wheels skip EndSkidTrail so their trail continues; non-skidding
						// and airborne wheels end theirs.
						continue;
					}
					else
					{
						if (m_WheelEffects[i].IsPlayingAudio)
						{
							m_WheelEffects[i].StopAudio();
							m_WheelEffects[i].StopTyreSmoke();
						}
					}
				}
				else
				{
					m_WheelEffects[i].StopAudio();
					m_WheelEffects[i].StopTyreSmoke();
				}

				// end the trail generation
				m_WheelEffects[i].EndSkidTrail();
			}
		}
		#endregion

		/// <summary>
		/// Only driven wheels are adjusted; the others keep their last factor, 1 from Start unless
		/// drive type changed.
		/// </summary>
		private void TractionControl()
		{
			if (m_WheelColliders[0])
			{
				switch (driveType)
				{
					case DriveType.AWD:
						{
							for (int i = 0; i < 4; i++)
							{
								AdjustTorque(WheelHits[i].forwardSlip, ref TCR_FactorTab[i]);
							}
						}
						break;

					case DriveType.RWD:
						{
							AdjustTorque(WheelHits[2].forwardSlip, ref TCR_FactorTab[2]);
							AdjustTorque(WheelHits[3].forwardSlip, ref TCR_FactorTab[3]);
						}
						break;

					case DriveType.FWD:
						{
							AdjustTorque(WheelHits[0].forwardSlip, ref TCR_FactorTab[0]);
							AdjustTorque(WheelHits[1].forwardSlip, ref TCR_FactorTab[1]);
						}
						break;
				}
			}
		}


		/// <summary>
		/// Each call moves the factor by 0.01: down while slip is at or above the limit and above
		/// the floor, otherwise up to at most 1, e.g. from 1 to 0.3 takes 70 slipping calls.
		/// </summary>
		private void AdjustTorque(float forwardSlip, ref float powerOnTheWheel)
		{
			if (m_TractionControl == 0)
			{
				powerOnTheWheel = 1;
				return;
			}

			if (Mathf.Abs(forwardSlip) >= TCRSlipForwardLimit && powerOnTheWheel > minTcrReduction)
			{
				powerOnTheWheel -= TCRParameter;
			}
			else
			{
				powerOnTheWheel += TCRParameter;
				if (powerOnTheWheel >= 1)
					powerOnTheWheel = 1;
			}
		}

		private bool AnySkidSoundPlaying()
		{
			for (int i = 0; i < 4; i++)
			{
				if (m_WheelEffects[i].IsPlayingAudio)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Outside multipliers stored here are applied by SetWheelsStiffness to every later
		/// stiffness write, including drift and restore.
		/// </summary>
		public float ForwardSlippSettedOutside_Front = 1;
		public float SidewaySlippSettedOutside_Front = 1;
		public float ForwardSlippSettedOutside_Rear = 1;
		public float SidewaySlippSettedOutside_Rear = 1;

		float[] springFromBalance = new float[4];
		float[] damperFromBalance = new float[4];

		/// <summary>
		/// CapSpeed multiplies the final drag by this each call.
		/// </summary>
		public float DragSettedOutside = 1;

		/// <summary>
		/// Stores the multipliers for one axle and applies them at once to that axle's baseline
		/// stiffness.
		/// </summary>
		public void SetWheelsStiffnessFromOutside(float slideProcent, float forwardProcent, bool setOnFront)
		{
			if (setOnFront)
			{
				SidewaySlippSettedOutside_Front = slideProcent;
				ForwardSlippSettedOutside_Front = forwardProcent;
				SetWheelsStiffness(startFrontSideStiff * slideProcent, startFrontForwardStiff * forwardProcent, true);
			}
			else
			{
				SidewaySlippSettedOutside_Rear = slideProcent;
				ForwardSlippSettedOutside_Rear = forwardProcent;
				SetWheelsStiffness(startBackSideStiff * slideProcent, startBackForwardStiff * forwardProcent, false);
			}
		}


		/// <summary>
		/// Index 0 selects the front pair, 2 the rear pair; both wheels get copies of the first
		/// wheel's curves with only stiffness changed.
		/// </summary>
		private void SetWheelsStiffness(float slide, float forward, bool setOnFront)
		{
			int index;

			if (setOnFront)
			{
				index = 0;
				slide = slide * SidewaySlippSettedOutside_Front;
				forward = forward * ForwardSlippSettedOutside_Front;
			}
			else
			{
				index = 2;
				slide = slide * SidewaySlippSettedOutside_Rear;
				forward = forward * ForwardSlippSettedOutside_Rear;
			}

			if (!m_WheelColliders[index])
				return;

			slideCurve = m_WheelColliders[index].sidewaysFriction;
			forwardCurve = m_WheelColliders[index].forwardFriction;


			slideCurve.stiffness = slide;
			forwardCurve.stiffness = forward;


			m_WheelColliders[index].sidewaysFriction = slideCurve;
			m_WheelColliders[index + 1].sidewaysFriction = slideCurve;

			m_WheelColliders[index].forwardFriction = forwardCurve;
			m_WheelColliders[index + 1].forwardFriction = forwardCurve;
		}

		/// <summary>
		/// Locks horizontal position but leaves height and rotation free, and sleeps or wakes the
		/// body to match; ApplyDrive doubles standstill thrust while this is set.
		/// </summary>
		public void FrezeCar(bool value)
		{
			isFreze = value;
			if (value == true)
			{
				M_Rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
				M_Rigidbody.Sleep();
			}
			else
			{
				M_Rigidbody.constraints = RigidbodyConstraints.None;
				M_Rigidbody.WakeUp();
			}
		}

		public void EnableCarInput(bool value)
		{
			IsInputEnable = value;
		}

		/// <summary>
		/// Without a brake light renderer nothing changes, including IsBraking.
		/// </summary>
		private void BackLightEffect(bool isOn)
		{
			if (brakeLight)
			{
				brakeLight.enabled = isOn;

				if (isOn)
				{
					backLight[0].SetActive(true);
					backLight[1].SetActive(true);
					IsBraking = true;
				}
				else
				{
					backLight[0].SetActive(false);
					backLight[1].SetActive(false);
					IsBraking = false;
				}
			}
		}

		/// <summary>
		/// Player cars need this before NewUpdate, lap, position and sector calls reach the HUD.
		/// </summary>
		public void RegisterCarHud(CarHudController hud)
		{
			this.Hud = hud;
		}

		/// <summary>
		/// Player cars need this before nitro, burnout and camera effects run.
		/// </summary>
		public void RegisterCarCamera(CarCameraController camera)
		{
			this.CarCamera = camera;
		}

		/// <summary>
		/// ID indexes the sound controller's listener array, so it must be within its length.
		/// </summary>
		public void RegisterAudioListeners(StudioListener listener, int ID)
		{
			CarSoundController.listeners[ID] = listener;
		}
	}
}
