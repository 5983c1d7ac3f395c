/*
 * Fills a grand prix detail card with text: the track image and names, the lap count, the
 * personal, car and world best times, the three star thresholds and the cash rewards. Every time
 * passes through FloatToTime, which turns seconds into minutes:seconds:milliseconds or a dashed
 * placeholder.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrandPrixDetailsPanelController : MonoBehaviour
{
    [SerializeField] private Text RaceName;
    [SerializeField] private Text TrackName;
    [SerializeField] public Text SelectedCarName;
    [SerializeField] private Text lapsNumberText;
    [SerializeField] private Image trackIcon;

    [SerializeField] private Text yourBestLapTime_fromGP;
    [SerializeField] private Text CarBestTime;
    [SerializeField] private Text YourBestRaceGPTime;
    [SerializeField] private Text WorldBestTime;
    [SerializeField] private Text ThirdstarsTime;
    [SerializeField] private Text TwostarsTime;
    [SerializeField] private Text OnestarsTime;


    [SerializeField] private GameObject SecretCarIcon;
    [SerializeField] private GameObject SecretTrackIcon;
    [SerializeField] private Text Reward_3;
    [SerializeField] private Text Reward_2;
    [SerializeField] private Text Reward_1;

    public GameObject StartRaceButton;

    /// <summary>
    /// Sets the layout sprite and the lap count itself and passes the two names on to SetRace.
    /// </summary>
    public void FillTrackCard(string trackName, string racename, int laps, Sprite layout)
    {
        trackIcon.sprite = layout;
        SetRace(racename, trackName);
        lapsNumberText.text = laps.ToString();
    }

    public void SetRace(string raceName, string trackName)
    {
        RaceName.text = raceName;
        TrackName.text = trackName;
    }


    public void SetTimes(float YourLapTimeOnTrack, float CarLapTime, float YourRaceTime, float WorldLapTime)
    {
        yourBestLapTime_fromGP.text = FloatToTime(YourLapTimeOnTrack);
        CarBestTime.text = FloatToTime(CarLapTime);
        YourBestRaceGPTime.text = FloatToTime(YourRaceTime);
        WorldBestTime.text = FloatToTime(WorldLapTime);
    }

    /// <summary>
    /// Gold, silver and brown map to the three-, two- and one-star labels.
    /// </summary>
    public void SetPassTimes(float Goldtime, float SilverTime, float BrownTime)
    {
        ThirdstarsTime.text = FloatToTime(Goldtime);
        TwostarsTime.text = FloatToTime(SilverTime);
        OnestarsTime.text = FloatToTime(BrownTime);
    }


    /// <summary>
    /// Each cash value is followed directly by LevelParameters.GameCurrency with no separator
    /// between them.
    /// </summary>
    public void SetRewandIcon(bool car, bool track, int cash3, int cash2, int cash1)
    {
        SecretCarIcon.SetActive(car);
        SecretTrackIcon.SetActive(track);
        Reward_3.text = cash3.ToString() + LevelParameters.GameCurrency;
        Reward_2.text = cash2.ToString() + LevelParameters.GameCurrency;
        Reward_1.text = cash1.ToString() + LevelParameters.GameCurrency;
    }

    public string FloatToTime(float toConvert)
    {
        // 6000 s is 100 minutes, the first value whose minutes would need three digits; it and
        // anything above show dashes.
        if (toConvert >= 6000f)
        {
            return "--:--:---";
        }

        // For example, 83.5 gives Floor(1.39) = 1 minute, 83 % 60 = 23 seconds and 83500 % 1000 =
        // 500 ms, so "01:23:500".
        return string.Format("{0:00}:{1:00}:{2:000}", Mathf.Floor(toConvert / 60), Mathf.Floor(toConvert) % 60, Mathf.Floor(toConvert * 1000 % 1000));
    }
}
