/*
 * Waits for scene loading to be confirmed, then measures the track renderer's ground footprint and
 * registers itself with the GameState on the "TrackLogic" object, exposing its layout sprite, size
 * and pivot values.
 */
using UnityEngine;

public class MiniMap_EnviroObject : MonoBehaviour
{
    public Sprite TrackLayout;

    [HideInInspector]
    public Vector2 Size;

    public Vector2 MapPositionPivot;
    public float MapScalePivot;

    [SerializeField] Renderer renderer;

    GameState gameState;

    private void Awake()
    {
        WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed += OnSceneLoaded;
        // Overwrites any renderer set in the inspector with the Renderer on this object.
        renderer = GetComponent<Renderer>();
    }

    private void OnDestroy()
    {
        WeldaVan.Application.MELMERENSceneManager.LoadingConfirmed -= OnSceneLoaded;
    }

    void OnSceneLoaded(UnityEngine.SceneManagement.Scene scene)
    {
        // World-space bounds x and z give the footprint; the height of the bounds is ignored.
        Size.x = renderer.bounds.size.x;
        Size.y = renderer.bounds.size.z;

        Debug.Log("Map enviro obj");

        // Requires a scene object named "TrackLogic" that carries a GameState.
        gameState = GameObject.Find("TrackLogic").GetComponent<GameState>();
        gameState.RegisterMapEnviroObject(this);
    }
}
