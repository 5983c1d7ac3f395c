/*
 * Caches the MainMenuController on the same object in Awake; its Update does nothing.
 */
using SGP;
using UnityEngine;

public class CarrierModeController : MonoBehaviour
{
    MainMenuController mainMenu;

    private void Awake()
    {
        mainMenu = GetComponent<MainMenuController>();
    }

    private void Update()
    {

    }
}
