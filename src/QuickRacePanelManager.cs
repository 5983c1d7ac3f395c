/*
 * Fills the quick race summary in the main menu: race mode text and icon, bot and player counts,
 * difficulty, and track details. Each player has a CarsCard with its own render camera that shows
 * a spawned copy of the chosen car with its tuning. Cards and cameras are hidden when the panel is
 * created or disabled, and SetPlayersOnCarsCard shows only as many as there are players.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

public class QuickRacePanelManager : MonoBehaviour
{
    #region variables

    /// <summary>
    /// Serializable so each card's references are set in the inspector as part of playersCarsCards.
    /// </summary>
    [Serializable]
    public class CarsCard
    {
        public GameObject panel;
        public Text carNameText;
        public Camera renderCam;
        public GameObject selectedCarCopy;
        public Transform position;
        /// <summary>
        /// Car shown on the card; -1 means none yet, so the first FillCarCard with a real ID always
        /// spawns a model.
        /// </summary>
        public int carID=-1;
        public VisualTuningController_Menu carTuning;
    }
    #endregion

    [SerializeField]
    Text raceModeText;
    [SerializeField]
    GameObject[] raceModeIconTab;
    [SerializeField]
    Text botsNumberText;
    [SerializeField]
    Text playersNumberText;
    [SerializeField]
    Text difficultyLevelText;

    [SerializeField]
    CarsCard[] playersCarsCards;

    [SerializeField]
    Image trackIcon;

    [SerializeField]
    Text trackNameText;
    [SerializeField]
    Text lapsNumberText;
    [SerializeField]
    Text variantNameText;

    [SerializeField]
    MainMenuController mainMenu;

    private void Awake()
    {
        for (int i = 0; i < playersCarsCards.Length; i++)
        {
            playersCarsCards[i].panel.SetActive(false) ;
            // Render cameras are disabled along with hidden cards so unseen cards do not render.
            playersCarsCards[i].renderCam.enabled = false;
        }
    }
    private void OnDisable()
    {
        for (int i = 0; i < playersCarsCards.Length; i++)
        {
            playersCarsCards[i].panel.SetActive(false);
            // Unlike Awake, the camera is null-checked here before it is disabled.
            if (playersCarsCards[i].renderCam != null)
            {
                playersCarsCards[i].renderCam.enabled = false;
            }
        }
    }

    public void FillRaceCard(int racemodeID, string racemodeName, int bots, int players, string difficulty)
    {
        raceModeText.text = racemodeName;

        for (int i = 0; i < raceModeIconTab.Length; i++)
        {
            raceModeIconTab[i].SetActive(false);
        }

        // Hides every mode icon and then shows only the icon at racemodeID.
        raceModeIconTab[racemodeID].SetActive(true);

        botsNumberText.text = bots.ToString();
        playersNumberText.text = players.ToString();
        difficultyLevelText.text = difficulty;
    }

    public void SetPlayersOnCarsCard(int players)
    {
        for (int i = 0; i < playersCarsCards.Length; i++)
        {
            playersCarsCards[i].panel.SetActive(false);
            playersCarsCards[i].renderCam.enabled = false;
        }
        // Example, players = 2: all cards are hidden first, then cards 0 and 1 and their cameras
        // are enabled.
        for (int i = 0; i < players; i++)
        {
            playersCarsCards[i].panel.SetActive(true);
            playersCarsCards[i].renderCam.enabled = true;
        }
    }

    public void FillCarCard(int player, int carID, string carName, int[] newElements, int[] newColors)
    {

        // The model is replaced only when the car changes; a repeat call with the same carID only
        // reapplies tuning below.
        if (playersCarsCards[player].carID != carID)
        {
            playersCarsCards[player].carID = carID;
            playersCarsCards[player].carNameText.text = carName;
            playersCarsCards[player].panel.SetActive(true);

            if (playersCarsCards[player].selectedCarCopy != null)
            {
                Destroy(playersCarsCards[player].selectedCarCopy);
            }
            // The prefab at index carID in mainMenu.menuCarsPrefabsTab is spawned under the card's
            // position and reset to zero local position and rotation.
            playersCarsCards[player].selectedCarCopy = Instantiate(mainMenu.menuCarsPrefabsTab[carID], playersCarsCards[player].position);
            playersCarsCards[player].selectedCarCopy.transform.localPosition = new Vector3(0, 0, 0);
            playersCarsCards[player].selectedCarCopy.transform.localRotation = Quaternion.Euler(0,0,0);

            playersCarsCards[player].carTuning = playersCarsCards[player].selectedCarCopy.GetComponentInChildren<VisualTuningController_Menu>(true);

            // The card's camera takes the pose of the car's first tuning slot camera, so framing
            // comes from the car prefab.
            playersCarsCards[player].renderCam.transform.position = playersCarsCards[player].carTuning.TuningSlotsVcams[0].transform.position;
            playersCarsCards[player].renderCam.transform.rotation = playersCarsCards[player].carTuning.TuningSlotsVcams[0].transform.rotation;
        }
        // Runs on every call, so element and colour changes show without respawning the car.
        playersCarsCards[player].carTuning.SetFullTuningOnCar(newElements, newColors);
    }

    public void FillTrackCard(int trackID, string trackName, string variantName, int laps, Sprite layout)
    {
        // trackID is not used; the card shows only the passed sprite and texts.
        trackIcon.sprite = layout;
        trackNameText.text = trackName;
        lapsNumberText.text = laps.ToString();
        variantNameText.text = variantName;
    }
}
