/*
 * Plays UI sounds for a Button through the nearest parent UIAudioController: a focus sound when it
 * is selected and an accept or back sound when it is clicked. If this button is its panel's
 * FirstSelected, it skips its first focus sound after each enable. That works because
 * isFirstSelect_NoSound is set in Awake and OnEnable and used up by the next interactable select.
 * The flag is set again whenever the button is found non-interactable, by the non-pause tick or by
 * a select, so the first select after it becomes usable is also silent.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ButtonAudioController : MonoBehaviour, ISelectHandler
{
    UIAudioController AudioController;
    [SerializeField] bool isBackbutton;
    Button MyButton;
    PanelController MyPanelController;

    /// <summary>
    /// Set only in Awake; with no parent PanelController both flags stay false and every
    /// interactable select plays.
    /// </summary>
    bool isFirstSelectedOnPanel;
    bool isFirstSelect_NoSound;
    /// <summary>
    /// When set, clicks play nothing at all.
    /// </summary>
    [SerializeField] bool isClicked_NoSound;

    private void Awake()
    {
        MyButton = GetComponent<Button>();
        MyPanelController = MyButton.GetComponentInParent<PanelController>();
        AudioController = GetComponentInParent<UIAudioController>();

        if (MyPanelController == null)
        {
            return;
        }

        if (MyButton.gameObject == MyPanelController.FirstSelected)
        {
            isFirstSelectedOnPanel = true;
            isFirstSelect_NoSound = true;
        }
        else
        {
            isFirstSelectedOnPanel = false;
            isFirstSelect_NoSound = false;
        }
    }

    private void Start()
    {
        MyButton.onClick.AddListener(ButtonClicked);

        // Subscribed here and removed in OnDestroy, so the tick keeps running while the object is
        // disabled.
        SGP.TickingMachine.TickNonPause += TickNonPause;

        if (AudioController == null)
        {
            AudioController = GetComponentInParent<UIAudioController>();
        }
    }

    private void OnDestroy()
    {
        MyButton.onClick.RemoveListener(ButtonClicked);

        SGP.TickingMachine.TickNonPause -= TickNonPause;
    }

    private void TickNonPause(float DeltaTime)
    {
        if (!MyButton.IsInteractable())
        {
            isFirstSelect_NoSound = true;
        }
    }

    private void OnEnable()
    {
        if (AudioController == null)
        {
            AudioController = GetComponentInParent<UIAudioController>();
        }

        if (MyPanelController == null)
        {
            return;
        }

        if (MyButton.gameObject == MyPanelController.FirstSelected)
        {
            isFirstSelect_NoSound = true;
        }
        else
        {
            isFirstSelect_NoSound = false;
        }
    }

    // EVENT TO PLAY THE SOUND
    public void OnSelect(BaseEventData eventData)
    {
        if (MyButton.IsInteractable())
        {
            if (AudioController == null)
            {
                AudioController = GetComponentInParent<UIAudioController>();
            }

            if (!isFirstSelectedOnPanel)
            {
                AudioController.PlayOnceFocus();
            }
            else
            {
                // Example: the panel is enabled and the flag is true; the first select clears it
                // silently, and the second select plays the focus sound.
                if (isFirstSelect_NoSound)
                {
                    isFirstSelect_NoSound = false;
                }
                else
                {
                    AudioController.PlayOnceFocus();
                }
            }
        }
        else
        {
            isFirstSelect_NoSound = true;
        }
    }

    private void ButtonClicked()
    {
        if (!isClicked_NoSound)
        {
            if (AudioController == null)
            {
                AudioController = GetComponentInParent<UIAudioController>();
            }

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
}
