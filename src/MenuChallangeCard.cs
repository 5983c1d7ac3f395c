/*
 * Fills one challenge card in the main menu from the challenge table on SceneManagment.instance,
 * indexed by My_ID. Reload reads the race name, resolves the challenge's track variant through
 * GlobalTrackVariants for the layout sprite and track name, shows only the required car's image,
 * and writes the reward, stars, best time and an "n / total" counter from LevelParameters. Awake
 * must run before Reload, because Reload uses the parent MainMenuController for car names and time
 * formatting. Daily-challenge cards also show a title and a bonus line.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuChallangeCard : MonoBehaviour
{

    /// <summary>
    /// My_ID indexes Challange_RaceContionTab, PodiumsInChallange, ChallengePlayerStars and
    /// ChallengePlayerBestTimes, so it must be in range for all of them.
    /// </summary>
    [SerializeField] public int My_ID; //ID z tablicy
    [SerializeField] public bool ImDailyChallenge;
    [SerializeField] GameObject DailyTitle; //napis
    [SerializeField] Text RewardBonus;

    [SerializeField] Image trackIcon;
    [SerializeField] Text CarName;
    [SerializeField] Text TrackName;
    [SerializeField] Text ChallangeName;
    [SerializeField] Text RewardAmount;
    [SerializeField] Text YourRecordTime;
    [SerializeField] Text MyChallengeNR;

    [SerializeField] int starCount;
    [SerializeField] GameObject[] Stars;

    [SerializeField] Animator lockedWarningAnim;



    public bool IsUnlocked;


    int myTrackID;
    int myVariantID;
    [SerializeField] GameObject LockedPanel;
    [SerializeField] Image[] CarsImages;

    MainMenuController mainMenuController;

    private void Awake()
    {
        // GetComponentInParent searches this object and then its ancestors; if none has a
        // MainMenuController, Reload fails when it reads CarNames.
        mainMenuController = GetComponentInParent<MainMenuController>();
    }

    public void Reload()
    {
        #region daily challange
        if(ImDailyChallenge)
        {
            DailyTitle.SetActive(true);
            RewardBonus.gameObject.SetActive(true);
             // If the bonus were 100 and the currency "$", the text would read "+100$".
             RewardBonus.text = string.Format("+{0}{1}", LevelParameters.DailyChallengeBonus, LevelParameters.GameCurrency);
        }
        else
        {
            DailyTitle.SetActive(false);
            RewardBonus.gameObject.SetActive(false);
        }
        #endregion

        ChallangeName.text = SceneManagment.instance.Challange_RaceContionTab[My_ID].RaceName;
        // The challenge's My_Variant value is cast to int and used directly as the index into
        // GlobalTrackVariants.
        myTrackID = SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[My_ID].My_Variant].Track_ID;
        myVariantID = SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[My_ID].My_Variant].Variant_ID;
        // This uses LastSelectedChallangeIndex, and a line below overwrites it with this card's car,
        // so only the second value is shown.
        CarName.text = Assets.SimpleLocalization.LocalizationManager.Localize(mainMenuController.CarNames[SceneManagment.instance.Challange_RaceContionTab[LevelParameters.LastSelectedChallangeIndex].RequaredCar]);

        // Reload always hides the locked panel and marks the card unlocked, whatever the
        // challenge's progress.
        LockedPanel.SetActive(false);
        IsUnlocked = true;

        trackIcon.sprite = SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[My_ID].My_Variant].Layout;
        TrackName.text = SceneManagment.instance.GlobalTrackVariants[(int)SceneManagment.instance.Challange_RaceContionTab[My_ID].My_Variant].TrackName;
        
        // All car images are hidden, then only the one at the RequaredCar index is shown, so
        // CarsImages must be ordered by car index and must cover every car a challenge can
        // require.
        for (int i = 0; i < CarsImages.Length; i++)
        {
            CarsImages[i].gameObject.SetActive(false);
        }
        CarsImages[SceneManagment.instance.Challange_RaceContionTab[My_ID].RequaredCar].gameObject.SetActive(true);
        CarName.text = Assets.SimpleLocalization.LocalizationManager.Localize(mainMenuController.CarNames[SceneManagment.instance.Challange_RaceContionTab[My_ID].RequaredCar]);

        // The shown reward is MoneyToEarn3 passed through RepeatingMoneyDiscount together with
        // this challenge's podium count, followed by the currency text.
        RewardAmount.text = LevelParameters.RepeatingMoneyDiscount(SceneManagment.instance.Challange_RaceContionTab[My_ID].MoneyToEarn3, LevelParameters.PodiumsInChallange[My_ID]).ToString() + LevelParameters.GameCurrency;

        SetStars(LevelParameters.ChallengePlayerStars[My_ID]);

        YourRecordTime.text = mainMenuController.FloatToTime(LevelParameters.ChallengePlayerBestTimes[My_ID]);

        // My_ID is zero-based, so it is shown plus one: My_ID 0 in a table of 10 challenges shows
        // "1 / 10".
        MyChallengeNR.text = string.Format("{0} / {1}", My_ID+1, SceneManagment.instance.Challange_RaceContionTab.Length);
        
    }

    /// <summary>
    /// Stores the value and shows that many of the three stars; a value outside 0..3 matches no
    /// case, so only starCount changes and the stars keep their previous state. Stars needs at
    /// least three elements.
    /// </summary>
    public void SetStars(int value)
    {
        starCount = value;

        switch (value)
        {
            case 0:
                #region max possible 0
                Stars[0].SetActive(false);
                Stars[1].SetActive(false);
                Stars[2].SetActive(false);
                break;
            #endregion

            case 1:
                #region max possible 1
                Stars[0].SetActive(true);
                Stars[1].SetActive(false);
                Stars[2].SetActive(false);
                break;
            #endregion

            case 2:
                #region max possible 2
                Stars[0].SetActive(true);
                Stars[1].SetActive(true);
                Stars[2].SetActive(false);
                break;
            #endregion

            case 3:
                #region max possible 3
                Stars[0].SetActive(true);
                Stars[1].SetActive(true);
                Stars[2].SetActive(true);
                break;
            #endregion
        }
    }
}
