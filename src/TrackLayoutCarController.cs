/*
 * Matches car icons on a track layout to the bot count, in Start and again every frame. Icons from
 * index 1 up are hidden, then 1 to SelectedBotsNr − 1 are shown, so 4 bots light icons 1 to 3;
 * icon 0 is never touched.
 */
using UnityEngine;

public class TrackLayoutCarController : MonoBehaviour
{

    [SerializeField]
    Transform parent;

    [SerializeField]
    int currentCarIcons;

    [SerializeField]
    GameObject[] IconTab;


    private void Awake()
    {
        currentCarIcons = 0;
    }

    void Start()
    {
        for (int i = 1; i < IconTab.Length; i++)
        {           IconTab[i].SetActive(false);        }

        for (int i = 1; i < LevelParameters.SelectedBotsNr; i++)
        {
            IconTab[i].SetActive(true);
        }
    }

    
    void Update()
    {

        for (int i = 1; i < IconTab.Length; i++)
        {
            IconTab[i].SetActive(false);
        }

        for (int i = 1; i < LevelParameters.SelectedBotsNr; i++)
        {
            IconTab[i].SetActive(true);
        }
    }
}
