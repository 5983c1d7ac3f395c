using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Brief overlay naming the player whose turn it is to choose a car; it removes itself after
/// lifeTime seconds.
/// </summary>
public class UI_FX_PlayerChosenOverlay : MonoBehaviour
{
    [SerializeField] private Text playerText;
    [SerializeField] private float lifeTime = 1.5f;

    /// <summary>
    /// player is the 0-based player index; it shows as "P1" for 0.
    /// </summary>
    public void Setup(int player)
    {
        playerText.text = "P" + (player + 1);
        Destroy(gameObject, lifeTime);
    }
}
