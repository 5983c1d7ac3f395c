using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Details panel of the chosen challenge: its race, track and required car, the player's times,
/// the star target times and the cash rewards.
/// </summary>
public class ChallangeDetailFiller : MonoBehaviour
{
    [SerializeField] private Text RaceName;
    [SerializeField] private Text TrackName;
    [SerializeField] private Text CarName;
    [SerializeField] private Image trackIcon;
    /// <summary>
    /// One image per car, in the menu's car order.
    /// </summary>
    [SerializeField] private Image[] CarsImages;

    [SerializeField] private Text YourBestTime;
    [SerializeField] private Text CarBestTime;
    [SerializeField] private Text ThirdstarsTime;
    [SerializeField] private Text TwostarsTime;
    [SerializeField] private Text OnestarsTime;

    [SerializeField] private Text Reward_1;
    [SerializeField] private Text Reward_2;
    [SerializeField] private Text Reward_3;
    [SerializeField] private Text DailyBonus;

    private MainMenuController mainMenuController;

    private void Awake()
    {
        mainMenuController = GetComponentInParent<MainMenuController>();
    }

    public void FillTrackCard(string trackName, string raceName, Sprite layout, string carName, int carID)
    {
        TrackName.text = trackName;
        RaceName.text = raceName;
        trackIcon.sprite = layout;
        CarName.text = carName;
        for (int i = 0; i < CarsImages.Length; i++)
        {
            CarsImages[i].gameObject.SetActive(i == carID);
        }
    }

    public void SetTimes(float yourBestTime, float carBestTime)
    {
        YourBestTime.text = mainMenuController.FloatToTime(yourBestTime);
        CarBestTime.text = mainMenuController.FloatToTime(carBestTime);
    }

    /// <summary>
    /// Target times for three, two and one star.
    /// </summary>
    public void SetPassTimes(float goldTime, float silverTime, float brownTime)
    {
        ThirdstarsTime.text = mainMenuController.FloatToTime(goldTime);
        TwostarsTime.text = mainMenuController.FloatToTime(silverTime);
        OnestarsTime.text = mainMenuController.FloatToTime(brownTime);
    }

    /// <summary>
    /// Rewards as the race's MoneyToEarn1..3; the daily challenge also shows its bonus.
    /// </summary>
    public void SetRewand(int cash1, int cash2, int cash3, bool isDailyChallenge)
    {
        Reward_1.text = cash1 + LevelParameters.GameCurrency;
        Reward_2.text = cash2 + LevelParameters.GameCurrency;
        Reward_3.text = cash3 + LevelParameters.GameCurrency;
        DailyBonus.text = string.Format("+{0}{1}", LevelParameters.DailyChallengeBonus, LevelParameters.GameCurrency);
        DailyBonus.gameObject.SetActive(isDailyChallenge);
    }
}
