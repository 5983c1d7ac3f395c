/*
 * Maps left and right input on the slot, part and color rows to the VisualTuningPanelController on
 * the same object, passing true for right and false for left. Update hands the three rows to
 * SelectedChecker only after lastMove has passed and while the object is active. Awake must run
 * first to resolve the controller and the four Rewired players.
 */
using Rewired;
using UnityEngine;

public class ArrowValueChangerTuningSlots : ArrowValueChanger
{
    [SerializeField] GameObject TuningPanelSlots;
    [SerializeField] GameObject TuningPanelParts;
    [SerializeField] GameObject TuningPanelColor;
    VisualTuningPanelController tuningPanel;

    private void Awake()
    {
        tuningPanel = GetComponent<VisualTuningPanelController>();
        // Sets 4 possible players
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        // These are separate ifs with no return, so every field that equals the given object fires
        // its change.
        if (GO == TuningPanelSlots)
        {
            tuningPanel.ButtonChangeSlot(true);
        }
        if(GO == TuningPanelParts)
        {
            tuningPanel.ButtonChangePart(true);
        }
        if (GO == TuningPanelColor)
        {
            tuningPanel.ButtonChangeColor(true);
        }
    }

    protected override void AxisLeft(GameObject GO)
    {
        if (GO == TuningPanelSlots)
        {
            tuningPanel.ButtonChangeSlot(false);
        }
        if (GO == TuningPanelParts)
        {
            tuningPanel.ButtonChangePart(false);
        }
        if(GO == TuningPanelColor)
        {
            tuningPanel.ButtonChangeColor(false);
        }
    }

    private void Update()
    {
        if (lastMove < Time.time && gameObject.activeInHierarchy)
        {
            SelectedChecker(TuningPanelParts);
            SelectedChecker(TuningPanelSlots);
            SelectedChecker(TuningPanelColor);
        }
    }
}
