using System;
using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Contains progress information about an achievement.
    /// </summary>
    public class XblAchievementProgression
    {
        internal XblAchievementProgression(Interop.XblAchievementProgression interopProgression)
        {
            // Each interop requirement is converted into a managed requirement when the
            // progression is built.
            Requirements = interopProgression.GetRequirements(r => new XblAchievementRequirement(r));
            // Only the DateTime part of the unlock time is kept.
            TimeUnlocked = interopProgression.timeUnlocked.DateTime;
        }

        /// <summary>
        /// A list of progress requirements for an achievement.
        /// </summary>
        public XblAchievementRequirement[] Requirements { get; }

        /// <summary>
        /// The time at which the achievement was unlocked.
        /// </summary>
        public DateTime TimeUnlocked { get; }
    }

    /// <summary>
    /// A wrapper class around <see cref="Interop.XblAchievementsResultHandle"/>.
    /// </summary>
    public class XblAchievementsResultHandle
    {
        internal XblAchievementsResultHandle(Interop.XblAchievementsResultHandle interopHandle)
        {
            InteropHandle = interopHandle;
        }

        internal Interop.XblAchievementsResultHandle InteropHandle { get; set; }
    }
}
