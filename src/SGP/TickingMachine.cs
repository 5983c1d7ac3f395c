/*
 * Acts as a shared clock: other code subscribes to the static Action<float> events, and Update and
 * FixedUpdate raise them, skipping the paused channels while isPause is set. Nothing fires until
 * the scene manager's LoadingConfirmed reaches OnSceneLoaded. Pause toggling goes through
 * SetPause, which raises OnPauseGame or OnResumeGame and shows or hides the object handed to
 * RegisterPauseGO, so that object must be registered before pause is pressed.
 */
using System;
using Rewired;
using WeldaVan.Application;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SGP
{
	public class TickingMachine:MonoBehaviour
	{

		[SerializeField] private float AIReactionTime = 0.5f;

		public static Action<float> Tick;
		public static Action<float> TickNonPause;
		public static Action<float> TickWhenPause;
		public static Action<float> FixedTick;
		public static Action<float> OneHzTick;
		public static Action<float> OneFifthSecTick;
		public static Action<float> NP_OneFifthSecTick;
		public static Action<float> AITick;
		public static Action<float> OnPauseGame;
		public static Action<float> OnResumeGame;

		float oneHzCounter;
		float aiCounter;
		float oneFifthSecCounter;
		float nonPauseOneFifthSecCounter;

		public static bool isPause;
		private static bool _isLoadingScene = false;
		public static bool isLoadingScene
		{
			get {return _isLoadingScene;}
			set{_isLoadingScene = value;}
		}

		public static GameObject PauseGO;


		private GameState gameState;
		public static TickingMachine instance;
		bool isMainMenuScene;

		bool wasSceneEverLoaded;

		Player player_first;
		Player player_second;

		void Awake()
		{
			instance = this;
			MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
		}

		void OnSceneLoaded(Scene scene)
		{
			GameObject trackLogic = GameObject.Find("TrackLogic");
			// A scene without TrackLogic counts as the main menu; gameState is then never read and
			// pause input is ignored.
			isMainMenuScene = trackLogic == null;
			wasSceneEverLoaded = true;
			if(!isMainMenuScene)
			{
				gameState = trackLogic.GetComponent<GameState>();

				//work around! we need register pause for all rigidbody!
				Rigidbody[] rigidbodies = (Rigidbody[])GameObject.FindObjectsOfType(typeof(Rigidbody));        
				// PhisPause goes only onto bodies that exist at load time; bodies created later
				// get none from here.
				foreach (Rigidbody rbody in rigidbodies)
				{                
					if(rbody.gameObject.GetComponent<PhisPause>() == null)
					{
						rbody.gameObject.AddComponent<PhisPause>();
					}
				}
			}
		}

		private void Start()
		{
			ResetPause();
			player_first = ReInput.players.GetPlayer(0);
			player_second = ReInput.players.GetPlayer(1);

			isLoadingScene = true;

			ImInNoController = false;
		}

		public static void RegisterPauseGO(GameObject go)
		{
			Debug.Log(string.Format("RegisterPauseGO {0}",go));
			PauseGO = go;
			PauseGO.SetActive(false);
		}

		// Update is called once per frame
		void Update()
		{
			if(!wasSceneEverLoaded)
			{
				return;
			}

			if (TickNonPause != null)
				TickNonPause(Time.deltaTime);

			if (!isPause)
			{
				if(Tick != null)
				{
					Tick(Time.deltaTime);
				}

				// The counter restarts at zero, and the firing frame adds nothing, so at a steady
				// 60 fps this fires roughly every 61 frames.
				if(OneHzTick != null && oneHzCounter > 1)
				{
					oneHzCounter = 0;
					OneHzTick(Time.deltaTime);
				}
				else
				{
					oneHzCounter += Time.deltaTime;
				}

				if(!isMainMenuScene)
				{
					if(!gameState.IsRaceEnding)
					{
						// Players 0 and 1 are cached in Start, while 2 and 3 are looked up each
						// frame.
						if(player_first.GetButtonDown("Pause") || (player_second != null && player_second.GetButtonDown("Pause")) || ReInput.players.GetPlayer(2).GetButtonDown("Pause")|| ReInput.players.GetPlayer(3).GetButtonDown("Pause"))
						{
							SetPause();
						}
					}
				}
			}
			else
			{
				if(TickWhenPause != null)
				{
					TickWhenPause(Time.deltaTime);
				}
			}

		}

		void FixedUpdate()
		{
			if(!wasSceneEverLoaded)
			{
				return;
			}

			float _fDeltaTime = Time.fixedDeltaTime;

			if(!isPause)
			{
				if(FixedTick != null) FixedTick(_fDeltaTime);

				// With the default 0.5 and a 0.02 fixed step, AI fires roughly every 26 fixed
				// steps.
				if(AITick != null && aiCounter > AIReactionTime)
				{
					aiCounter = 0;
					AITick(_fDeltaTime);
				}
				else
				{
					aiCounter += _fDeltaTime;
				}

				if(OneFifthSecTick != null && oneFifthSecCounter > 0.2f)
				{
					oneFifthSecCounter = 0;
					OneFifthSecTick(_fDeltaTime);
				}
				else
				{
					oneFifthSecCounter += _fDeltaTime;
				}
			}


			// This counter advances even while paused, so NP_OneFifthSecTick keeps firing during
			// pause.
			if (NP_OneFifthSecTick != null && nonPauseOneFifthSecCounter > 0.2f)
			{
				nonPauseOneFifthSecCounter = 0;
				NP_OneFifthSecTick(_fDeltaTime);
			}
			else
			{
				nonPauseOneFifthSecCounter += _fDeltaTime;
			}
		}

		/// <summary>
		/// Raises the event for the new state and flips isPause, but leaves PauseGO untouched.
		/// </summary>
		public static void SetNonControllerPause()
		{
			SetPause(!isPause);
			isPause = !isPause;
		}

		public static bool ImInNoController;

		public static void SetPause()
		{
			// The flag forces pause on and shows the menu without raising OnPauseGame, then clears
			// itself.
			if (ImInNoController)
			{
				PauseGO.SetActive(true);
				ImInNoController = false;
				isPause = true;
				return;
			}

			// The event fires with the target state before isPause flips, so handlers still read
			// the old value.
			SetPause(!isPause);

			if(! isPause)
			{
				PauseGO.SetActive(true);
			}
			else
			{
				PauseGO.SetActive(false);
			}

			isPause = !isPause;
		}

		/// <summary>
		/// Leaves isPause unchanged; true raises OnPauseGame and false raises OnResumeGame, both
		/// with the fixed step.
		/// </summary>
		public static void SetPause(bool value)
		{
			if(value)
			{
				if(OnPauseGame != null)
					OnPauseGame(Time.fixedDeltaTime);
			}
			else
			{
				if(OnResumeGame != null)
					OnResumeGame(Time.fixedDeltaTime);
			}
		}

		public static void ResetPause()
		{
			isPause = false;
		}

		/// <summary>
		/// Clears only these four events; the other ticks and the pause events keep their
		/// subscribers.
		/// </summary>
		public static void ClearMachine()
		{
			AITick = null;
			Tick = null;
			OneHzTick = null;
			FixedTick = null;
		}

		void OnDestroy()
		{
			MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
			ClearMachine();
		}
	}
}
