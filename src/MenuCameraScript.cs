/*
 * Drives the garage car picker. Input from any of four Rewired players, read on each
 * TickingMachine tick, moves a wrapping browse position, which is mapped through CarGarageIndexes
 * to the car model and name that are shown. MoveToNumber shows only that car and fills the stats
 * panel from balance data and the player's owned tuning entry. It then either shows the stats and
 * records the selection for tuning, or hides them behind a lock icon. The chosen position is
 * stored per player in NearestRace_CarsTuningTab, SetDefault reads it back, and
 * LevelParameters.currentPlayer selects whose choice is used.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using Rewired;
using Assets.BalanceSystem;
using SGP;

public class MenuCameraScript : MonoBehaviour
{
    [SerializeField]
    public Transform[] carsTab;
    [SerializeField]
    public Transform[] carNamesTab;
    /// <summary>
    /// Maps each browse position to a car index for carsTab and carNamesTab; it needs an entry for
    /// every index of carsTab, because the wrap-around in MoveRight and MoveLeft uses
    /// carsTab.Length.
    /// </summary>
    [SerializeField]
    public int[] CarGarageIndexes;
    [SerializeField]
    public GameObject CountryLabelText;
    [SerializeField]
    public GameObject PowerLabelText;
    [SerializeField]
    public GameObject WeightLabelText;
    [SerializeField]
    public GameObject DriveLabelText;
    [SerializeField]
    public GameObject DistanceLabelText;
    [SerializeField]
    public GameObject RacesLabelText;
    [SerializeField]
    public GameObject PodiumsLabelText;
    [SerializeField]
    public GameObject VmaxLabelText;
    [SerializeField]
    public Text CountryText;
    [SerializeField]
    public Text PowerText;
    [SerializeField]
    public Text WeightText;
    [SerializeField]
    public Text DriveText;
    [SerializeField]
    public Text DistanceText;
    [SerializeField]
    public Text RacesText;
    [SerializeField]
    public Text PodiumsText;
    [SerializeField]
    public Text VmaxText;
    [SerializeField]
    public GameObject LockerIcon;
    [SerializeField]
    public GameObject LockedInDemo;
    [SerializeField]
    public Text CarIndex;
    /// <summary>
    /// Seconds between accepted left or right presses; lastMove holds the time from which input is
    /// accepted again.
    /// </summary>
    [SerializeField]
    protected float inputCooldownTime = 1;
    /// <summary>
    /// While true, InputTick ignores all input.
    /// </summary>
    public bool IsLockedByLoading;
    [SerializeField]
    private bool IsCarrier;

    /// <summary>
    /// Browse position, also used as the unlock and tuning index in MoveToNumber.
    /// </summary>
    public int CurrentCameraPosNr;

    protected float lastMove = 0;

    protected bool isMoving = false;

    private Vector3 currentCarPos;

    protected int inputCode;

    private Quaternion startRot;
    [SerializeField]
    private Vector3 Pivot;

    private MainMenuController menuController;
    private Player player;
    private Player player1;
    private Player player2;
    private Player player3;


    // Use this for initialization
    void Start()
    {
        isMoving = false;
        IsLockedByLoading = false;
    }

    void Awake()
    {
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
        // Needs an object named "___MenuCanvas" with a MainMenuController to exist when this
        // wakes; its AudioController and CarNames are used on every move.
        menuController = GameObject.Find("___MenuCanvas").GetComponent<MainMenuController>();
        CurrentCameraPosNr = 0;
        LevelParameters.currentPlayer = 0;
        SetDefault();
    }

    void OnDestroy()
    {
        TickingMachine.Tick -= InputTick;
    }

    void OnDisable()
    {
        TickingMachine.Tick -= InputTick;
    }

    /// <summary>
    /// Subscribing here and removing the handler in both OnDisable and OnDestroy keeps one handler
    /// per enable, and removing an absent handler does nothing. Each time the picker is shown, the
    /// position is reset to the stored choice of the current player.
    /// </summary>
    void OnEnable()
    {
        TickingMachine.Tick += InputTick;
        isMoving = false;
        CurrentCameraPosNr = 0;
        SetDefault();
    }

    public void CurrentCameraPosNr_ChangePing()
    {
        Debug.Log("CurrentCameraPosNr_ChangePing()");
    }

    /// <summary>
    /// Switches which player is choosing and jumps straight to that player's car; the value goes to
    /// MoveToNumber as a car index without passing through CarGarageIndexes, and also becomes the
    /// browse position.
    /// </summary>
    public void SwitchPlayersCarSelection(int newPlayerNr, int lastSelectedPlayerCar)
    {
        Debug.Log("NewPlayerCar " + lastSelectedPlayerCar);
        LevelParameters.currentPlayer = newPlayerNr;


        Debug.Log("LevelParameters.currentPlayer = " + LevelParameters.currentPlayer);
        CurrentCameraPosNr = lastSelectedPlayerCar;
        MoveToNumber(lastSelectedPlayerCar);
    }


    private void InputTick(float deltaTime)
    {

        if (IsLockedByLoading)
        {
            return;
        }
        float horizontalInput = player.GetAxisRaw("Camera_Horizontal");



        // Example with the default cooldown of 1: a press accepted at time 10.0 sets lastMove to
        // 11.0, so presses before then are ignored. Right is checked first, so a right and a left
        // press in the same tick only move right.
        if (lastMove < Time.time && this.gameObject.activeInHierarchy)
        {
            if (player.GetButtonDown("Horizontal") || player1.GetButtonDown("Horizontal")
                || player2.GetButtonDown("Horizontal") || player3.GetButtonDown("Horizontal"))
            {
                MoveRight();
                lastMove = Time.time + inputCooldownTime;
            }
            else if (player.GetNegativeButtonDown("Horizontal") || player1.GetNegativeButtonDown("Horizontal")
                || player2.GetNegativeButtonDown("Horizontal") || player3.GetNegativeButtonDown("Horizontal"))
            {
                MoveLeft();
                lastMove = Time.time + inputCooldownTime;
            }
            else
            {
                Pivot = currentCarPos;

            }
        }
    }



    public void MoveRight()
    {

        if (this.isActiveAndEnabled && !isMoving)
        {
            menuController.AudioController.PlayOnceFocus();
            // Wraps at the end: with five cars, position 4 goes to 0.
            if (CurrentCameraPosNr != carsTab.Length - 1)
            {
                CurrentCameraPosNr++;

            }
            else
            {
                CurrentCameraPosNr = 0;

            }
            // The browsing position is mapped through CarGarageIndexes, so the position and the
            // shown car index can differ; stats use the shown car, unlock state and tuning the
            // position.
            MoveToNumber(CarGarageIndexes[CurrentCameraPosNr]);
        }
    }

    public void MoveLeft()
    {

        if (this.isActiveAndEnabled && !isMoving)
        {
            menuController.AudioController.PlayOnceFocus();
            // Wraps at the start: position 0 goes to carsTab.Length - 1.
            if (CurrentCameraPosNr != 0)
            {
                CurrentCameraPosNr--;

            }
            else
            {
                CurrentCameraPosNr = carsTab.Length - 1;

            }
            MoveToNumber(CarGarageIndexes[CurrentCameraPosNr]);
        }
    }

    public void SetDefault()
    {
        // Reads the stored choice for LevelParameters.currentPlayer, so that value must be set
        // before this runs.
        CurrentCameraPosNr = LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab;
    }

    public void MoveToNumber(int Nr)
    {



        // The loop runs over carNamesTab.Length, so carsTab must be at least as long; every car
        // and name is hidden before the one at Nr is shown.
        for (int i = 0; i < carNamesTab.Length; i++)
        {
            carNamesTab[i].gameObject.SetActive(false);
            carsTab[i].gameObject.SetActive(false);
        }
        // Shows a one-based counter, e.g. Nr 2 with eight names gives "3/8".
        CarIndex.text = string.Format("{0}/{1}", Nr + 1, carNamesTab.Length);

        carNamesTab[Nr].gameObject.SetActive(true);
        carsTab[Nr].gameObject.SetActive(true);



        if (CountryText != null)
        {
            CountryText.text = LevelParameters.instance.CarStatsTab[Nr].Country;
            // Power is torque divided by 35 and rounded up, e.g. 350 gives "10KM" and 351 gives
            // "11KM".
            PowerText.text = Mathf.CeilToInt(BalanceManager.GetCarsBalanceFloatValue(menuController.CarNames[Nr], "torque") / 35).ToString() + "KM";
            WeightText.text = BalanceManager.GetCarsBalanceFloatValue(menuController.CarNames[Nr], "mass").ToString();
            DriveText.text = BalanceManager.GetCarsBalanceStringValue(menuController.CarNames[Nr], "driveType");
            // Kilometre distance is shown as stored; the mile distance is not rounded, while top
            // speed in mph is rounded to a whole number.
            if (LevelParameters.SelectedSpeedType == 0)
            {
                DistanceText.text = string.Format("{0}km", LevelParameters.PlayerOwned_CarsTuningTab(Nr).Distance);
                VmaxText.text = BalanceManager.GetCarsBalanceStringValue(menuController.CarNames[Nr], "topSpeed") + "km/h";
            }
            else
            {
                // Converts by dividing by 1.6, e.g. 160 km shows as "100mi" and 160 km/h as "100mph".
                DistanceText.text = string.Format("{0}mi", (LevelParameters.PlayerOwned_CarsTuningTab(Nr).Distance) / 1.6f);
                VmaxText.text = Mathf.RoundToInt(BalanceManager.GetCarsBalanceFloatValue(menuController.CarNames[Nr], "topSpeed") / 1.6f) + "mph";
            }
            RacesText.text = LevelParameters.PlayerOwned_CarsTuningTab(Nr).Races.ToString();
            PodiumsText.text = LevelParameters.PlayerOwned_CarsTuningTab(Nr).Podiums.ToString();

        }

        // When unlocked, the position is also written back as this player's stored choice, so
        // SetDefault returns to it later.
        if (LevelParameters.UnlockedCars[CurrentCameraPosNr])
        {
            CountryLabelText.SetActive(true);
            PowerLabelText.SetActive(true);
            WeightLabelText.SetActive(true);
            DriveLabelText.SetActive(true);
            DistanceLabelText.SetActive(true);
            RacesLabelText.SetActive(true);
            PodiumsLabelText.SetActive(true);
            VmaxLabelText.SetActive(true);
            VmaxText.gameObject.SetActive(true);
            CountryText.gameObject.SetActive(true);
            PowerText.gameObject.SetActive(true);
            WeightText.gameObject.SetActive(true);
            DriveText.gameObject.SetActive(true);
            DistanceText.gameObject.SetActive(true);
            RacesText.gameObject.SetActive(true);
            PodiumsText.gameObject.SetActive(true);
            menuController.SetCurrentCarForTuning(CurrentCameraPosNr);
            LockerIcon.SetActive(false);
            LockedInDemo.SetActive(false);

            LevelParameters.NearestRace_CarsTuningTab[LevelParameters.currentPlayer].CarPrefab = CurrentCameraPosNr;
        }
        else
        {
            CountryLabelText.SetActive(false);
            PowerLabelText.SetActive(false);
            WeightLabelText.SetActive(false);
            DriveLabelText.SetActive(false);
            DistanceLabelText.SetActive(false);
            RacesLabelText.SetActive(false);
            PodiumsLabelText.SetActive(false);
            VmaxLabelText.SetActive(false);
            VmaxText.gameObject.SetActive(false);
            CountryText.gameObject.SetActive(false);
            PowerText.gameObject.SetActive(false);
            WeightText.gameObject.SetActive(false);
            DriveText.gameObject.SetActive(false);
            DistanceText.gameObject.SetActive(false);
            RacesText.gameObject.SetActive(false);
            PodiumsText.gameObject.SetActive(false);
            LockerIcon.SetActive(true);

            // In the demo build the lock badge is hidden, and the method returns early, when any
            // Grand Prix from index 0 through MaxDemoGPIndex inclusive unlocks car Nr; otherwise
            // the badge is shown. Outside the demo it is always hidden.
            if (AchievementsManager.IsSTEAM_DEMO)
            {
                for (int i = 0; i <= AchievementsManager.MaxDemoGPIndex; i++)
                {
                    if (SceneManagment.instance.GrandPrix_RaceContionTab[i].CarToUnlock_ID == Nr)
                    {
                        LockedInDemo.SetActive(false);
                        return;
                    }
                }
                LockedInDemo.SetActive(true);
            }
            else
            {
                LockedInDemo.SetActive(false);
            }

        }

    }
}
