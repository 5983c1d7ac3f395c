/*
 * Makes mouse hover select the hovered interactable button through the EventSystem, so mouse,
 * keyboard and gamepad share one highlight; losing selection also sends a pointer-exit to drop the
 * hover visual.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class MenuButtonsMouseNavigation : MonoBehaviour, IPointerEnterHandler, IDeselectHandler
{
    private Selectable m_Selectable;

    void Awake()
    {
        m_Selectable = GetComponent<Selectable>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!EventSystem.current.alreadySelecting && m_Selectable.interactable)
        {
            // Clearing first makes reselecting the same object still fire its select events.
            EventSystem.current.SetSelectedGameObject(null);
            EventSystem.current.SetSelectedGameObject(this.gameObject);
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        GetComponent<Selectable>().OnPointerExit(null);
    }
}
