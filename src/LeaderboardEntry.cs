/// <summary>
/// Immutable leaderboard row holding a display name, position and decoded highscore, plus a flag
/// that the drawing code uses to highlight the local player.
/// </summary>
public readonly struct LeaderboardEntry
{
    public string DisplayName { get; }
    public int Position { get; }
    public Highscore Highscore { get; }
    public bool ItsMe { get; }

    public LeaderboardEntry(string displayName, int position, Highscore highscore, bool me)
    {
        DisplayName = displayName;
        Position = position;
        Highscore = highscore;
        ItsMe = me;
    }
}
