/*
 * Each frame, sets the Animator's IsSelected flag true only while this object is the EventSystem's
 * current selection and its Button is interactable, so a disabled button never shows as selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TrackLayoutAnimController : MonoBehaviour
{
    Button myButton;

    [SerializeField]
    Animator MyAnimator;

    private void Awake()
    {
        myButton = GetComponent<Button>();
    }

    void Update()
    {
        if(EventSystem.current.currentSelectedGameObject == gameObject && myButton.IsInteractable())
        {
            MyAnimator.SetBool("IsSelected", true);
        }
        else
        {
            MyAnimator.SetBool("IsSelected", false);
        }
    }
}
