/*
 * Keeps one persistent, inspector-configured store of race data: track variants, race condition
 * tables for grand prix, challenge and quick races, localization keys for game modes, and bot car
 * lists for five categories. Awake keeps the first instance in the static field and destroys any
 * later duplicate, so other code reaches this data through that field. Nested serializable classes
 * describe one race, one quick race and one track variant entry.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Cinemachine;

public class SceneManagment : MonoBehaviour 
{
    public static SceneManagment instance;

    /// <summary>
    /// Starts with 21 slots, the same count as the members of VariantsEnum; values saved in the
    /// inspector replace this initializer.
    /// </summary>
    [SerializeField]
    [Header("Global track variants for all races")]
    public Variant[] GlobalTrackVariants = new Variant[21];

    [Header("GrandPrix scene settings")]
    [SerializeField]
    public RaceCondition[] GrandPrix_RaceContionTab = new RaceCondition[2];

    [SerializeField]
    [Header("Challange mode scene settings")]
    public RaceCondition[] Challange_RaceContionTab = new RaceCondition[2];

    [Header("QR mode scene settings")]
    [SerializeField]
    public QuickCondition[] Quick_RaceContionTab = new QuickCondition[2];

    
    /// <summary>
    /// These keys are only defaults in this order; a serialized list in the scene overrides them.
    /// </summary>
    [SerializeField]
    public string[] localizedGameModeTab = new string[]
    {
        "Cutscene.Lastmanstand",
        "Cutscene.TimeattackAlone",
        "Cutscene.Timeattack",
        "Cutscene.vs",
        "Cutscene.2vs2",
        "Cutscene.ghost"
    };

    [SerializeField]
    public string[] localizedGameModeDescription;

    [SerializeField] public int[] botCat1_Cars;
    [SerializeField] public int[] botCat2_Cars;
    [SerializeField] public int[] botCat3_Cars;
    [SerializeField] public int[] botCat4_Cars;
    [SerializeField] public int[] botCat5_Cars;


    /// <summary>
    /// A duplicate destroys its own object and returns before DontDestroyOnLoad, so only the first
    /// instance survives scene loads.
    /// </summary>
    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
            if (instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Besides plain settings, each race entry holds references to a scene canvas and a Cinemachine
    /// camera.
    /// </summary>
    [System.Serializable]
    public class RaceCondition
    {
        public string RaceName;
        public int Laps;
        public int Bots;
        public int[] BossCars;
        public LevelParameters.RaceModeEnum GameMode;
        public VariantsEnum My_Variant;
        public int CarToUnlock_ID;
        public int MoneyToEarn1;
        public int MoneyToEarn2;
        public int MoneyToEarn3;

        public int RaceToUnlock_ID;

        public int[] EnemyCarsNumbersTab;

        public float TimeforGold;
        public float TimeforSilver;
        public float TimeforBrown;
        public int RequaredCar;
        public GrandPrixWorldCanvasController canvas;
        public CinemachineVirtualCamera camera;
    }

    [System.Serializable]
    public class QuickCondition
    {
        public VariantsEnum My_Variant;
        public int[] EnemyCarsNumbersTab;
    }

    [System.Serializable]
    public class Variant
    {
        public int TrackSceneID;
        public int Track_ID;
        public string TrackName;
        public int SceneID;
        public int Variant_ID;
        public string Description;
        public string My_Name;
        public Sprite Postcard;
        public Sprite Layout;
        public GameObject LoadingScreen;
        public bool TurnOnHeadlights;

    }

    /// <summary>
    /// Unity stores enum fields such as My_Variant as their numbers, 0 for Beach_A through 20 for
    /// GYM, so reordering or inserting members changes what saved entries point to.
    /// </summary>
    public enum VariantsEnum
    {
        Beach_A,
        Beach_B,
        Marshland_A,
        Marshland_B,
        Green_A,
        Green_B,
        Kosmodrom_A,
        Kosmodrom_B,
        Fiords_A,
        Fiords_B,
        Spirala_A,
        Spirala_B,
        Undergrund_A,
        Undergrund_B,
        Port_A,
        Port_B,
        Lake_A,
        Lake_B,
        Mountain_A,
        Mountain_B,
        GYM
    }



    private void OnValidate()
    {
        
    }
}
