/*
 * Cycles through the CamTab cameras on each CameraSwitch press by Rewired player 0, deactivating
 * them all and then activating the next one.
 */
using Rewired;
using UnityEngine;

public class CameraSwitherScript : MonoBehaviour
{
    [SerializeField]
    GameObject[] CamTab;
    int index = 0;
    Player player;
    void Start()
    {
        player = ReInput.players.GetPlayer(0);
    }

    void Update()
    {
        if (player.GetButtonDown("CameraSwitch"))
        {
            foreach (GameObject cam in CamTab)
            {
                cam.SetActive(false);
            }
            // The index wraps at the end, so with three cameras index 2 goes to 0. Because index
            // starts at 0, the first press activates CamTab[1].
            if (index < (CamTab.Length - 1))
            {
                index += 1;
            }
            else
            {
                index = 0;
            }
            CamTab[index].SetActive(true);
        }
    }
}
