// Stand-in for Facepunch.Steamworks: SteamClient, SteamUserStats, Steamworks.Data.Achievement (see README).
using System;
using System.Collections.Generic;
using Steamworks.Data;
using UnityEngine;

namespace Steamworks
{
    public static class SteamClient
    {
        public static bool IsValid { get; private set; }
        public static uint AppId { get; private set; }
        public static string Name => IsValid ? SteamHost.PlayerName : null;

        public static void Init(uint appid, bool asyncCallbacks = true)
        {
            if (IsValid) throw new Exception("Calling SteamClient.Init but is already initialized");
            if (!SteamHost.Running) throw new Exception("SteamApi_Init returned false. Steam isn't running, couldn't find Steam, App ID is ureleased, Don't own App ID.");
            AppId = appid;
            IsValid = true;
        }

        public static void Shutdown() => IsValid = false;

        internal static void Check()
        {
            if (!IsValid) throw new InvalidOperationException("Steam is not initialized");
        }

        internal static void Reset()
        {
            IsValid = false;
            AppId = 0;
        }
    }

    public static class SteamUserStats
    {
        public static event Action<Achievement, int, int> OnAchievementProgress;

        public static IEnumerable<Achievement> Achievements
        {
            get
            {
                SteamClient.Check();
                // Lists only the names some Achievement has been constructed with so far, whereas
                // Steam lists every achievement defined for the app.
                foreach (string id in SteamHost.known) yield return new Achievement(id);
            }
        }

        // As in Steam, this only shows the progress pop-up: it neither stores progress nor unlocks.
        public static bool IndicateAchievementProgress(string achName, int curProg, int maxProg)
        {
            SteamClient.Check();
            var a = new Achievement(achName);
            if (a.State || curProg <= 0 || maxProg <= 0 || curProg > maxProg) return false;
            SteamHost.indications.Add((achName, curProg, maxProg));
            OnAchievementProgress?.Invoke(a, curProg, maxProg);
            return true;
        }

        internal static void Stored(Achievement a) => OnAchievementProgress?.Invoke(a, 0, 0);
        internal static void Reset() => OnAchievementProgress = null;
    }

    // Stand-in only (not Steam's API): the host's view of the Steam client.
    public static class SteamHost
    {
        internal static readonly List<string> known = new List<string>();
        internal static readonly HashSet<string> unlocked = new HashSet<string>();
        internal static readonly List<(string name, int current, int max)> indications = new List<(string, int, int)>();

        static SteamHost() => Host.Resetting += Reset;

        public static bool Running { get; set; } = true;
        public static string PlayerName { get; set; } = "Player";
        public static IReadOnlyCollection<string> UnlockedAchievements => unlocked;
        public static IReadOnlyList<(string name, int current, int max)> ProgressIndications => indications;

        public static void Reset()
        {
            Running = true;
            PlayerName = "Player";
            known.Clear();
            unlocked.Clear();
            indications.Clear();
            SteamClient.Reset();
            SteamUserStats.Reset();
        }
    }
}

namespace Steamworks.Data
{
    public struct Achievement
    {
        readonly string value;

        public Achievement(string name)
        {
            value = name;
            if (!SteamHost.known.Contains(name)) SteamHost.known.Add(name);
        }

        public string Identifier => value;
        public string Name => value;
        public bool State => SteamHost.unlocked.Contains(value);

        public bool Trigger(bool apply = true)
        {
            SteamClient.Check();
            if (!SteamHost.unlocked.Add(value)) return true;
            if (apply) SteamUserStats.Stored(this);
            return true;
        }

        public bool Clear()
        {
            SteamClient.Check();
            return SteamHost.unlocked.Remove(value);
        }

        public override string ToString() => value;
    }
}
