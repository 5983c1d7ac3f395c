/*
 * Moves menu focus past a Selectable that holds the selection while it is not interactable or not
 * active. It follows the Selectable's explicit navigation links in the direction player 0 pushes.
 * Update checks at most once every 0.25 s while this object is selected, and CheckSelect picks the
 * neighbour. DelaySelect, or the immediate fallback, hands that neighbour to
 * MainMenuController.SetButtonSelected.
 */
using System.Collections;
using System.Collections.Generic;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SkipNonInteractable : MonoBehaviour
{
    private Selectable m_Selectable;
    
    /// <summary>
    /// Seconds between checks while this object is selected.
    /// </summary>
    private float inputCooldownTime = 0.25f;

    private MainMenuController mainMenu;

    /// <summary>
    /// Only player 0's input is read.
    /// </summary>
    private Rewired.Player player;

    private GameObject GO;

    private float lastMove;

    void Awake()
    {
        m_Selectable = GetComponent<Selectable>();
        mainMenu = GetComponentInParent<MainMenuController>();

        player = ReInput.players.GetPlayer(0);
        GO = gameObject;
    }
    
    void Update()
	{
        if ((lastMove < Time.time) && EventSystem.current.currentSelectedGameObject == GO)
        {
            lastMove = Time.time + inputCooldownTime;
            CheckSelect();
        }
    }
	
	public void CheckSelect()
	{
		// Nothing happens while the Selectable is usable. Horizontal moves react to button-down
		// events, while vertical moves react to the axis passing 0.5 either way, so a held
		// vertical stick also counts.
		if(m_Selectable.interactable == false || !GO.activeInHierarchy)
		{
			if (player.GetButtonDown("Horizontal"))
			{
                if(m_Selectable.navigation.selectOnRight != null)
				{
                    // The neighbour in the pressed direction is selected at the end of the frame,
                    // and only if it is active and interactable by then.
                    StartCoroutine(DelaySelect(m_Selectable.navigation.selectOnRight));
                }
                else if (m_Selectable.navigation.selectOnLeft != null)
                {
                    // With no neighbour in the pressed direction, the selection jumps to the
                    // opposite neighbour, if there is one.
                    mainMenu.SetButtonSelected(m_Selectable.navigation.selectOnLeft.gameObject);
                }
            }
			else if (player.GetNegativeButtonDown("Horizontal")) 
			{
                if(m_Selectable.navigation.selectOnLeft != null)
				{
                    StartCoroutine(DelaySelect(m_Selectable.navigation.selectOnLeft));
                }
                else if (m_Selectable.navigation.selectOnRight != null)
                {
                    // The fallback selects at once, without the active and interactable checks
                    // that DelaySelect makes.
                    mainMenu.SetButtonSelected(m_Selectable.navigation.selectOnRight.gameObject);
                }
            }
            else if (player.GetAxis("Vertical") > 0.5f)
            {
                if (m_Selectable.navigation.selectOnUp != null)
                {
                    StartCoroutine(DelaySelect(m_Selectable.navigation.selectOnUp));
                }
                else if (m_Selectable.navigation.selectOnDown != null)
                {
                    mainMenu.SetButtonSelected(m_Selectable.navigation.selectOnDown.gameObject);
                }
            }
            else if (player.GetAxis("Vertical") < -0.5f)
            {
                if (m_Selectable.navigation.selectOnDown != null)
                {
                    StartCoroutine(DelaySelect(m_Selectable.navigation.selectOnDown));
                }
                else if (m_Selectable.navigation.selectOnUp != null)
                {
                    mainMenu.SetButtonSelected(m_Selectable.navigation.selectOnUp.gameObject);
                }
            }
        }
	}

    /// <summary>
    /// Waits for the end of the frame, then re-checks that the target exists, is active and is
    /// interactable before selecting it. If any check fails, the selection is left alone.
    /// </summary>
    IEnumerator DelaySelect(Selectable select)
    {
        yield return new WaitForEndOfFrame();
        if(select != null &&  select.gameObject.activeInHierarchy && select.interactable)
            mainMenu.SetButtonSelected(select.gameObject);
    }
}
