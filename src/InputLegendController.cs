/*
 * Shows the on-screen input legend that matches LevelParameters.SelectedController and hides the
 * others. SetLegend runs on Awake, Start, OnEnable and OnBecameVisible, and on every
 * NP_OneFifthSecTick event, so the legend follows a controller change without any caller notifying
 * this component. The tick handler is attached in Start and detached in OnDestroy.
 */
using UnityEngine;

public class InputLegendController : MonoBehaviour
{

    [Header("InputLegend")]
    [SerializeField] GameObject XboxLegend;
    [SerializeField] GameObject KeyboardLegend;
    [SerializeField] GameObject PS4Legend;
    [SerializeField] GameObject SwitchLegend;
    [SerializeField] GameObject SwitchDoubleLegend;


    private void Awake()
    {
        SetLegend(LevelParameters.SelectedController);
    }

    // Start is called before the first frame update
    void Start()
    {
        SetLegend(LevelParameters.SelectedController);
        SGP.TickingMachine.NP_OneFifthSecTick += OneFifthSecUpdate;
    }

    private void OnDestroy()
    {
        // Detaching keeps the static tick event from calling into a destroyed component.
        SGP.TickingMachine.NP_OneFifthSecTick -= OneFifthSecUpdate;
    }
    private void OnEnable()
    {
        SetLegend(LevelParameters.SelectedController);
    }

    private void OnBecameVisible()
    {
        SetLegend(LevelParameters.SelectedController);
    }

    void OneFifthSecUpdate(float deltaTime)
    {
        SetLegend(LevelParameters.SelectedController);
    }

    /// <summary>
    /// At most one legend is active after each call. Each field is null-checked, so legends not
    /// assigned in the Inspector are skipped. Example: XboxLikePad activates XboxLegend and
    /// deactivates the other four.
    /// </summary>
    public void SetLegend(LevelParameters.SteeringControllerEnum controlerType)
    {
        switch (controlerType)
        {
            case LevelParameters.SteeringControllerEnum.Keyboard:

                if (XboxLegend)
                    XboxLegend.SetActive(false);
                if (PS4Legend)
                    PS4Legend.SetActive(false);
                if (KeyboardLegend)
                    KeyboardLegend.SetActive(true);
                if (SwitchLegend)
                    SwitchLegend.SetActive(false);
                if (SwitchDoubleLegend)
                    SwitchDoubleLegend.SetActive(false);
                break;
            case LevelParameters.SteeringControllerEnum.PS4LikePad:
                if (XboxLegend)
                    XboxLegend.SetActive(false);
                if (KeyboardLegend)
                    KeyboardLegend.SetActive(false);
                if (PS4Legend)
                    PS4Legend.SetActive(true);
                if (SwitchLegend)
                    SwitchLegend.SetActive(false);
                if (SwitchDoubleLegend)
                    SwitchDoubleLegend.SetActive(false);
                break;
            // A steering wheel reuses the PS4 legend.
            case LevelParameters.SteeringControllerEnum.SteeringWheel:
                if (XboxLegend)
                    XboxLegend.SetActive(false);
                if (KeyboardLegend)
                    KeyboardLegend.SetActive(false);
                if (PS4Legend)
                    PS4Legend.SetActive(true);
                if (SwitchLegend)
                    SwitchLegend.SetActive(false);
                if (SwitchDoubleLegend)
                    SwitchDoubleLegend.SetActive(false);
            
                break;
            case LevelParameters.SteeringControllerEnum.XboxLikePad:
                if (KeyboardLegend)
                    KeyboardLegend.SetActive(false);
                if (PS4Legend)
                    PS4Legend.SetActive(false);
                if (XboxLegend)
                    XboxLegend.SetActive(true);
                if (SwitchLegend)
                    SwitchLegend.SetActive(false);
                if (SwitchDoubleLegend)
                    SwitchDoubleLegend.SetActive(false);
                break;
            // Any other controller type shows SwitchDoubleLegend.
            default:
                if (KeyboardLegend)
                    KeyboardLegend.SetActive(false);
                if (PS4Legend)
                    PS4Legend.SetActive(false);
                if (XboxLegend)
                    XboxLegend.SetActive(false);
                if (SwitchLegend)
                    SwitchLegend.SetActive(false);
                if (SwitchDoubleLegend)
                    SwitchDoubleLegend.SetActive(true);
                break;
        }
    }
}
