/*
 * Copies SimulationTimeScale into the VisualEffect's play rate when the value is edited in the
 * Inspector and again on Awake. In both places it first fetches the sibling component if the field
 * is unset.
 */
using UnityEngine;
using UnityEngine.VFX;

[RequireComponent(typeof(VisualEffect))]
public class VisualEffectTimeScale : MonoBehaviour
{
    [SerializeField]
    private VisualEffect Graph;

    [Range(0.0f, 2.0f)]
    public float SimulationTimeScale = 1.0f;

    void OnValidate()
    {
        if (Graph == null)
        {
            Graph = GetComponent<VisualEffect>();
        }

        Graph.playRate = SimulationTimeScale;

    }

    void Awake()
    {
        if (Graph == null)
        {
            Graph = GetComponent<VisualEffect>();
        }
        Graph.playRate = SimulationTimeScale;
    }
}
