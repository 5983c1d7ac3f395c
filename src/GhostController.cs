using UnityEngine;

/// <summary>
/// On a ghost prefab: which car prefab the ghost shows, so a recorder can reuse a ghost of the
/// same car.
/// </summary>
public class GhostController : MonoBehaviour
{
    public int CarPrefabID;
}
