/*
 * Routes left and right input on the selected screenshake entry to
 * GameSettingsMenu.SetScreenshakeFactor, passing true for right and false for left. Selection,
 * cooldown and polling of four Rewired players come from the base class.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChangerScreenshake : ArrowValueChanger
{
    // Panels
    [SerializeField]
    GameObject ScreenshakeGO;

    // Scripts
    GameSettingsMenu screenshake;

    void Awake()
    {
        // GetComponent searches only this GameObject, so the settings component must be attached
        // alongside this one.
        screenshake = GetComponent<GameSettingsMenu>();
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if(GO == ScreenshakeGO)
        {
            screenshake.SetScreenshakeFactor(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == ScreenshakeGO)
        {
            screenshake.SetScreenshakeFactor(false);
        }
    }

    void Update()
    {
        if (lastMove < Time.time)
        {
            if (gameObject.activeInHierarchy)
            {
                SelectedChecker(ScreenshakeGO);
            }

        }
    }

}
