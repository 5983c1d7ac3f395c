using System;
using UnityEngine;

/// <summary>
/// The tuning fitted on a car. Each slot holds parts of which one is fitted (a part index per
/// slot, as PlayerCarInfo.TuningElements stores it) and a paint colour (a colour index per slot,
/// as ElementsColor stores it). Slot 0 is the bodywork: all its parts are always fitted and
/// painted alike. On a wheel slot the parts come in pairs (part and part + 1), fitted together.
/// The race car gets its seat's tuning from CarSeter; the menu car is VisualTuningController_Menu.
/// </summary>
public class VisualTuningController : MonoBehaviour
{
    [Serializable]
    public class TuningSlot
    {
        public GameObject[] Parts;
        public string[] PartsNames;
        public int[] PartsPrice;
        public bool[] CanColor;
        public int CurrentColorID;
    }

    public TuningSlot[] TuningSlots;
    public bool[] ImAWheel;
    /// <summary>
    /// The paint of each colour index.
    /// </summary>
    [SerializeField] private Color[] Colors;

    public void SetFullTuningOnCar(int[] parts, int[] colors)
    {
        for (int part = 0; part < TuningSlots[0].Parts.Length; part++)
        {
            SetElementOnCar(0, part, colors[0]);
        }
        for (int slot = 1; slot < TuningSlots.Length; slot++)
        {
            SetElementOnCar(slot, parts[slot], colors[slot]);
        }
    }

    /// <summary>
    /// Fits the part (on a wheel slot with its pair) in place of the slot's others and paints what
    /// can be painted. On the bodywork it fits and paints only that part.
    /// </summary>
    public void SetElementOnCar(int slot, int part, int color)
    {
        TuningSlot tuningSlot = TuningSlots[slot];
        if (slot == 0)
        {
            Fit(tuningSlot.Parts[part], true);
            Paint(tuningSlot, part, color);
        }
        else
        {
            int first = ImAWheel[slot] ? part - part % 2 : part;
            for (int i = 0; i < tuningSlot.Parts.Length; i++)
            {
                bool fitted = i == first || (ImAWheel[slot] && i == first + 1);
                Fit(tuningSlot.Parts[i], fitted);
                if (fitted)
                {
                    Paint(tuningSlot, i, color);
                }
            }
        }
        tuningSlot.CurrentColorID = color;
    }

    public void SwitchOffAll()
    {
        for (int slot = 0; slot < TuningSlots.Length; slot++)
        {
            for (int i = 0; i < TuningSlots[slot].Parts.Length; i++)
            {
                Fit(TuningSlots[slot].Parts[i], false);
            }
        }
    }

    private void Paint(TuningSlot tuningSlot, int part, int color)
    {
        if (tuningSlot.CanColor[part] && tuningSlot.Parts[part] != null)
        {
            Renderer[] renderers = tuningSlot.Parts[part].GetComponentsInChildren<Renderer>(true);
            for (int i = 0; i < renderers.Length; i++)
            {
                renderers[i].material.SetColor("_Color", Colors[color]);
            }
        }
    }

    // A slot may leave a part empty (no part fitted).
    private void Fit(GameObject part, bool value)
    {
        if (part != null)
        {
            part.SetActive(value);
        }
    }
}
