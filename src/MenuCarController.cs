/*
 * Controls one garage car slot: it shows either the menu car or its cloth cover, records which one
 * in IsActive, and can switch off all of the slot's lights.
 */
using UnityEngine;

public class MenuCarController : MonoBehaviour
{
    public bool IsActive;

    [SerializeField]
    private GameObject[] GaragePlaceLights;
    [SerializeField]
    private GameObject clothCover;
    [SerializeField]
    private GameObject menuCar;

    public VisualTuningController_Menu VisualTuning;

    /// <summary>
    /// Runs in the editor when the component is loaded or changed, and finds the tuning controller
    /// among the children, inactive ones included.
    /// </summary>
    private void OnValidate()
    {
        VisualTuning = GetComponentInChildren<VisualTuningController_Menu>(true);
    }
    public void SetBoxEmptyForCarriere()
    {
        for (int i = 0; i < GaragePlaceLights.Length; i++)
        {
            GaragePlaceLights[i].SetActive(false);
        }
    }

    public void SetMenuCarUncovered(bool setOn)
    {
        if (setOn)
        {
            if (menuCar)
            {
                menuCar.SetActive(true);
            }

            if (clothCover)
            {
                clothCover.SetActive(false);
            }
        }
        else
        {
            if (menuCar)
            {
                menuCar.SetActive(false);
            }

            if (clothCover)
            {
                clothCover.SetActive(true);
            }
        }

        IsActive = setOn;
    }
}
