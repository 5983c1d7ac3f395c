/*
 * Drives one race card in the grand prix selection. Reload reads the entry at My_ID in
 * SceneManagment.instance.GrandPrix_RaceContionTab and sets the name, lock state, reward icons,
 * stars and position label. Unlock and star animations are requested through PingUnlockedAnim and
 * PingStarsAnim. When the card is inactive, a request is kept in a flag and fired later by
 * PingVisible, which OnEnable calls. The demo check at the end of Reload can override the unlock
 * result.
 */
using UnityEngine;
using UnityEngine.UI;

public class GrandPrixWorldCanvasController : MonoBehaviour
{
    [SerializeField] public GameObject LockedPanel;
    [SerializeField] private GameObject SecretCarIcon;
    [SerializeField] private GameObject SecretTrackIcon;
    [SerializeField] private GameObject trackcarBG;

    [SerializeField] private GameObject[] Stars;
    [SerializeField] private GameObject[] StarsShadows;
    /// <summary>
    /// Star count last shown; SetStars compares against it to decide whether the stars animation is
    /// due.
    /// </summary>
    [SerializeField] private int starCount;

    [SerializeField] public int My_ID;

    [SerializeField] private Text MyGPRaceNR;
    [SerializeField] private Text TextName;

    [SerializeField] private Animator lockedWarningAnim;
    [SerializeField] private Animator unlockingStatesAnim;

    private int myTrackID;
    private int myVariantID;

    /// <summary>
    /// OnEnable copies this into the animator's IsUnlocked bool. Reload sets it but does not touch
    /// the animator, so a card reloaded while active shows the new state only after its next
    /// enable.
    /// </summary>
    public bool IsUnlocked;

    /// <summary>
    /// Pending animation requests, set while the card is inactive or when the star count changes,
    /// and cleared once PingVisible fires them.
    /// </summary>
    public bool pingUnlockedWhenVisible;
    public bool pingStarsWhenVisible;

    [SerializeField] private GameObject LockedInDemoPanel;

    public void PingUnlockedAnim()
    {
        Debug.Log("PingUnlockedAnim() On MyID = " + My_ID);

        // While the card is inactive, the trigger is deferred through the flag and fired from
        // OnEnable.
        if (gameObject.activeInHierarchy)
        {
            unlockingStatesAnim.SetTrigger("FreshUnlocked");
        }
        else
        {
            pingUnlockedWhenVisible = true;
        }
    }

    public void PingStarsAnim()
    {
        if (gameObject.activeInHierarchy)
        {
            unlockingStatesAnim.SetTrigger("FreshStars");
        }
        else
        {
            pingStarsWhenVisible = true;
        }
    }


    private void OnEnable()
    {
        // The bool is set before the Start trigger, and any deferred triggers are fired after it.
        unlockingStatesAnim.SetBool("IsUnlocked", IsUnlocked);
        unlockingStatesAnim.SetTrigger("Start");
        PingVisible();
    }


    public void PingVisible()
    {
        if (pingUnlockedWhenVisible)
        {
            unlockingStatesAnim.SetTrigger("FreshUnlocked");
            pingUnlockedWhenVisible = false;
        }

        if (pingStarsWhenVisible)
        {
            unlockingStatesAnim.SetTrigger("FreshStars");
            pingStarsWhenVisible = false;
        }
    }

    public void Reload()
    {
        TextName.text = SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].RaceName;

        myVariantID = (int)SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].My_Variant;

        // The unlock state comes from the data of this race's variant; the demo check below can
        // still force the card to locked.
        switch (LevelParameters.VariantsData(myVariantID).Unlocked(myVariantID))
        {
            case true:
                LockedPanel.SetActive(false);
                IsUnlocked = true;
                break;
            case false:
                LockedPanel.SetActive(true);
                IsUnlocked = false;
                break;
        }

        // -1 means this race unlocks no other race. unlockedRaceVariant stays at -1 in that case,
        // and it is only used when the race ID is not -1.
        int raceToUnlock = SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].RaceToUnlock_ID;
        int unlockedRaceVariant;
        if (raceToUnlock == -1)
        {
            unlockedRaceVariant = -1;
        }
        else
        {
            unlockedRaceVariant = (int)SceneManagment.instance.GrandPrix_RaceContionTab[raceToUnlock].My_Variant;
        }
        // A reward icon shows only while its reward can still be won: the id must not be -1 and
        // the target must still be locked. Because && short-circuits, UnlockedCars and
        // VariantsData are never queried with -1.
        SetRewandIcon(
              (SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].CarToUnlock_ID != -1 && !LevelParameters.UnlockedCars[SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].CarToUnlock_ID]),
              (SceneManagment.instance.GrandPrix_RaceContionTab[My_ID].RaceToUnlock_ID != -1 && !LevelParameters.VariantsData(unlockedRaceVariant).Unlocked(unlockedRaceVariant)));

        // SetStars may only set the stars-pending flag here; the animation plays on the next
        // PingVisible, not at once.
        SetStars(LevelParameters.VariantsData(myVariantID).CurrentStarsInGP);


        // My_ID is zero-based, so entry 2 of 8 reads "3 / 8".
        MyGPRaceNR.text = (My_ID + 1) + " / " + SceneManagment.instance.GrandPrix_RaceContionTab.Length;

        // This runs after the unlock check, so in the demo every race past MaxDemoGPIndex shows as
        // locked whatever the player's progress.
        if (AchievementsManager.IsSTEAM_DEMO && My_ID > AchievementsManager.MaxDemoGPIndex)
        {
            LockedInDemoPanel.SetActive(true);
            LockedPanel.SetActive(true);
            IsUnlocked = false;
        }
        else
        {
            LockedInDemoPanel.SetActive(false);
        }
    }

    /// <summary>
    /// A changed count, up or down, marks the stars animation as pending rather than playing it.
    /// Values outside 0–3 are stored but leave the stars as they were. Stars needs at least three
    /// entries.
    /// </summary>
    public void SetStars(int value)
    {
        if (starCount != value)
        {
            pingStarsWhenVisible = true;
        }

        starCount = value;

        switch (value)
        {
            case 0:
                Stars[0].SetActive(false);
                Stars[1].SetActive(false);
                Stars[2].SetActive(false);
                break;
            case 1:
                Stars[0].SetActive(true);
                Stars[1].SetActive(false);
                Stars[2].SetActive(false);
                break;
            case 2:
                Stars[0].SetActive(true);
                Stars[1].SetActive(true);
                Stars[2].SetActive(false);
                break;
            case 3:
                Stars[0].SetActive(true);
                Stars[1].SetActive(true);
                Stars[2].SetActive(true);
                break;
            default:

                break;
        }
    }

    /// <summary>
    /// The shared background shows whenever either icon does; the two ifs cover both cases.
    /// </summary>
    public void SetRewandIcon(bool Car, bool Race)
    {
        if (Car || Race)
        {
            trackcarBG.SetActive(true);
        }
        if (!Car && !Race)
        {
            trackcarBG.SetActive(false);
        }

        SecretCarIcon.SetActive(Car);
        SecretTrackIcon.SetActive(Race);
    }

    /// <summary>
    /// Plays the locked warning; unlike the ping methods, it does not check whether the card is
    /// active.
    /// </summary>
    public void FlashLocked()
    {
        lockedWarningAnim.SetTrigger("PlayAnim");
    }
}
