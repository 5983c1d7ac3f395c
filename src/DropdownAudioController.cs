/*
 * Plays UI sounds for a Selectable such as a dropdown: a focus sound when it is selected and an
 * accept or back sound on a pointer click. If it is the panel's FirstSelected, it skips its first
 * focus sound after each enable. It also keeps two inspector-visible flags: isDropdownSelected
 * follows select and deselect, and the non-pause tick refreshes isDropdownShowed from the child
 * count. The audio controller comes from the inspector or, failing that, from the nearest parent,
 * including inactive ones.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(Selectable))]
public class DropdownAudioController : MonoBehaviour, ISelectHandler, IPointerClickHandler, IDeselectHandler
{
    [SerializeField] UIAudioController AudioController;
    [SerializeField] bool isBackbutton;
    Selectable MyDropdown;
    PanelController MyPanelController;

    bool isFirstSelectedOnPanel;
    bool isFirstSelect_NoSound;

    [SerializeField] bool isDropdownShowed;
    [SerializeField] bool isDropdownSelected;

    private void Awake()
    {
        MyDropdown = GetComponent<Selectable>();
        // A parent PanelController must exist, since its FirstSelected is read here and in
        // OnEnable without a null check.
        MyPanelController = MyDropdown.GetComponentInParent<PanelController>();

        if (MyDropdown.gameObject == MyPanelController.FirstSelected)
        {
            isFirstSelectedOnPanel = true;
            isFirstSelect_NoSound = true;
        }
        else
        {
            isFirstSelectedOnPanel = false;
            isFirstSelect_NoSound = false;
        }

        if (!AudioController)
        {
            AudioController = GetComponentInParent<UIAudioController>(true);
        }
    }

    // Start is called before the first frame update
    private void Start()
    {
        SGP.TickingMachine.TickNonPause += TickNonPause;
        isDropdownShowed = false;
    }

    private void OnDestroy()
    {
        SGP.TickingMachine.TickNonPause -= TickNonPause;
    }

    private void TickNonPause(float DeltaTime)
    {
        if (!MyDropdown.interactable)
        {
            isFirstSelect_NoSound = true;
        }
        else
        {
            // Any child count other than three is taken to mean the list is shown; the flag is
            // only refreshed while the dropdown is interactable.
            if(MyDropdown.transform.childCount != 3)
            {
                isDropdownShowed = true;
            }
            else
            {
                isDropdownShowed = false;
            }
        }
        
    }

    /// <summary>
    /// Only pointer clicks reach this handler, so submitting by keyboard or gamepad plays no click
    /// sound from here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        ButtonClicked();
    }

    private void OnEnable()
    {
        if (MyDropdown.gameObject == MyPanelController.FirstSelected)
        {
            isFirstSelect_NoSound = true;
        }
        else
        {
            isFirstSelect_NoSound = false;
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        isDropdownSelected = false;
    }

    // EVENT TO PLAY THE SOUND
    public void OnSelect(BaseEventData eventData)
    {
        if (MyDropdown.interactable)
        {
            if (!isFirstSelectedOnPanel)
            {
                AudioController.PlayOnceFocus();
            }
            else
            {
                if (isFirstSelect_NoSound)
                {
                    isFirstSelect_NoSound = false;
                }
                else
                {
                    AudioController.PlayOnceFocus();
                }
            }
            // Set only on an interactable select; a non-interactable select sets the silent
            // first-select flag again instead.
            isDropdownSelected = true;
        }
        else
        {
            isFirstSelect_NoSound = true;
        }
    }

    private void ButtonClicked()
    {
        if (!isBackbutton)
        {
            AudioController.PlayOnceAccept();
        }
        else
        {
            AudioController.PlayOnceBack();
        }
    }
}
