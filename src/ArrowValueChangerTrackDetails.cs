/*
 * Routes left and right input on the track details panel to the TrackDetailsPanelController,
 * passing true for right and false for left to the change method of whichever of the seven
 * serialized rows matches the given object. Every change it makes stamps lastMove with a cooldown.
 * Update only calls SelectedChecker on the rows once Time.time has passed that stamp and the
 * object is active in the hierarchy. Awake must run first, since it resolves the panel controller,
 * the laps and AI opponent buttons, and the four Rewired players.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ArrowValueChangerTrackDetails : ArrowValueChanger
{
    /// <summary>
    /// Row objects; any left unassigned are skipped by the null checks in both handlers.
    /// </summary>
    [SerializeField] GameObject LapsGO;
    [SerializeField] GameObject PlayersGO;
    [SerializeField] GameObject AIOponentsGO;
    [SerializeField] GameObject DificultyGO;
    [SerializeField] GameObject RacemodeIconsGO;
    [SerializeField] GameObject TrackIconsGO;
    [SerializeField] GameObject VariantIconsGO;
    [SerializeField] TrackDetailsPanelController trackDetails;
    private Button LapsButton;
    private Button AIOponentsButton;

    private void Awake()
    {
        // Replaces any inspector value with the first TrackDetailsPanelController on this object
        // or its children.
        trackDetails = GetComponentInChildren<TrackDetailsPanelController>();
        // Buttons are cached only for the two rows whose changes depend on interactable state.
        if(LapsGO != null)
        {
            LapsButton = LapsGO.GetComponent<Button>();
        }
        if (AIOponentsGO != null)
        {
            AIOponentsButton = AIOponentsGO.GetComponent<Button>();
        }
        // Sets 4 possible players
        player = ReInput.players.GetPlayer(0);
        player1 = ReInput.players.GetPlayer(1);
        player2 = ReInput.players.GetPlayer(2);
        player3 = ReInput.players.GetPlayer(3);
    }

    protected override void AxisRight(GameObject GO)
    {
        // Checks return on the first match, so an object assigned to two fields only acts for the
        // earlier one. Example: Time.time 10 and inputCooldownTime 0.2 give lastMove 10.2, and
        // Update skips its checks until Time.time exceeds 10.2.
        if(LapsGO != null && GO == LapsGO)
        {
            // A non-interactable laps button swallows the input with no change and no cooldown,
            // and the return still stops the later checks.
            if (LapsButton.interactable)
            {
                lastMove = Time.time + inputCooldownTime;
                trackDetails.ChangeLaps(true);
            }

            return;
        }
        if (AIOponentsGO != null && GO == AIOponentsGO)
        {
            if (AIOponentsButton.interactable)
            {
                lastMove = Time.time + inputCooldownTime;
                trackDetails.ChangeBots(true);
            }
            return;
        }
        // Difficulty, players, race mode, track and variant have no interactable guard and always
        // change when matched.
        if (DificultyGO != null && GO == DificultyGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeBotSkillsLevel(true);
            return;
        }
        if (PlayersGO != null && GO == PlayersGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangePlayers(true);
            return;
        }

        if (RacemodeIconsGO != null && GO == RacemodeIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeRaceMode(true);
            return;
        }
        if (TrackIconsGO != null && GO == TrackIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeTrack(true);
            return;
        }
        if (VariantIconsGO != null && GO == VariantIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeVariant(true);
            return;
        }
    }
    protected override void AxisLeft(GameObject GO)
    {
        // Same order and guards as AxisRight, passing false so each value steps the other way.
        if (LapsGO != null && GO == LapsGO)
        {
            if (LapsButton.interactable)
            {
                lastMove = Time.time + inputCooldownTime;
                trackDetails.ChangeLaps(false);
            }

            return;
        }
        if (AIOponentsGO != null && GO == AIOponentsGO)
        {
            if (AIOponentsButton.interactable)
            {
                lastMove = Time.time + inputCooldownTime;
                trackDetails.ChangeBots(false);
            }
            return;
        }
        if (DificultyGO != null && GO == DificultyGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeBotSkillsLevel(false);
            return;
        }
        if (PlayersGO != null && GO == PlayersGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangePlayers(false);
            return;
        }

        if (RacemodeIconsGO != null && GO == RacemodeIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeRaceMode(false);
            return;
        }
        if (TrackIconsGO != null && GO == TrackIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeTrack(false);
            return;
        }
        if (VariantIconsGO != null && GO == VariantIconsGO)
        {
            lastMove = Time.time + inputCooldownTime;
            trackDetails.ChangeVariant(false);
            return;
        }
    }

    private void Update()
    {
        // While lastMove is still in the future no row is checked; the rows are checked in a
        // different order than the handlers test them.
        if (lastMove < Time.time && gameObject.activeInHierarchy)
        {
            SelectedChecker(LapsGO);
            SelectedChecker(AIOponentsGO);
            SelectedChecker(DificultyGO);
            SelectedChecker(RacemodeIconsGO);
            SelectedChecker(TrackIconsGO);
            SelectedChecker(VariantIconsGO);
            SelectedChecker(PlayersGO);
        }
    }

}
