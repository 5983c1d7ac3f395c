/*
 * Lets left and right input on one settings row switch the speed units through the
 * GameSettingsMenu on the same object, passing true for right and false for left. Update passes
 * that row to SelectedChecker only once lastMove has passed and the object is active in the
 * hierarchy.
 */
using Rewired;
using UnityEngine;

public class ArrowValueChangerUnits : ArrowValueChanger
{
    [SerializeField] private GameObject MyPanelGO;
    private GameSettingsMenu gameSettings;

    private void Awake()
    {
        gameSettings = GetComponent<GameSettingsMenu>();
        // Sets 4 possible players
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if (GO == MyPanelGO)
        {
            gameSettings.SwitchSpeedUnits(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == MyPanelGO)
        {
            gameSettings.SwitchSpeedUnits(false);
        }
    }

    private void Update()
    {
        if (lastMove < Time.time && gameObject.activeInHierarchy)
        {
            SelectedChecker(MyPanelGO);
        }
    }
}
