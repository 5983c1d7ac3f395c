/*
 * Turns left and right input on the selected language entry into GameSettingsMenu.SetLanguage
 * calls, passing true for right and false for left. The base class supplies selection, cooldown
 * and four-player polling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChangerLanguage : ArrowValueChanger
{
    // Panels
    [SerializeField]
    GameObject LanguageChangerGO;

    // Script
    GameSettingsMenu gameSettingsMenu;

    void Awake()
    {
        gameSettingsMenu = GetComponent<GameSettingsMenu>();
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if (GO == LanguageChangerGO)
        {
            gameSettingsMenu.SetLanguage(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == LanguageChangerGO)
        {
            gameSettingsMenu.SetLanguage(false);
        }
    }

    void Update()
    {
        // This outer test skips the selection check entirely while the cooldown runs, and the base
        // method tests the cooldown again.
        if (lastMove < Time.time)
        {
            if (gameObject.activeInHierarchy)
            {
                SelectedChecker(LanguageChangerGO);
            }
        }
    }

}
