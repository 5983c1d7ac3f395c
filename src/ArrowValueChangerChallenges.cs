/*
 * Lets left and right input on the selected challenge panel step the main menu's challenge card,
 * passing true for right and false for left. The base class handles selection, cooldown and
 * four-player polling.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChangerChallenges : ArrowValueChanger
{
    // Panels
    [SerializeField]
    GameObject ChallengePanel;

    // Scripts
    MainMenuController mainMenu;

    void Awake()
    {
        // GetComponentInParent searches this object and its parents, so the panel must sit under a
        // MainMenuController.
        mainMenu = GetComponentInParent<MainMenuController>();
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if (GO == ChallengePanel)
        {
            mainMenu.ButtonChangeChallangeCard(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == ChallengePanel)
        {
            mainMenu.ButtonChangeChallangeCard(false);
        }
    }

    void Update()
    {
        if (lastMove < Time.time)
        {
            if (gameObject.activeInHierarchy)
            {
                SelectedChecker(ChallengePanel);
            }
        }
    }
}
