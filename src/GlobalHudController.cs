using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The race HUD shared by all players: the start countdown (kept outside hudPanel, so it shows
/// whatever the HUD setup) and the split-screen layout. It registers itself with the race's
/// GameState as soon as it is made.
/// </summary>
public class GlobalHudController : MonoBehaviour
{
    public GameState gamestate;

    [SerializeField] private GameObject hudPanel;
    /// <summary>
    /// One layout per player count: element 0 for one player, 1 for two, and so on.
    /// </summary>
    [SerializeField] private GameObject[] playersLayouts;
    [SerializeField] private Text countDownText;
    [SerializeField] private string startText = "GO!";
    [SerializeField] private float startTextTime = 1f;

    private void Awake()
    {
        gamestate = GameObject.Find("TrackLogic").GetComponent<GameState>();
        gamestate.RegisterGlobalHud(this);
    }

    public void RegisterHudCamera(Camera hudCamera)
    {
        GetComponent<Canvas>().worldCamera = hudCamera;
    }

    public void SetHudSettup(LevelParameters.HudSetupEnum value, int players)
    {
        bool show = value != LevelParameters.HudSetupEnum.Clean;
        hudPanel.SetActive(show);
        for (int i = 0; i < playersLayouts.Length; i++)
        {
            playersLayouts[i].SetActive(show && i == players - 1);
        }
    }

    /// <summary>
    /// Shows the seconds left, or startText at 0, which goes again after startTextTime.
    /// </summary>
    public void UpdateCountDown(int value)
    {
        CancelInvoke("HideCountDown");
        countDownText.text = value > 0 ? value.ToString() : startText;
        countDownText.gameObject.SetActive(true);
        if (value == 0)
        {
            Invoke("HideCountDown", startTextTime);
        }
    }

    private void HideCountDown()
    {
        countDownText.gameObject.SetActive(false);
    }
}
