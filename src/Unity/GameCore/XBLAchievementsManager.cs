using System;
using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Contains time information about an achievement that is either timed or challenge targeted.
    /// </summary>
    public class XblAchievementTimeWindow
    {
        internal XblAchievementTimeWindow(Interop.XblAchievementTimeWindow interopTimeWindow)
        {
            // Only the DateTime parts are kept; the summaries describe both dates as UTC.
            StartDate = interopTimeWindow.startDate.DateTime;
            EndDate = interopTimeWindow.endDate.DateTime;
        }

        /// <summary>
        /// The UTC start date of the time window.
        /// </summary>
        public DateTime StartDate { get; }

        /// <summary>
        /// The UTC end date of the time window.
        /// </summary>
        public DateTime EndDate { get; }
    }

    /// <summary>
    /// A Title (also referred to as game) is defined by Retail packages or other game content that exists to enable Xbox Live services or experiences.
    /// It can span one or more platforms, ranging from on-device gaming consoles (such as one or more generations of Xbox) to PCs (such as Windows 10) and cloud.
    /// </summary>
    public class XblAchievementTitleAssociation
    {
        internal XblAchievementTitleAssociation(Interop.XblAchievementTitleAssociation interopTitleAssociation)
        {
            // The name is copied into a managed string here, so it stays readable after the
            // interop struct is gone.
            Name = interopTitleAssociation.name.GetString();
            TitleId = interopTitleAssociation.titleId;
        }

        /// <summary>
        /// Name of title.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// Title ID.
        /// </summary>
        public uint TitleId { get; }
    }

    /// <summary>
    /// A class representing an event from an achievement manager.
    /// This class is a managed version of <see cref="Interop.XblAchievementsManagerEvent"/>.
    /// </summary>
    public class XblAchievementsManagerEvent
    {
        internal XblAchievementsManagerEvent(Interop.XblAchievementsManagerEvent interopStruct)
        {
            // The progress entry is converted into its managed type once, when the event is built.
            progressInfo = new XblAchievementProgressChangeEntry(interopStruct.progressInfo);
            xboxUserId = interopStruct.xboxUserId;
            eventType = interopStruct.eventType;
        }

        public XblAchievementProgressChangeEntry progressInfo { get; }

        public ulong xboxUserId { get; }

        public XblAchievementsManagerEventType eventType { get; }
    }

    /// <summary>
    /// A wrapper class around <see cref="Interop.XblAchievementsManagerResultHandle"/>
    /// </summary>
    public class XblAchievementsManagerResultHandle
    {
        internal XblAchievementsManagerResultHandle(Interop.XblAchievementsManagerResultHandle interopHandle)
        {
            InteropHandle = interopHandle;
        }

        /// <summary>
        /// Only a succeeded HRESULT produces a wrapper; on failure the out handle is null, and the
        /// code is always passed back unchanged for the caller to check.
        /// </summary>
        internal static int WrapAndReturnHResult(int hresult, Interop.XblAchievementsManagerResultHandle interopHandle, out XblAchievementsManagerResultHandle handle)
        {
            if (HR.SUCCEEDED(hresult))
                handle = new XblAchievementsManagerResultHandle(interopHandle);
            else
                handle = null;

            return hresult;
        }

        internal void ClearInteropHandle()
        {
            // Replacing the handle with a default interop value drops this wrapper's reference to
            // the native handle, so later equality and hash checks compare against that default
            // pointer instead.
            InteropHandle = new Interop.XblAchievementsManagerResultHandle();
        }

        internal Interop.XblAchievementsManagerResultHandle InteropHandle { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as XblAchievementsManagerResultHandle;
            // Equality is by native pointer, so two wrappers created for the same native handle
            // compare equal and hash alike.
            return other != null && InteropHandle.Ptr == other.InteropHandle.Ptr;
        }

        public override int GetHashCode()
        {
            // Hashes the same pointer Equals compares, keeping equal handles in the same bucket;
            // note the pointer changes after ClearInteropHandle.
            return InteropHandle.Ptr.GetHashCode();
        }

        public static bool operator ==(XblAchievementsManagerResultHandle handle1, XblAchievementsManagerResultHandle handle2)
        {
            // The null check on the left comes first so that two nulls compare equal and a null
            // left side never calls Equals.
            return handle1 is null ? handle2 is null : handle1.Equals(handle2);
        }

        public static bool operator !=(XblAchievementsManagerResultHandle handle1, XblAchievementsManagerResultHandle handle2)
        {
            return !(handle1 == handle2);
        }
    }
}
