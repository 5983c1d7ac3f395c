/*
 * Freezes one object's motion while the game is paused and restores it on resume, driven by
 * TickingMachine's pause and resume events. Awake caches the Rigidbody, spline and path followers,
 * child Animators and the GameState on TrackLogic; Start subscribes and OnDestroy unsubscribes.
 * Pausing saves the velocities and kinematic flag before making the body kinematic, and resuming
 * puts them back.
 */
using UnityEngine;
using UnityStandardAssets.Vehicles.Car;
using Dreamteck.Splines;
using PathCreation.Examples;
using SGP;

public class PhisPause : MonoBehaviour
{
    private Rigidbody rb;
    private SplineFollower splineFollower;
	private PathFollower pathFollower;
	private Animator[] animators;
    /// <summary>
    /// Saved on pause and read on resume, so they hold meaning only between one pause and the next
    /// resume.
    /// </summary>
    private Vector3 LastAngularVelocity;
    private Vector3 LastVelocity;
    private bool WasKinematic;
    private GameState gameState;
   private void Awake()
    {
        rb = gameObject.GetComponent<Rigidbody>();
        splineFollower = GetComponent<SplineFollower>();
		pathFollower = GetComponent<PathFollower>();
		animators = GetComponentsInChildren<Animator>();
            // TrackLogic may not exist yet at Awake; OnResumeGame looks it up again while
            // gameState is still null.
            if (GameObject.Find("TrackLogic") != null)
                gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
	}

    private void Start()
    {
        TickingMachine.OnPauseGame += OnPauseGame;
        TickingMachine.OnResumeGame += OnResumeGame;
    }

    private void OnDestroy()
    {
        TickingMachine.OnPauseGame -= OnPauseGame;
        TickingMachine.OnResumeGame -= OnResumeGame;
    }
    private void OnPauseGame(float deltaTime)
    {
        if (rb != null)
        {
            // Read before the body is put to sleep and made kinematic, so resume gets the motion
            // it had while running.
            LastVelocity = rb.velocity;
            LastAngularVelocity = rb.angularVelocity;
            WasKinematic = rb.isKinematic;
            rb.Sleep();
            rb.isKinematic = true;
        }

        if (splineFollower != null)
            splineFollower.IsPaused = true;

        // Disabling each child Animator stops its animation until resume enables it again.
        if (animators != null)
            for (int i = 0; i < animators.Length; i++)
                animators[i].enabled = false;
		if (pathFollower != null)
			pathFollower.Pause();
	}

    private void OnResumeGame(float deltaTime)
    {
        if (rb != null)
        {
            if (gameState == null)
            {
                GameObject controlObj = GameObject.Find("TrackLogic");
                if (controlObj != null)
                    gameState = controlObj.GetComponent<GameState>();
            }
            // In photo mode a player-controlled car stays frozen, and this return also leaves its
            // spline follower, animators and path follower paused.
            if (gameState != null && gameState.IsPhotomode && GetComponent<CarUserControl>() != null)
                return;

            // The body gets its own kinematic flag back before the velocities are restored, so a
            // dynamic one moves again under physics with its saved motion.
            rb.isKinematic = WasKinematic;
            rb.velocity = LastVelocity;
            rb.angularVelocity = LastAngularVelocity;
            rb.WakeUp();
        }

        if (splineFollower != null)
            splineFollower.IsPaused = false;

        if (animators != null)
            for (int i = 0; i < animators.Length; i++)
                animators[i].enabled = true;

		if (pathFollower != null)
			pathFollower.Resume();
	}
}
