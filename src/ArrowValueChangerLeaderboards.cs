/*
 * Leaderboard view switcher whose left and right hooks are empty, so directional input changes
 * nothing. Each time the object is enabled, Global hides both arrow indicators and asks the parent
 * LeaderboardMain to show the global board.
 */
using Assets.SimpleLocalization;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ArrowValueChangerLeaderboards : ArrowValueChanger
{
    // Panels
    [SerializeField]
    GameObject LeaderboardChangerGO;

    [SerializeField]
    GameObject leftArrow;
    [SerializeField]
    GameObject rightArrow;

    // Script
    LeaderboardMain lb;
    int index = 0;

    void Awake()
    {
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
        // Awake runs before the first OnEnable, so lb is already set when Global uses it. The
        // lookup covers this object and its parents.
        lb = GetComponentInParent<LeaderboardMain>();
    }

    private void OnEnable()
    {
        Global();
    }

    protected override void AxisRight(GameObject GO)
    {
        // Zablokowana zmiana
    }

    protected override void AxisLeft(GameObject GO)
    {
        // Zablokowana zmiana
    }

   

    private void Global()
    {
        leftArrow.SetActive(false);
        rightArrow.SetActive(false);
        lb.UISetGlobal();
    }

    private void GlobalByCar()
    {
        leftArrow.SetActive(true);
        rightArrow.SetActive(false);
        lb.UISetGlobalByCar();
    }
}
