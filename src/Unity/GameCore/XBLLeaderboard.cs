using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Represents a column in a leaderboard result.
    /// </summary>
    public class XblLeaderboardColumn
    {
        internal XblLeaderboardColumn(Interop.XblLeaderboardColumn interopColumn)
        {
            StatName = interopColumn.statName.GetString();
            StatType = interopColumn.statType;
        }

        /// <summary>
        /// The stat name.
        /// </summary>
        public string StatName { get; }

        /// <summary>
        /// The type of the stat.
        /// </summary>
        public XblLeaderboardStatType StatType { get; }
    }

    /// <summary>
    /// Represents the result of getting a page of leaderboard rows.
    /// </summary>
    public class XblLeaderboardResult
    {
        internal XblLeaderboardResult(Interop.XblLeaderboardResult interopResult)
        {
            // The total counts all ranked users after filters, not just the rows in this page.
            TotalRowCount = interopResult.totalRowCount;
            // Columns and rows are converted element by element into managed objects in this
            // constructor.
            Columns = interopResult.GetColumns(c => new XblLeaderboardColumn(c));
            Rows = interopResult.GetRows(r => new XblLeaderboardRow(r));
            // Reads the value out of the interop wrapper so HasNext is a plain bool.
            HasNext = interopResult.hasNext.Value;
            // A next query is always built, even when HasNext is false; check HasNext before using
            // it to fetch more rows.
            NextQuery = new XblLeaderboardQuery(interopResult.nextQuery);
        }

        /// <summary>
        /// The total number of ranked users on the leaderboard.
        /// This is the number of users on the leaderboard after filters are applied (if any).
        /// </summary>
        public uint TotalRowCount { get; }

        /// <summary>
        /// The leaderboard columns.
        /// </summary>
        public XblLeaderboardColumn[] Columns { get; }

        /// <summary>
        /// The ranked users on the leaderboard or page of the leaderboard.
        /// </summary>
        public XblLeaderboardRow[] Rows { get; }

        /// <summary>
        /// Indicates whether the leaderboard has more rows.
        /// </summary>
        public bool HasNext { get; }

        /// <summary>
        /// A query that retrieves the next page of leaderboard rows.
        /// </summary>
        public XblLeaderboardQuery NextQuery { get; }
    }
}
