/*
 * Fetches and caches PlayFab leaderboards for each track variant, and submits the player's score.
 * TryToUpdateLeaderboard either serves a cached Board or stores a delivery action and calls
 * GetFreshLeaderboard or GetFreshChallengeLeaderboard. Those send an around-player request and a
 * one-entry top request through GetAroundPlayerLeaderboards. Each response is turned into
 * LeaderboardEntry items and handed to a catcher, which writes it into the static Board slot for
 * track * 2 + variant and runs the delivery action. For normal laps, the top-entry catcher also
 * lowers the stored world best time when the server's first entry is at or below it.
 */
using PlayFab;
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using System;
using static PlayfabUserSession;

public static class PlayfabHighscoreUtility
{
    /// <summary>
    /// Cached list for one slot, plus the Time.time in seconds when it was last delivered. Only the
    /// delivery actions built in TryToUpdateLeaderboard set lastUpdateTime.
    /// </summary>
    public struct Board
    {
        public float lastUpdateTime;

        public IReadOnlyList<LeaderboardEntry> leaderboard;
    }
    /// <summary>
    /// Indexed by track * 2 + variant, and 21 slots hold indices 0 to 20, so track 10 with variant
    /// 0 maps to slot 20.
    /// </summary>
    public static Board[] Top1LapTime_Leaderboard = new Board[21];
    public static Board[] AroundPlayer_Leaderboard = new Board[21];
    private static System.Action ActionOnFreshDelivery_LB;
    private static System.Action ActionOnFreshDelivery_Top3;

    /// <summary>
    /// Uses the same track * 2 + variant index, so that value must stay below
    /// LevelParameters.MaxChallenges.
    /// </summary>
    public static Board[] Top3Challenges_Leaderboard = new Board[LevelParameters.MaxChallenges];
    public static Board[] AroundPlayerChall_Leaderboard = new Board[LevelParameters.MaxChallenges];

    /// <summary>
    /// Cache age in seconds. If a board was stamped at 100 and Time.time is 108, the test 100 &lt;
    /// 98 fails and the cache is served. At 111, 100 &lt; 101 holds and the board is fetched again.
    /// </summary>
    public static float RequestFreqTrashhold = 10f;

    /// <summary>
    /// Sent as MaxResultsCount of the around-player request. The top request always asks for one
    /// entry.
    /// </summary>
    public static int VisibleRecords = 9;

    public static void TryToUpdateLeaderboard(int track, int variant, bool isChallenge, bool IsMainMenu, System.Action<IReadOnlyList<LeaderboardEntry>> succCallback)
    {
        int tempGlobalVariant = track * 2 + variant;
        if (!isChallenge)
        {
            // Refetches when nothing is cached yet or the cache is older than
            // RequestFreqTrashhold. Outside the main menu it refetches on every call.
            if (AroundPlayer_Leaderboard[tempGlobalVariant].leaderboard == null || AroundPlayer_Leaderboard[tempGlobalVariant].lastUpdateTime < Time.time - RequestFreqTrashhold || !IsMainMenu)
            {
                // The delivery action is handed to the request sent below, which keeps its own, so
                // a newer request does not replace the callback of one still in flight.
                ActionOnFreshDelivery_LB = () =>
                {
                    succCallback?.Invoke(AroundPlayer_Leaderboard[tempGlobalVariant].leaderboard);
                    // The stamp is set only when a result arrives. If none comes, the old time
                    // stays and the next call fetches again.
                    AroundPlayer_Leaderboard[tempGlobalVariant].lastUpdateTime = Time.time;
                };
                GetFreshLeaderboard(track, variant);
            }
            else
            {
                // A cache hit calls back at once, before this method returns. A fetch calls back
                // later, from the network response.
                succCallback?.Invoke(AroundPlayer_Leaderboard[tempGlobalVariant].leaderboard);
            }
        }
        else
        {
            if (AroundPlayerChall_Leaderboard[tempGlobalVariant].leaderboard == null || AroundPlayerChall_Leaderboard[tempGlobalVariant].lastUpdateTime < Time.time - RequestFreqTrashhold || !IsMainMenu)
            {
                ActionOnFreshDelivery_LB = () =>
                {
                    succCallback?.Invoke(AroundPlayerChall_Leaderboard[tempGlobalVariant].leaderboard);
                    AroundPlayerChall_Leaderboard[tempGlobalVariant].lastUpdateTime = Time.time;
                };
                GetFreshChallengeLeaderboard(track, variant);
            }
            else
            {
                succCallback?.Invoke(AroundPlayerChall_Leaderboard[tempGlobalVariant].leaderboard);
            }
        }
    }

    /// <summary>
    /// Sends both requests in one NetCheckAndSendRequest call. The around-player result goes to
    /// succCallback and the one-entry top result goes to succCallback_TOP.
    /// </summary>
    public static void GetAroundPlayerLeaderboards(string leaderboardName, System.Action<IReadOnlyList<LeaderboardEntry>> succCallback, System.Action<IReadOnlyList<LeaderboardEntry>> succCallback_TOP, int amount)
    {
        GetLeaderboardAroundPlayerRequest Aroundrequest = new GetLeaderboardAroundPlayerRequest
        {
            StatisticName = leaderboardName,
            MaxResultsCount = amount
        };
        GetLeaderboardRequest TOPrequest = new GetLeaderboardRequest
        {
            StatisticName = leaderboardName,
            MaxResultsCount = 1
        };

        PlayfabUserSession.instance.NetCheckAndSendRequest(Aroundrequest,
            result =>
            {
                List<LeaderboardEntry> leaderboardEntries = new List<LeaderboardEntry>();
                // Each PlayFab entry keeps its display name, position and stat value. It is marked
                // as the player's own when its PlayFabId equals MyPlayFabId.
                for (int i = 0; i < result.Leaderboard.Count; i++)
                {
                    PlayerLeaderboardEntry entry = result.Leaderboard[i];
                    leaderboardEntries.Add(
                        new LeaderboardEntry(entry.DisplayName,
                                             entry.Position,
                                             new Highscore(entry.StatValue),
                                             entry.PlayFabId.Equals(PlayfabUserSession.MyPlayFabId)));
                }

                succCallback?.Invoke(leaderboardEntries);
                // Each of the two result handlers clears the session's is_LBRequestWorking flag.
                instance.is_LBRequestWorking = false;
            }
        , TOPrequest
            , result =>
            {
                List<LeaderboardEntry> leaderboardEntries = new List<LeaderboardEntry>();
                for (int i = 0; i < result.Leaderboard.Count; i++)
                {
                    PlayerLeaderboardEntry entry = result.Leaderboard[i];
                    leaderboardEntries.Add(
                        new LeaderboardEntry(entry.DisplayName,
                                             entry.Position,
                                             new Highscore(entry.StatValue),
                                             entry.PlayFabId.Equals(PlayfabUserSession.MyPlayFabId)));
                }

                succCallback_TOP?.Invoke(leaderboardEntries);
                instance.is_LBRequestWorking = false;
            }
        );
    }

    /// <summary>
    /// Writes the score as an integer statistic under leaderboardName. The callback takes no
    /// arguments and gets no result data.
    /// </summary>
    public static void UpdateMyHighscore(string leaderboardName, Highscore highscore, System.Action succCallback)
    {
        UpdatePlayerStatisticsRequest request = new UpdatePlayerStatisticsRequest()
        {
            Statistics = new List<StatisticUpdate>()
            {
                new StatisticUpdate
                {
                    StatisticName = leaderboardName,
                    Value = highscore.ToInt()
                }
            }
        };

        PlayfabUserSession.instance.NetCheckAndSendRequest_update(request, result =>
        {
            succCallback?.Invoke();
        }
        );
    }
    public static int tempTrack;
    public static int tempVariant;
    /// <summary>
    /// Set true when a fetch starts and cleared by whichever catcher runs first, so it can read
    /// false while the other response is still pending.
    /// </summary>
    public static bool isDownloading;
    public static void GetFreshLeaderboard(int track, int variant)
    {
        // The catchers get this request's slot and delivery action, so a second fetch started
        // before the first returns leaves the earlier results in their own slot.
        tempTrack = track;
        tempVariant = variant;
        isDownloading = true;
        System.Action onFreshDelivery = ActionOnFreshDelivery_LB;
        // The index is worked out from the arguments at call time, so track 3, variant 1 writes
        // slot 7 even if tempTrack changes before the reply.
        GetAroundPlayerLeaderboards(LevelParameters.LeaderboardName(track, variant, false), list => LeaderboardAroundCatcher(list, track * 2 + variant, onFreshDelivery), list => LeaderboardCatcher(list, track * 2 + variant), VisibleRecords);
    }

    public static void GetFreshChallengeLeaderboard(int track, int variant)
    {
        tempTrack = track;
        tempVariant = variant;
        isDownloading = true;
        System.Action onFreshDelivery = ActionOnFreshDelivery_LB;
        GetAroundPlayerLeaderboards(LevelParameters.LeaderboardName(track, variant, true), list => LeaderboardChallengeAroundCatcher(list, track * 2 + variant, onFreshDelivery), list => LeaderboardChallengeCatcher(list, track * 2 + variant), VisibleRecords);
    }

    public static void LeaderboardCatcher(IReadOnlyList<LeaderboardEntry> list, int globalVariant)
    {
        // Stores the one-entry top list and then runs the shared Top3 action.
        isDownloading = false;
        Top1LapTime_Leaderboard[globalVariant].leaderboard = list;
        ActionOnFreshDelivery_Top3?.Invoke();
        // Lower times are better. With WorldBestTime 65.2 and a server best of 63.8, the stored
        // value becomes 63.8. An empty or null list leaves it unchanged.
        if (list != null && list.Count > 0 && LevelParameters.VariantsData(globalVariant).WorldBestTime >= Top1LapTime_Leaderboard[globalVariant].leaderboard[0].Highscore.Time)
        {
            LevelParameters.VariantsData(globalVariant).WorldBestTime = Top1LapTime_Leaderboard[globalVariant].leaderboard[0].Highscore.Time;
        }
    }

    public static void LeaderboardAroundCatcher(IReadOnlyList<LeaderboardEntry> list, int globalVariant, System.Action onFreshDelivery)
    {
        isDownloading = false;
        AroundPlayer_Leaderboard[globalVariant].leaderboard = list;
        onFreshDelivery?.Invoke();
    }

    public static void LeaderboardChallengeCatcher(IReadOnlyList<LeaderboardEntry> list, int globalVariant)
    {
        isDownloading = false;
        // Holds just the single top entry that the top request asks for.
        Top3Challenges_Leaderboard[globalVariant].leaderboard = list;
        ActionOnFreshDelivery_Top3?.Invoke();
    }

    public static void LeaderboardChallengeAroundCatcher(IReadOnlyList<LeaderboardEntry> list, int globalVariant, System.Action onFreshDelivery)
    {
        isDownloading = false;
        // Same order as the lap catcher: store first, so the delivery action reads the new list.
        AroundPlayerChall_Leaderboard[globalVariant].leaderboard = list;
        onFreshDelivery?.Invoke();
    }
}
