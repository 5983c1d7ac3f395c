using UnityEngine;

/// <summary>
/// Challenge choice in the menu: shows one of its challenge cards at a time. The cards are in
/// challenge order, so the card index is the challenge index.
/// </summary>
public class UI_ChallengesButtonSwitchPanel : MonoBehaviour
{
    public int currentSelectedIndex;
    [SerializeField] private MenuChallangeCard[] cards;

    /// <summary>
    /// Shows the card at index, brought within the cards there are.
    /// </summary>
    public void SetCard(int index)
    {
        currentSelectedIndex = Mathf.Clamp(index, 0, cards.Length - 1);
        ShiftCards(0);
    }

    /// <summary>
    /// Moves by step cards, wrapping at either end, and refreshes the card shown; the card of
    /// today's challenge (LevelParameters.DailyChallangeIndex) is marked as the daily one.
    /// </summary>
    public void ShiftCards(int step)
    {
        currentSelectedIndex = (int)Mathf.Repeat(currentSelectedIndex + step, cards.Length);
        for (int i = 0; i < cards.Length; i++)
        {
            cards[i].gameObject.SetActive(i == currentSelectedIndex);
            cards[i].ImDailyChallenge = i == LevelParameters.DailyChallangeIndex;
        }
        cards[currentSelectedIndex].Reload();
    }
}
