using Cinemachine;
using UnityEngine;

/// <summary>
/// The tuning of a menu car: the fitting of VisualTuningController, with the car's id and the
/// camera that shows each slot.
/// </summary>
public class VisualTuningController_Menu : VisualTuningController
{
    public int CarID;
    /// <summary>
    /// The camera that shows each slot.
    /// </summary>
    public CinemachineVirtualCamera[] TuningSlotsVcams;

    public void SetCamera(int slot)
    {
        for (int i = 0; i < TuningSlotsVcams.Length; i++)
        {
            TuningSlotsVcams[i].gameObject.SetActive(i == slot);
        }
    }
}
