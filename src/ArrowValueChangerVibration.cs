/*
 * Steps the vibration factor through the GameSettingsMenu on this object when left or right input
 * arrives for the vibration row, passing true for right and false for left. Update offers that row
 * to SelectedChecker only when lastMove has passed and the object is active in the hierarchy.
 */
using Rewired;
using UnityEngine;

public class ArrowValueChangerVibration : ArrowValueChanger
{
    [SerializeField] private GameObject VibrationVolumeGO;
    private GameSettingsMenu vibration;

    private void Awake()
    {
        vibration = GetComponent<GameSettingsMenu>();
        // Sets 4 possible players
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        if(GO == VibrationVolumeGO)
        {
            vibration.SetVibrationFactor(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if(GO == VibrationVolumeGO)
        {
            vibration.SetVibrationFactor(false);
        }
    }

    private void Update()
    {
        if (lastMove < Time.time && gameObject.activeInHierarchy)
        {
            SelectedChecker(VibrationVolumeGO);
        }
    }
}
