using UnityEngine;

/// <summary>
/// Marks the tuning parts of a race car. The race itself changes nothing on them.
/// </summary>
public class VisualTuningController : MonoBehaviour
{
}
