/*
 * Lets left and right input on the VSync row call Set60FPSLock on the GraphicsSettingsMenu on this
 * object, with true for right and false for left. Awake resolves the menu and the four Rewired
 * players, and Update offers the row to SelectedChecker only when lastMove has passed and the
 * object is active.
 */
using Rewired;
using UnityEngine;

public class ArrowValueChangerVSync : ArrowValueChanger
{
    [SerializeField] private GameObject VSyncChangerGO;
    private GraphicsSettingsMenu graphicsSettingsMenu;

    private void Awake()
    {
        graphicsSettingsMenu = GetComponent<GraphicsSettingsMenu>();
        // Sets 4 possible players
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if(GO == VSyncChangerGO)
        {
            graphicsSettingsMenu.Set60FPSLock(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == VSyncChangerGO)
        {
            graphicsSettingsMenu.Set60FPSLock(false);
        }
    }

    private void Update()
    {
        if (lastMove < Time.time && gameObject.activeInHierarchy)
        {
            SelectedChecker(VSyncChangerGO);
        }
    }
}
