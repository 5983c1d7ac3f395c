/*
 * Keeps an open Dropdown's list scrolled to the item the EventSystem has selected, and tells the
 * parent pause or main menu controller whether any dropdown list is open. The work runs on the
 * non-pause tick, which is subscribed only while the object is enabled. Disabling unsubscribes,
 * hides the list and clears IsOpen. Player 0's Cancel button also hides the list.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Rewired;


public class DropdownAutoScroll : MonoBehaviour
{
    [Tooltip("Assign to the dropdown that should automatically scroll according to the currently selected item.")]
    private Dropdown dropdown;
    private Transform myTransform;
    private Scrollbar scrollbar;
    public GameObject scrollbarGameObject;
    bool IsOpen;

    PauseMenuController pauseMenuController;
    MainMenuController mainMenuController;
    private Player player;

    private void Awake()
    {
        dropdown = GetComponent<Dropdown>();
        myTransform = transform;
        IsOpen = false;
        pauseMenuController = GetComponentInParent<PauseMenuController>();
        mainMenuController = GetComponentInParent<MainMenuController>();

        player = ReInput.players.GetPlayer(0);
    }

    private void OnEnable()
    {
        SGP.TickingMachine.TickNonPause += NoPauseTick;
    }

    private void OnDisable()
    {
        SGP.TickingMachine.TickNonPause -= NoPauseTick;

        dropdown.Hide();
        IsOpen = false;
    }

    private void NoPauseTick(float deltaTime)
    {
        if (player.GetButtonDown("Cancel"))
        {
            dropdown.Hide();
        }
        // Runs when focus has moved off the dropdown itself, such as onto an item of its open
        // list.
        if (EventSystem.current.currentSelectedGameObject != dropdown.gameObject)
        {


            GameObject selected = EventSystem.current.currentSelectedGameObject;
            if (selected != null && selected.transform.IsChildOf(myTransform))
            {
                // Looked up by global name on each tick, so the first active object named
                // Scrollbar in the scene is the one used.
                scrollbarGameObject = GameObject.Find("Scrollbar");
                if (scrollbarGameObject != null)
                {
                    scrollbar = scrollbarGameObject.GetComponent<Scrollbar>();

                    if (EventSystem.current.currentSelectedGameObject.name.StartsWith("Item "))
                    {
                        // find out the index in its parent (the content of the scroll rect)
                        Transform parent = selected.transform.parent;
                        int childCount = parent.childCount;
                        int i;

                        // Linear search for the selected item's index among its siblings.
                        for (i = 0; i < childCount; i++)
                        {
                            if (parent.GetChild(i).gameObject == selected)
                            {
                                break;
                            }
                        }
                        // set the scrollbar value accordingley
                        if (childCount > 1 && scrollbarGameObject.activeInHierarchy)
                        {
                            if (scrollbar.direction == Scrollbar.Direction.TopToBottom)
                            {
                                scrollbar.value = (float)i / (childCount - 1);
                            }
                            else
                            {
                                scrollbar.value = 1 - ((float)i / (childCount - 1));
                            }
                        }
                    }
                }
            }
        }

        // IsOpen is true when any active object named Dropdown List exists anywhere, so it
        // reflects every open dropdown, not just this one, and each instance under the menu writes
        // the same answer.
        if(pauseMenuController != null)
        {
            if (GameObject.Find("Dropdown List") != null)
            {
                IsOpen = true;
            }
            else
            {
                IsOpen = false;
            }

            pauseMenuController.IsSomeDropdownOpen = IsOpen;
        }

        if (mainMenuController != null)
        {
            if (GameObject.Find("Dropdown List") != null)
            {
                IsOpen = true;
            }
            else
            {
                IsOpen = false;
            }

            mainMenuController.IsSomeDropdownOpen = IsOpen;
        }


    }
}
