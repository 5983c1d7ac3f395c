/*
 * Enables SteamContent and disables SwitchContent when the object wakes.
 */
using UnityEngine;

public class SwitchSteamContentSwitch : MonoBehaviour
{
    public GameObject SwitchContent;
    public GameObject SteamContent;

    private void Awake()
    {
        SteamContent.SetActive(true);
        SwitchContent.SetActive(false);
    }
}
