using UnityEngine;

/// <summary>
/// Holds empty Start and Update methods.
/// </summary>
public class InputKeymapingPanel : MonoBehaviour
{

    // Start is called before the first frame update
    void Start()
    {

    }
    private void Update()
    {
    }

}
