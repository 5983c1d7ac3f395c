/*
 * Routes left and right input on the selected panel to GameSettingsMenu.SetSteerAngleSpeed,
 * passing true for right and false for left. The base class supplies selection, cooldown and
 * four-player polling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChangerSteerAngleSpeed : ArrowValueChanger
{
    [SerializeField]
    GameObject PanelGO;

    GameSettingsMenu gameSettings;

    void Awake()
    {
        gameSettings = GetComponent<GameSettingsMenu>();
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if (GO == PanelGO)
        {
            gameSettings.SetSteerAngleSpeed(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == PanelGO)
        {
            gameSettings.SetSteerAngleSpeed(false);
        }
    }

    void Update()
    {
        if (lastMove < Time.time)
        {
            if (gameObject.activeInHierarchy)
            {
                // Reached only while the object is active and the cooldown has passed. The base
                // method then also requires PanelGO to be the EventSystem selection.
                SelectedChecker(PanelGO);
            }


        }
    }
}
