/*
 * Once a second, through TickingMachine.OneHzTick, activates or deactivates thingToHide to match
 * Mesh.isVisible, Unity's flag for whether any camera renders the renderer. Changes therefore lag
 * behind visibility by up to a second.
 */
using SGP;
using UnityEngine;

public class DisableOnFarLod : MonoBehaviour
{
    [SerializeField]
    private GameObject thingToHide;

    [SerializeField]
    private Renderer Mesh;

    private bool isVisible = true;

    private void Start()
    {
        TickingMachine.OneHzTick += Tick;
    }

    private void OnDestroy()
    {
        TickingMachine.OneHzTick -= Tick;
    }

    private void Tick(float deltaTime)
    {
        if (Mesh.isVisible)
        {
            Visible();
        }
        else
        {
            Invisible();
        }
    }

    void Visible()
    {
        thingToHide.SetActive(true);
        isVisible = true;
    }

    void Invisible()
    {
        thingToHide.SetActive(false);
        isVisible = false;
    }
}
