using UnityEngine;

/// <summary>
/// The colour row of the tuning panel: one swatch per paint colour, in the cars' colour order,
/// of which the chosen one is shown.
/// </summary>
public class UI_Tuning_ColorSwitchPanel : MonoBehaviour
{
    public int currentColorIndex;
    [SerializeField] private GameObject[] colorSwatches;

    public void SetStartColor(int colorIndex)
    {
        currentColorIndex = colorIndex;
    }

    /// <summary>
    /// Moves by step colours, wrapping at either end; 0 only shows the current one.
    /// </summary>
    public void ShiftColor(int step)
    {
        currentColorIndex = (int)Mathf.Repeat(currentColorIndex + step, colorSwatches.Length);
        for (int i = 0; i < colorSwatches.Length; i++)
        {
            colorSwatches[i].SetActive(i == currentColorIndex);
        }
    }
}
