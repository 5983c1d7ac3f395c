/*
 * Maps left and right presses on the master and music volume entries to the MenuAudioSettings on
 * the same object, passing true for right and false for left. Update offers both entries to the
 * base check every frame while the object is active in the hierarchy.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class ArrowValueChangerAudioVolume : ArrowValueChanger
{
    // Panels
    [SerializeField]
    GameObject MasterVolumeGO;
    [SerializeField]
    GameObject MusicVolumeGO;

    // Scripts
    MenuAudioSettings audioSettings;

    /// <summary>
    /// Caches the sibling settings component and Rewired players 0 to 3 for the base polling.
    /// </summary>
    void Awake()
    {
        audioSettings = GetComponent<MenuAudioSettings>();
        player = Rewired.ReInput.players.GetPlayer(0);
        player1 = Rewired.ReInput.players.GetPlayer(1);
        player2 = Rewired.ReInput.players.GetPlayer(2);
        player3 = Rewired.ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if(GO == MasterVolumeGO)
        {
            audioSettings.SetMasterVolume(true);
        }

        if (GO == MusicVolumeGO)
        {
            audioSettings.SetSoundtrackVolume(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == MasterVolumeGO)
        {
            audioSettings.SetMasterVolume(false);
        }

        if (GO == MusicVolumeGO)
        {
            audioSettings.SetSoundtrackVolume(false);
        }
    }

    void Update()
    {
        if (lastMove < Time.time)
        {
            if (gameObject.activeInHierarchy)
            {
                // Only the selected entry can react. Once it accepts a press, lastMove moves
                // forward and the second call finds the cooldown running.
                SelectedChecker(MasterVolumeGO);
                SelectedChecker(MusicVolumeGO);
            }
        }
    }
}
