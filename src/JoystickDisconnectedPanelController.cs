/*
 * A panel that starts hidden and is shown by Show for one Rewired player ID. It hides itself on OK
 * or when that player presses Pause, and Update polls only while the panel is active.
 */
using UnityEngine;

public class JoystickDisconnectedPanelController : MonoBehaviour
{

    int myPlayerID;

    public void Awake()
    {
        this.gameObject.SetActive(false);
    }

    public void ButtonOk()
    {
        this.gameObject.SetActive(false);
    }

    public void Show(int ID)
    {
        myPlayerID = ID;
        this.gameObject.SetActive(true);
    }

    private void Update()
    {
        if (Rewired.ReInput.players.GetPlayer(myPlayerID).GetButtonDown("Pause"))
        {
            ButtonOk();
        }
    }
}
