using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Represents the status of an Xbox Live license.
    /// </summary>
    public class XStoreLicense
    {
        /// <summary>
        /// A wrapper class around <see cref="XStoreLicenseHandle"/>.
        /// </summary>
        internal XStoreLicense(XStoreLicenseHandle interopHandle)
        {
            // The wrapper stores the native license handle as given; it is reachable only inside
            // this assembly.
            Handle = interopHandle;
        }

        internal XStoreLicenseHandle Handle
        {
            get;
            set;
        }
    }
}
