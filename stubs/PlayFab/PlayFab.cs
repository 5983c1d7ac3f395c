// Stand-in for the PlayFab client SDK: PlayFabClientAPI with a title kept in a file under persistentDataPath, answers one frame later (see README).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using PlayFab.ClientModels;
using UnityEngine;

namespace PlayFab
{
    public enum PlayFabErrorCode
    {
        Success = 0, Unknown = 1, ConnectionError = 2, InvalidParams = 1000, AccountNotFound = 1001,
        NameNotAvailable = 1058, StatisticNotFound = 1129, ServiceUnavailable = 1123
    }

    public enum PlayFabExceptionCode { NotLoggedIn }

    public class PlayFabException : Exception
    {
        public readonly PlayFabExceptionCode Code;
        public PlayFabException(PlayFabExceptionCode code, string message) : base(message) { Code = code; }
    }

    public class PlayFabError
    {
        public string ApiEndpoint;
        public int HttpCode;
        public string HttpStatus;
        public PlayFabErrorCode Error;
        public string ErrorMessage;
        public Dictionary<string, List<string>> ErrorDetails;

        public string GenerateErrorReport()
        {
            string report = ApiEndpoint + ": " + ErrorMessage;
            if (ErrorDetails != null)
                foreach (KeyValuePair<string, List<string>> d in ErrorDetails) report += "\n" + d.Key + ": " + string.Join(", ", d.Value);
            return report;
        }
    }

    public static class PlayFabClientAPI
    {
        public static bool IsClientLoggedIn() => PlayFabHost.session != null;

        public static void LoginWithCustomID(LoginWithCustomIDRequest request, Action<LoginResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabHost.Send("/Client/LoginWithCustomID", false, resultCallback, errorCallback, () =>
            {
                if (string.IsNullOrEmpty(request.CustomId)) return PlayFabHost.Fail(PlayFabErrorCode.InvalidParams, "CustomId is required");
                bool created = false;
                if (!PlayFabHost.Title.accounts.TryGetValue(request.CustomId, out string id))
                {
                    if (request.CreateAccount != true) return PlayFabHost.Fail(PlayFabErrorCode.AccountNotFound, "User not found");
                    id = PlayFabHost.NewPlayer(null);
                    PlayFabHost.Title.accounts[request.CustomId] = id;
                    PlayFabHost.Save();
                    created = true;
                }
                // TitleId is ignored and every login goes to the one title kept in the file; the
                // session ticket is just the id with a suffix and nothing ever checks it, unlike
                // PlayFab's opaque server-issued ticket.
                return new LoginResult { PlayFabId = id, NewlyCreated = created, SessionTicket = id + "-ticket" };
            }, r => PlayFabHost.session = r.PlayFabId);
        }

        public static void UpdateUserTitleDisplayName(UpdateUserTitleDisplayNameRequest request, Action<UpdateUserTitleDisplayNameResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabHost.Send("/Client/UpdateUserTitleDisplayName", true, resultCallback, errorCallback, () =>
            {
                string name = request.DisplayName;
                if (name == null || name.Length < 3 || name.Length > 25) return PlayFabHost.Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                if (PlayFabHost.Title.names.Any(kv => kv.Value == name && kv.Key != PlayFabHost.session)) return PlayFabHost.Fail(PlayFabErrorCode.NameNotAvailable, "Name not available");
                PlayFabHost.Title.names[PlayFabHost.session] = name;
                PlayFabHost.Save();
                return new UpdateUserTitleDisplayNameResult { DisplayName = name };
            });
        }

        public static void UpdatePlayerStatistics(UpdatePlayerStatisticsRequest request, Action<UpdatePlayerStatisticsResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabHost.Send("/Client/UpdatePlayerStatistics", true, resultCallback, errorCallback, () =>
            {
                if (request.Statistics == null || request.Statistics.Any(s => string.IsNullOrEmpty(s.StatisticName)))
                    return PlayFabHost.Fail(PlayFabErrorCode.InvalidParams, "Invalid input parameters");
                // Each update overwrites the stored value and Version is ignored, whereas PlayFab
                // combines the new value with the old by the aggregation method (Last, Min, Max or
                // Sum) set for the statistic on the title.
                foreach (StatisticUpdate s in request.Statistics) PlayFabHost.Store(PlayFabHost.session, s.StatisticName, s.Value);
                return new UpdatePlayerStatisticsResult();
            });
        }

        public static void GetLeaderboard(GetLeaderboardRequest request, Action<GetLeaderboardResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabHost.Send("/Client/GetLeaderboard", true, resultCallback, errorCallback, () =>
            {
                List<PlayerLeaderboardEntry> board = PlayFabHost.Board(request.StatisticName);
                int start = Mathf.Clamp(request.StartPosition, 0, board.Count);
                int count = Mathf.Clamp(request.MaxResultsCount ?? 10, 0, 100);
                return new GetLeaderboardResult { Leaderboard = board.Skip(start).Take(count).ToList() };
            });
        }

        // The window is centred on the player; a player with no value gets the bottom of the board.
        public static void GetLeaderboardAroundPlayer(GetLeaderboardAroundPlayerRequest request, Action<GetLeaderboardAroundPlayerResult> resultCallback, Action<PlayFabError> errorCallback, object customData = null, Dictionary<string, string> extraHeaders = null)
        {
            PlayFabHost.Send("/Client/GetLeaderboardAroundPlayer", true, resultCallback, errorCallback, () =>
            {
                List<PlayerLeaderboardEntry> board = PlayFabHost.Board(request.StatisticName);
                int count = Mathf.Clamp(request.MaxResultsCount ?? 10, 0, 100);
                string id = request.PlayFabId ?? PlayFabHost.session;
                int at = board.FindIndex(e => e.PlayFabId == id);
                if (at < 0) at = board.Count;
                int start = Mathf.Max(0, Mathf.Min(at - count / 2, board.Count - count));
                return new GetLeaderboardAroundPlayerResult { Leaderboard = board.Skip(start).Take(count).ToList() };
            });
        }
    }

    // Stand-in only (not PlayFab's API): the title's server side and the host's switches. What a
    // server keeps (accounts, display names, statistics) is one JSON file under persistentDataPath,
    // read on first use after a start and written on each change.
    public static class PlayFabHost
    {
        sealed class Pending { public int frame; public Action deliver; }

        internal sealed class Server
        {
            public Dictionary<string, string> accounts = new Dictionary<string, string>();
            public Dictionary<string, string> names = new Dictionary<string, string>();
            public Dictionary<string, Dictionary<string, (int value, long order)>> stats = new Dictionary<string, Dictionary<string, (int, long)>>();
            public int players;
            public long order;
        }

        static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true };
        static readonly List<Pending> pending = new List<Pending>();
        static Server title;
        internal static string session;
        static int frame;

        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayFabTitle.json");

        internal static Server Title => title ??= File.Exists(FilePath) ? JsonSerializer.Deserialize<Server>(File.ReadAllText(FilePath), json) : new Server();

        internal static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Title, json));

        static PlayFabHost()
        {
            Host.BeforeUpdate += _ => frame++;
            Host.AfterUpdate += Deliver;
            Host.Resetting += Reset;
        }

        public static bool Offline { get; set; }
        public static string LoggedInPlayFabId => session;

        // Another player's score, as if submitted from elsewhere; returns that player's PlayFabId.
        public static string SetStatistic(string displayName, string statisticName, int value)
        {
            string id = NewPlayer(displayName);
            Store(id, statisticName, value);
            return id;
        }

        public static int? GetStatistic(string playFabId, string statisticName) =>
            Title.stats.TryGetValue(statisticName, out var s) && s.TryGetValue(playFabId, out var v) ? v.value : (int?)null;

        public static void Reset()
        {
            Offline = false;
            title = null;
            pending.Clear();
            session = null;
        }

        internal static string NewPlayer(string displayName)
        {
            string id = (0x5A1E0000L + ++Title.players).ToString("X16");
            if (displayName != null) Title.names[id] = displayName;
            return id;
        }

        internal static void Store(string id, string statisticName, int value)
        {
            if (!Title.stats.TryGetValue(statisticName, out var s)) Title.stats[statisticName] = s = new Dictionary<string, (int, long)>();
            s[id] = (value, ++Title.order);
            Save();
        }

        internal static List<PlayerLeaderboardEntry> Board(string statisticName)
        {
            if (statisticName == null || !Title.stats.TryGetValue(statisticName, out var s)) return new List<PlayerLeaderboardEntry>();
            return s.OrderByDescending(kv => kv.Value.value).ThenBy(kv => kv.Value.order)
                .Select((kv, i) => new PlayerLeaderboardEntry { PlayFabId = kv.Key, DisplayName = Title.names.TryGetValue(kv.Key, out string n) ? n : null, Position = i, StatValue = kv.Value.value })
                .ToList();
        }

        internal static PlayFabError Fail(PlayFabErrorCode code, string message) =>
            new PlayFabError { Error = code, ErrorMessage = message, HttpCode = 400, HttpStatus = "BadRequest" };

        // The server answers at once; the answer reaches the game on the next frame, like a network reply.
        internal static void Send<T>(string api, bool needsLogin, Action<T> resultCallback, Action<PlayFabError> errorCallback, Func<object> serve, Action<T> onSuccess = null) where T : class
        {
            if (needsLogin && session == null) throw new PlayFabException(PlayFabExceptionCode.NotLoggedIn, "Must be logged in to call this method");
            object answer = Offline
                ? new PlayFabError { Error = PlayFabErrorCode.ConnectionError, ErrorMessage = "Cannot resolve destination host", HttpCode = 0, HttpStatus = "" }
                : serve();
            pending.Add(new Pending
            {
                frame = frame,
                deliver = () =>
                {
                    if (answer is PlayFabError e)
                    {
                        e.ApiEndpoint = api;
                        errorCallback?.Invoke(e);
                        return;
                    }
                    onSuccess?.Invoke((T)answer);
                    resultCallback?.Invoke((T)answer);
                }
            });
        }

        static void Deliver(float _)
        {
            List<Pending> due = pending.FindAll(p => p.frame < frame);
            pending.RemoveAll(p => p.frame < frame);
            foreach (Pending p in due)
            {
                try { p.deliver(); }
                catch (Exception e) { UnityEngine.Debug.LogException(e); }
            }
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId;
        public bool? CreateAccount;
        public string TitleId;
    }

    public class LoginResult
    {
        public string PlayFabId;
        public bool NewlyCreated;
        public string SessionTicket;
    }

    public class UpdateUserTitleDisplayNameRequest
    {
        public string DisplayName;
    }

    public class UpdateUserTitleDisplayNameResult
    {
        public string DisplayName;
    }

    public class StatisticUpdate
    {
        public string StatisticName;
        public int Value;
        public uint? Version;
    }

    public class UpdatePlayerStatisticsRequest
    {
        public List<StatisticUpdate> Statistics;
    }

    public class UpdatePlayerStatisticsResult { }

    public class PlayerLeaderboardEntry
    {
        public string DisplayName;
        public string PlayFabId;
        public int Position;
        public int StatValue;
    }

    public class GetLeaderboardRequest
    {
        public string StatisticName;
        public int StartPosition;
        public int? MaxResultsCount;
    }

    public class GetLeaderboardResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }

    public class GetLeaderboardAroundPlayerRequest
    {
        public string StatisticName;
        public int? MaxResultsCount;
        public string PlayFabId;
    }

    public class GetLeaderboardAroundPlayerResult
    {
        public List<PlayerLeaderboardEntry> Leaderboard;
    }
}
