/*
 * Holds one page of a store product query: the returned products, whether more pages follow, and
 * the query handle, which stays internal to this assembly.
 */
using Unity.GameCore.Interop;

namespace Unity.GameCore
{
    public class XStoreQueryResult
    {
        internal XStoreQueryResult(
            XStoreProductQueryHandle queryHandle,
            XStoreProduct[] pageItems,
            bool hasMorePages)
        {
            QueryHandle = queryHandle;
            PageItems = pageItems;
            HasMorePages = hasMorePages;
        }

        /// <summary>
        /// Read-only after construction.
        /// </summary>
        internal XStoreProductQueryHandle QueryHandle { get; }

        // all the returned results can be accessed via page items
        public bool HasMorePages { get; }
        public XStoreProduct[] PageItems { get; }
    }
}
