using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    /// <summary>
    /// Represents the locally signed in user on the console or PC.
    /// </summary>
    public struct XUserLocalId
    {
        /// <summary>
        /// Gets the unique identifier for the local user. See <see cref="XUserHandle.GetLocalId(out ulong)"/>.
        /// </summary>
        public readonly ulong value;

        /// <summary>
        /// Gets the unique identifier for the local user. See <see cref="XUserHandle.GetLocalId(out ulong)"/>.
        /// </summary>
        public XUserLocalId(ulong value)
        {
            // The local ID stays fixed once the struct is built, because the field is readonly.
            this.value = value;
        }
    }
}
