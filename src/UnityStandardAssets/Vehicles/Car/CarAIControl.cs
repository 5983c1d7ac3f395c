/*
 * Runs one AI-driven car by holding a SteeringBehaviour and feeding it range and route data while
 * adjusting its rubber-banding skill. Awake wires up components and builds the NormalDriving
 * behaviour through ChangeState. Start subscribes to TickingMachine and records which cars belong
 * to players. Each fixed tick, NewUpdate measures the distance to the nearest player, sets
 * IsPlayerInRange and copies the route slices from the tracker. Every fifth of a second,
 * OneFifthHz moves the car's colliders between two layers to match that range flag. SetBotSkill
 * and UpdateAISkillByRacePosition push rubber-banding settings into the current behaviour.
 */
using System;
using Assets.Scripts.AI;
using UnityEngine;
using UnityStandardAssets.Utility;

using Random = UnityEngine.Random;

using TMPro;



using SGP;

namespace UnityStandardAssets.Vehicles.Car
{
	/// <summary>
	/// Unity adds a CarController if one is missing, so the GetComponent call in Awake finds one.
	/// </summary>
	[RequireComponent(typeof (CarController))]
	public class CarAIControl : MonoBehaviour
	{
		
		[SerializeField] public bool m_StopWhenTargetReached; 
		
		[HideInInspector] public float m_CautiousMaxAngle = 90f;                                     
		[HideInInspector] public float m_CautiousMaxDistance = 130f;                                 
		[HideInInspector] public float m_CautiousAngularVelocityFactor = 20f;                        
		[HideInInspector] public float m_SteerSensitivity = 0.04f;                                 
		[HideInInspector] public float m_AccelSensitivity = 0.5f;                                   
		[HideInInspector] public float m_BrakeSensitivity = 0.5f;                                    
		[HideInInspector] public float m_LateralWanderDistance = 3f;                                 
		[HideInInspector] public float m_LateralWanderSpeed = 0.1f;                                 
		[HideInInspector] public float m_AccelWanderSpeed = 0.1f;                                   
		[SerializeField] public float   m_ReachTargetThreshold = 2f;
		public LayerMask RaycastObsticlesMask;
		public LayerMask RaycastOponentsMask;
		public LayerMask LineAndCollectibleMask;
		/// <summary>
		/// Set once in Awake to Random.value*100, which gives a value from 0 to 100.
		/// </summary>
		public float    m_RandomPerlin;      
		[HideInInspector] public float MaxCarSpeed = 240f;
		
		[Header("Persona")]
		[Range(0, 1)]
		[SerializeField] public float m_AccelWanderAmount = 0.25f;                                   

		
		[Header("Sensors")]
		[HideInInspector] public float sensorLength = 8f;
		[HideInInspector] public float sideSensorLength = 4f;
		[HideInInspector] public float reverseSensorLength = 10f;
		[HideInInspector] public float brakeSensorLength = 20f;
		[HideInInspector] public float frontSensorAngle = 45f;
		[HideInInspector] public float collectibleDetectorRadious = 150f;
		[HideInInspector] public float minCollectibleDistToTurnFactor = 0.1f;
		[HideInInspector] public float catchCollectibleDist = 8f;
		/// <summary>
		/// NewUpdate compares these thresholds with the player distance: SimpleAIRange in
		/// single-player mode and SimpleAIRange_multi in multiplayer. With the defaults, a car 100
		/// units away is in range in single-player but out of range in multiplayer.
		/// </summary>
		[HideInInspector] public float SimpleAIRange = 150f;
		[HideInInspector] public float SimpleAIRange_multi = 50f;
		

		
		
		[HideInInspector] public CarController carController;
		[HideInInspector] public Rigidbody      m_Rigidbody;

		[SerializeField] public Transform m_Target;
		public Transform Start_m_Target;
		public WaypointProgressTracker waypointProgressTracker;

		public Assets.Scripts.AI.RoutePositionSlice CloseSlice;
		public Assets.Scripts.AI.RoutePositionSlice MediumSlice;
		public Assets.Scripts.AI.RoutePositionSlice FarSlice;


		public CarController[] PlayerCars;
		public WaypointProgressTracker CloserPlayerWaypointProgressTracker;
		/// <summary>
		/// Copied from m_AccelWanderAmount in Awake, before any behaviour can change it.
		/// </summary>
		public float OriginalAccelWanderAmount;

		public bool ImBoss;
		public bool isFocused;

		public SteeringBehaviour CurrentBehaviour;
		public StatesEnum CurrentState = StatesEnum.NormalDriving;
		public float DistanceToPlayer;
		public bool IsPlayerInRange;




		GameState gameState;
		Transform[] playersPositions;
		/// <summary>
		/// collidersTab holds every child collider. Start copies the ones on NormalCarLayer into
		/// the front of filtredCollidersTab, and only the first filteredCollidersCounter slots are
		/// filled.
		/// </summary>
		[SerializeField] Collider[] collidersTab;
		[SerializeField] Collider[] filtredCollidersTab;
		[SerializeField] string NormalCarLayer = "Car";
		[SerializeField] string NotCollideCarLayer = "CarNotCollide";
		Transform thisTransform;

		int filteredCollidersCounter;
		public enum StatesEnum
		{
			NormalDriving,
			Recover,
			Overtake,
			ToCollectible,
			Defend,
			ChangeLine
		}
		public enum BrakeCondition
		{
			NeverBrake,                 
			TargetDirectionDifference, 
			TargetDistance,            
		}


		public CarResetScript reseter;
		 public LevelParameters.BotSkillsLevelEnum MySkill;

		/// <summary>
		/// Maps a skill to a fixed set of rubber-banding settings and hands them to the current
		/// behaviour. An enum value not in the switch keeps the parameterless-constructed settings.
		/// CurrentBehaviour must already exist, so ChangeState has to run first.
		/// </summary>
		public void SetBotSkill(LevelParameters.BotSkillsLevelEnum mySkill)
		{
			BotRubberbandingSettings botSkillConfig= new BotRubberbandingSettings();
			switch(mySkill)
			{
				case LevelParameters.BotSkillsLevelEnum.Easy:
				botSkillConfig = new BotRubberbandingSettings(-2f, 50, 0.65f, 0.25f ,0.03f , 0.015f,0.02f);
				break;
				case LevelParameters.BotSkillsLevelEnum.Medium:
				botSkillConfig = new BotRubberbandingSettings(5f, 80, 0.75f, 0.275f , 0.02f, 0.01f,0.01f);
				break;
				case LevelParameters.BotSkillsLevelEnum.Hard:
				botSkillConfig = new BotRubberbandingSettings(25f, 80f, 0.98f, 0.3f, 0.001f, 0.001f,0.001f);
				break;
				case LevelParameters.BotSkillsLevelEnum.NoRubberbunding:
				botSkillConfig = new BotRubberbandingSettings(35f, 150f, 1.2f, 0.3f, 0.001f, 0.001f, 0.001f);
				break;				
			}
			CurrentBehaviour.SetRubberbandingSettings(botSkillConfig);
			MySkill = mySkill;
            
		}


		/// <summary>
		/// Returns early only when the state is unchanged and a behaviour already exists. The null
		/// check lets the first call from Awake through, even though CurrentState already starts as
		/// NormalDriving. Only NormalDriving is built here; any other state throws.
		/// </summary>
		public void ChangeState(StatesEnum newState)
		{
			if(newState == CurrentState && CurrentBehaviour != null)
			{
				return;
			}
			
			CurrentBehaviour?.Deactivate();
			CurrentState = newState;

			switch (CurrentState)
			{
				case StatesEnum.NormalDriving:
					CurrentBehaviour = new NormalDrivingState(this.transform, carController, this, m_Rigidbody, default(BotRubberbandingSettings));
					break;
				default:
					throw new NotImplementedException($"Unable to switch to state: {CurrentState}!");
			}

			CurrentBehaviour.Activate();
			// The behaviour is built with default settings, so the stored skill is applied again
			// here.
			SetBotSkill(MySkill);
		
		}
		
		
		private void Awake()
		{
			// Depends on a scene object named TrackLogic that carries a GameState.
			gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
			if (gameState == null)
			{
				Debug.LogError("No GameState component in TrackLogic");
			}
			
			// get the car controller
			carController = GetComponent<CarController>();
			
			// Back-reference so the controller can reach this AI.
			carController.CarAi = this;
			
			m_RandomPerlin = Random.value*100;
			
			m_Rigidbody = GetComponent<Rigidbody>();

			waypointProgressTracker = GetComponent<WaypointProgressTracker>();
			thisTransform = GetComponent<Transform>();
			collidersTab = GetComponentsInChildren<Collider>();
			reseter = GetComponent<CarResetScript>();
		   
		   OriginalAccelWanderAmount = m_AccelWanderAmount;
		   debugTextMesh.gameObject.SetActive(false);
		   // Runs last because the behaviour's constructor takes carController and m_Rigidbody,
		   // which are assigned above.
		   ChangeState(StatesEnum.NormalDriving);
	   	}


		private void Start()
		{
			// Subscribing
			TickingMachine.FixedTick += NewUpdate;
			TickingMachine.OneFifthSecTick += OneFifthHz;

			// Only the normal layer ones
			filtredCollidersTab = new Collider[collidersTab.Length];
			filteredCollidersCounter = 0;
			for (int i = 0; i < collidersTab.Length; i++)
			{
				if (collidersTab[i].gameObject.layer == LayerMask.NameToLayer(NormalCarLayer))
				{
					filtredCollidersTab[filteredCollidersCounter++] = collidersTab[i];
				}
			}

			m_Target = waypointProgressTracker.Target;
			Start_m_Target = m_Target;
			// CarSeter picks MySkill after Awake built the behaviour with the prefab's skill, so the
			// chosen skill's rubber-banding is applied here.
			SetBotSkill(MySkill);

			// Mathf.Max keeps at least one slot even when PlayersNr is 0, because NewUpdate always
			// reads index 0.
			playersPositions = new Transform[Mathf.Max(1, gameState.CurrentMode.PlayersNr)];
			PlayerCars = new CarController[Mathf.Max(1, gameState.CurrentMode.PlayersNr)];
			int counter = 0;
			// In AutoDemo no car needs a human owner (there are no players), so car zero stands in
			// as the player to track in the one slot. Otherwise every car whose CarOwner is not -1
			// counts as a player, in CarsList order. The arrays are sized by PlayersNr, so more
			// owned cars than that overflows them.
			if (LevelParameters.SelectedRaceMode != LevelParameters.RaceModeEnum.AutoDemo)
			{

				for (int i = 0; i < gameState.CarsList.Count; i++)
				{

					if (gameState.CarsList[i].CarOwner != -1)
					{
						playersPositions[counter] = gameState.CarsList[i].Car.transform;
						PlayerCars[counter] = gameState.CarsList[i].Car;
						// After the loop this holds the tracker of the last owned car. In
						// multiplayer, NewUpdate replaces it with the nearest player's tracker.
						CloserPlayerWaypointProgressTracker = PlayerCars[counter].ProgressTracker;
						counter++;
					}
				}      
			}
			else
			{
				playersPositions[0] = gameState.CarsList[0].Car.transform;
				PlayerCars[0] = gameState.CarsList[0].Car;
				CloserPlayerWaypointProgressTracker = PlayerCars[0].ProgressTracker;
			}
			
			// Starting in range keeps the colliders on the normal layer until NewUpdate measures
			// the real distance.
			IsPlayerInRange = true;
			
		}

		void NewUpdate(float deltaTime)
		{
			if (!gameState.CurrentMode.IsMulti)
			{
				// Single-player mode measures only against the first player slot.
				DistanceToPlayer = Vector3.Distance(thisTransform.position, playersPositions[0].transform.position);
				if (DistanceToPlayer > SimpleAIRange)
				{
					IsPlayerInRange = false;
				}
				else
				{
					IsPlayerInRange = true;
				} 
			}
			else
			{
				// Linear scan for the nearest player. The strict < keeps the lower index on ties:
				// distances 40, 30, 30 give index 1.
				var minDistanceToPlayer = Vector3.Distance(thisTransform.position, playersPositions[0].transform.position);
				var playerIndex = 0;
				for (var i = 0; i < playersPositions.Length; i++)
				{
					if (Vector3.Distance(thisTransform.position, playersPositions[i].transform.position) < minDistanceToPlayer)
					{
						minDistanceToPlayer = Vector3.Distance(thisTransform.position, playersPositions[i].transform.position);
						playerIndex = i;
					}

				}
				CloserPlayerWaypointProgressTracker = PlayerCars[playerIndex].ProgressTracker;

				DistanceToPlayer = minDistanceToPlayer;
				if (DistanceToPlayer > SimpleAIRange_multi)
				{
					IsPlayerInRange = false; 
				}
				else
				{
					IsPlayerInRange = true;
			
				}
			}
			
			// Refreshed every tick, so these fields mirror the tracker's current slices.
			CloseSlice = waypointProgressTracker.CloseSlice;
			MediumSlice = waypointProgressTracker.MediumSlice;
			FarSlice = waypointProgressTracker.FarSlice;
		}
  

		/// <summary>
		/// The layer of the first filtered collider stands in for the whole set, so all layers are
		/// rewritten only when the range flag and the current layer disagree, not on every call.
		/// </summary>
		void OneFifthHz(float deltaTime)
		{
			// Out of range: every filtered collider moves to NotCollideCarLayer. In range: they
			// all move back to NormalCarLayer.
			if (!IsPlayerInRange && filtredCollidersTab[0].gameObject.layer != LayerMask.NameToLayer(NotCollideCarLayer))
			{
				for(var i = 0; i < filteredCollidersCounter; i++)
				{
					filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NotCollideCarLayer);
				}
			}
			else if (IsPlayerInRange && filtredCollidersTab[0].gameObject.layer != LayerMask.NameToLayer(NormalCarLayer))
			{
				for(var i = 0; i < filteredCollidersCounter; i++)
				{
					filtredCollidersTab[i].gameObject.layer = LayerMask.NameToLayer(NormalCarLayer);
				}
			}
			
		}


		/// <summary>
		/// Turns the chosen base difficulty into a live skill, using race position and whether the
		/// player is behind. Hard or NoRubberbunding as the base never changes. SetBotSkill runs
		/// only when the skill actually changes, so settings are not rebuilt every call.
		/// </summary>
		public void UpdateAISkillByRacePosition(int AIpos)
		{
            if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Hard || LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.NoRubberbunding)
            { 
				return;
            }
			
			
			// The player is not behind this car and the gap is over 50, so Easy or Medium bots
			// jump to Hard. For example, a distanceDiff of -60 gives 60 > 50, which means Hard.
			if (!CurrentBehaviour.IsPlayerBehindMe && Mathf.Abs(CurrentBehaviour.distanceDiff) > 50)
            {
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Hard)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Hard);
					}
					return;
            }
			
			// Easy base: Medium while the player is ahead or this car is first, otherwise Easy.
			if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Easy)
			{
				if (!CurrentBehaviour.IsPlayerBehindMe)
				{
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Medium)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Medium);
					}
					return;
				}
				if ( AIpos == 1 )
				{
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Medium)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Medium);
					}
					return;
				}
				if(MySkill != LevelParameters.BotSkillsLevelEnum.Easy)
				{
					SetBotSkill(LevelParameters.BotSkillsLevelEnum.Easy);
				}
					return;
			}
			
			// Medium base: Hard while the player is ahead or in first place, Medium for positions
			// 2 to 4, and Easy for any other position.
			if (LevelParameters.SelectedBotSkillsLevel == LevelParameters.BotSkillsLevelEnum.Medium)
			{
				if (!CurrentBehaviour.IsPlayerBehindMe)
				{
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Hard)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Hard);
					}
					return;
				}
				if ( AIpos == 1 )
				{
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Hard)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Hard);
					}
					return;
				}
				if (AIpos == 2 || AIpos == 3 || AIpos == 4)
				{
					if(MySkill != LevelParameters.BotSkillsLevelEnum.Medium)
					{
						SetBotSkill(LevelParameters.BotSkillsLevelEnum.Medium);
					}
					return;
				}
				if (MySkill != LevelParameters.BotSkillsLevelEnum.Easy)
				{
					SetBotSkill(LevelParameters.BotSkillsLevelEnum.Easy);
				}
				return;
			}
		}
		
		/// <summary>
		/// Passes the behaviour's chosen inputs straight to CarController.Move.
		/// </summary>
		public void ExecuteInput(float steer, float accel, float brake, bool handbrake, float deltaTime)
		{
			// Execute the input on the car
			carController.Move(steer, accel, brake, handbrake, deltaTime);
		}
		
		/// <summary>
		/// Passes collisions on to whichever behaviour is active, if any.
		/// </summary>
		private void OnCollisionStay(Collision collision)
		{
			CurrentBehaviour?.OnCollisionStay(collision);
		}
		

		/// <summary>
		/// TickingMachine's events are reached through the type, so the handlers are removed here
		/// to stop ticks reaching a destroyed component.
		/// </summary>
		void OnDestroy()
		{
			// Unsubscribing
			TickingMachine.FixedTick -= NewUpdate;
			TickingMachine.OneFifthSecTick -= OneFifthHz;
		}
		
		/// <summary>
		/// Sensor origin points and a debug label assigned in the Inspector. Awake hides the label.
		/// </summary>
		[SerializeField] public Transform FrontCenterRaycastPos;
		[SerializeField] public Transform FrontLeftRaycastPos;
		[SerializeField] public Transform FrontRightRaycastPos;
		[SerializeField] public Transform LeftRaycastPos;
		[SerializeField] public Transform RightRaycastPos;
		[SerializeField] public TMPro.TextMeshPro debugTextMesh;
	}
}
