// Stand-in for the Xbox GDK Unity package: the Unity.GameCore.Interop types the game's GameCore files use, and Microsoft.Xbox.Gdk.Helpers (see README).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Unity.GameCore.Interop
{
    public static class HR
    {
        public const int S_OK = 0;
        public const int E_FAIL = unchecked((int)0x80004005);
        public static bool SUCCEEDED(int hr) => hr >= 0;
        public static bool FAILED(int hr) => hr < 0;
    }

    public struct UTF8StringPtr
    {
        public string Value;
        public string GetString() => Value;
    }

    public struct TimeT
    {
        public DateTime DateTime;
    }

    public struct NativeBool
    {
        public bool Value;
    }

    public struct XblAchievementRequirement
    {
        public UTF8StringPtr id, currentProgressValue, targetProgressValue;
    }

    public struct XblAchievementProgression
    {
        public XblAchievementRequirement[] requirements;
        public TimeT timeUnlocked;

        public T[] GetRequirements<T>(Func<XblAchievementRequirement, T> ctor) => Array.ConvertAll(requirements ?? new XblAchievementRequirement[0], r => ctor(r));
    }

    public enum XblAchievementProgressState { Unknown, Achieved, NotStarted, InProgress }

    public struct XblAchievementProgressChangeEntry
    {
        public UTF8StringPtr achievementId;
        public XblAchievementProgressState progressState;
        public XblAchievementProgression progression;
    }

    public enum XblAchievementsManagerEventType { LocalUserInitialStateSynced, AchievementUnlocked, AchievementProgressUpdated }

    public struct XblAchievementsManagerEvent
    {
        public XblAchievementProgressChangeEntry progressInfo;
        public ulong xboxUserId;
        public XblAchievementsManagerEventType eventType;
    }

    public struct XblAchievementsManagerResultHandle
    {
        public IntPtr Ptr;
    }

    public struct XblAchievementsResultHandle
    {
        public IntPtr Ptr;
    }

    public struct XblAchievementTimeWindow
    {
        public TimeT startDate, endDate;
    }

    public struct XblAchievementTitleAssociation
    {
        public UTF8StringPtr name;
        public uint titleId;
    }

    public enum XblLeaderboardStatType { Int64, Double, Boolean, String }

    public struct XblLeaderboardColumn
    {
        public UTF8StringPtr statName;
        public XblLeaderboardStatType statType;
    }

    public struct XblLeaderboardRow
    {
        public UTF8StringPtr gamertag;
        public ulong xboxUserId;
        public uint rank;
    }

    public struct XblLeaderboardQuery
    {
        public ulong xboxUserId;
        public UTF8StringPtr statName;
        public uint skipToRank;
        public uint maxItems;
    }

    public struct XblLeaderboardResult
    {
        public uint totalRowCount;
        public XblLeaderboardColumn[] columns;
        public XblLeaderboardRow[] rows;
        public NativeBool hasNext;
        public XblLeaderboardQuery nextQuery;

        public T[] GetColumns<T>(Func<XblLeaderboardColumn, T> ctor) => Array.ConvertAll(columns ?? new XblLeaderboardColumn[0], c => ctor(c));
        public T[] GetRows<T>(Func<XblLeaderboardRow, T> ctor) => Array.ConvertAll(rows ?? new XblLeaderboardRow[0], r => ctor(r));
    }

    public sealed class XStoreLicenseHandle { }
    public sealed class XStoreProductQueryHandle { }
    public sealed class XUserSignOutDeferralHandle { }

    // A store product as a query returns it; this stand-in's store never reports one as owned.
    public sealed class XStoreProduct
    {
        public string StoreId;
        public string Title;
        public bool IsInUserCollection => false;
    }
}

namespace Unity.GameCore
{
    public class XblAchievementRequirement
    {
        public XblAchievementRequirement(Interop.XblAchievementRequirement r)
        {
            Id = r.id.GetString();
            CurrentProgressValue = r.currentProgressValue.GetString();
            TargetProgressValue = r.targetProgressValue.GetString();
        }

        public string Id { get; }
        public string CurrentProgressValue { get; }
        public string TargetProgressValue { get; }
    }

    public class XblAchievementProgressChangeEntry
    {
        public XblAchievementProgressChangeEntry(Interop.XblAchievementProgressChangeEntry e)
        {
            AchievementId = e.achievementId.GetString();
            ProgressState = e.progressState;
        }

        public string AchievementId { get; }
        public Interop.XblAchievementProgressState ProgressState { get; }
    }

    public class XblLeaderboardRow
    {
        public XblLeaderboardRow(Interop.XblLeaderboardRow r)
        {
            Gamertag = r.gamertag.GetString();
            XboxUserId = r.xboxUserId;
            Rank = r.rank;
        }

        public string Gamertag { get; }
        public ulong XboxUserId { get; }
        public uint Rank { get; }
    }

    public class XblLeaderboardQuery
    {
        public XblLeaderboardQuery(Interop.XblLeaderboardQuery q)
        {
            XboxUserId = q.xboxUserId;
            StatName = q.statName.GetString();
            SkipToRank = q.skipToRank;
            MaxItems = q.maxItems;
        }

        public ulong XboxUserId { get; }
        public string StatName { get; }
        public uint SkipToRank { get; }
        public uint MaxItems { get; }
    }
}

namespace Microsoft.Xbox.Gdk
{
    public static class Helpers
    {
        static readonly List<string> unlocked = new List<string>();

        static Helpers() => Host.Resetting += unlocked.Clear;

        /// <summary>
        /// Unlocking only adds the id to a local list, ignoring repeats, and the list is emptied
        /// when Host.Resetting fires; unlike the GDK helper, nothing is sent to Xbox Live and no
        /// result comes back.
        /// </summary>
        public static void UnlockAchievement(string achievementId)
        {
            if (!unlocked.Contains(achievementId)) unlocked.Add(achievementId);
        }

        // Stand-in only: the achievement ids unlocked so far.
        public static IReadOnlyList<string> UnlockedAchievements => unlocked.AsReadOnly();
    }
}
