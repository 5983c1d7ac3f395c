/*
 * While a car's body collider, matched by name and the Player tag, is inside this trigger, turns
 * on its headlights and counts it as in a tunnel for the shared sound controller; leaving reverses
 * both.
 */
using UnityEngine;
using SGP;

[RequireComponent(typeof(Collider))]
public class TunnelFx : MonoBehaviour
{
    private SoundsController soundController;
    private GameState gameState;

    [Header("Tunnel Settings")]
    [SerializeField]
    public string CarColliderName = "caroseria";

    void Awake()
    {
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        soundController = GameObject.Find("TrackLogic").GetComponent<SoundsController>();
    }

    private bool[] carId;
    void OnTriggerEnter(Collider col)
    {
        if (col.name == CarColliderName && col.CompareTag("Player"))
        {
            col.GetComponent<ICollider>().Car.TurnHeadlights(true);
            // The count changes before the sound call, so the controller checks a value that
            // already includes this car.
            soundController.PlayersInTunnels++;
            soundController.PlayTunnelFxSound();
        }
    }

    void OnTriggerExit(Collider col)
    {
        if (col.name == CarColliderName && col.CompareTag("Player"))
        {
            col.GetComponent<ICollider>().Car.TurnHeadlights(false);
            soundController.PlayersInTunnels--;
            soundController.StopTunnelFxSound();
        }
    }
}
