using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Encapsulates a user sign out deferral.
    /// </summary>
    public class XUserSignOutDeferralHandle
    {
        /// <summary>
        /// Initializes a user sign out deferral.
        /// </summary>
        internal XUserSignOutDeferralHandle(global::Unity.GameCore.Interop.XUserSignOutDeferralHandle interopHandle)
        {
            // The fully qualified interop name is needed because this public class has the same
            // name as the interop type.
            InteropHandle = interopHandle;
        }

        internal global::Unity.GameCore.Interop.XUserSignOutDeferralHandle InteropHandle { get; }
    }
}
