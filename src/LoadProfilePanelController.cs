/*
 * Calls LoadButtonsText on Awake and each time the panel is enabled. The button and text arrays
 * are set in the Inspector.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadProfilePanelController : MonoBehaviour
{
    [SerializeField] UnityEngine.UI.Text[] buttonsTextTab;
    [SerializeField] public Button[] buttonsTab;

    public void LoadButtonsText()
    {
    }

    void Awake()
    {
        LoadButtonsText();
    }

    private void OnEnable()
    {
        LoadButtonsText();
    }
}
