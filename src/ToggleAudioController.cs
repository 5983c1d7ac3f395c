/*
 * Plays UI sounds for a toggle. OnSelect plays the focus sound, except on the first select after
 * the toggle becomes interactable. ButtonClicked plays the back or the accept sound depending on
 * isBackbutton.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Selectable))]
public class ToggleAudioController : MonoBehaviour, UnityEngine.EventSystems.ISelectHandler
{
    private UIAudioController AudioController;
    [SerializeField] private bool isBackbutton;
    /// <summary>
    /// Cleared by the first interactable select. Selecting while not interactable sets it again, so
    /// the next interactable select is silent too.
    /// </summary>
    private bool isFirstSelect_NoSound = true;
    private Toggle MyToggle;
    private void Awake()
    {
        MyToggle = GetComponent<Toggle>();
    }

    void Start()
    {
        AudioController = GetComponentInParent<UIAudioController>();
    }

    public void OnSelect(UnityEngine.EventSystems.BaseEventData eventData)
    {
        if (MyToggle.IsInteractable() == true)
        {
            if (isFirstSelect_NoSound == true)
            {
                isFirstSelect_NoSound = false;
                return;
            }
            
            
                AudioController.PlayOnceFocus();
            
        }
        else
        {
            isFirstSelect_NoSound = true;
        }
    }

    private void ButtonClicked(bool value)
    {
        if (isBackbutton == false)
        {
            AudioController.PlayOnceAccept();
        }
        else
        {
            AudioController.PlayOnceBack();
        }
    }
}
