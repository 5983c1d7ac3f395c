/*
 * Shows a tutorial hint on the HUD for the car's owner while the player's car body is inside this
 * trigger, and hides it when the car leaves, all only while the race timer runs. A one-time
 * trigger deactivates itself 30 seconds after the car leaves.
 */
using UnityEngine;

public class TutorialTrigger : MonoBehaviour
{
    GameState gameState;
    [SerializeField] int tutorialNr;
    [SerializeField] private bool isOneTimeUsable;
    bool isInUse;


    void Awake()
    {
        // Needs an object named "TrackLogic" holding a GameState in the scene.
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        isInUse = false;
    }

    void OnTriggerEnter(Collider col)
    {
        if(gameState.IsTimerRunning)
        if (col.name == "caroseria" && col.CompareTag("Player"))
        {
            gameState.DisplayTutorialOnHud(tutorialNr,col.GetComponent<ICollider>().Car.CarOwnerID,true);
            isInUse = true;
        }
    }

    void OnTriggerStay(Collider col)
    {
        if(gameState.IsTimerRunning)
        if (col.name == "caroseria"&&col.CompareTag("Player"))
        {
            // Shows the hint if Enter was skipped, as when the timer started with the car already
            // inside, without repeating it each physics step.
            if(isInUse == false)
            gameState.DisplayTutorialOnHud(tutorialNr, col.GetComponent<ICollider>().Car.CarOwnerID, true);
            isInUse = true;
        }
    }

    void OnTriggerExit(Collider col)
    {
        if(gameState.IsTimerRunning)
        if (col.name == "caroseria"&&col.CompareTag("Player"))
        {
            gameState.DisplayTutorialOnHud(tutorialNr, col.GetComponent<ICollider>().Car.CarOwnerID, false);
            isInUse = false;
            if(isOneTimeUsable == true)
            {
                Invoke("InvokedKillTheTrigger", 30f);
            }
        }
    }

    void InvokedKillTheTrigger()
    {
        gameObject.SetActive(false);
    }

}
