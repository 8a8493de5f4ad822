using System.Collections.Generic;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Component that is responsible of discovering dependencies from files that are already in the input items list
    /// </summary>
    public interface IInputItemsRediscoveryService
    {
        /// <summary>
        /// Collects all the dependencies for the items in the input items list
        /// </summary>
        /// <param name="inputItems">The collection of Source Items</param>
        /// <param name="token">cancellation token</param>
        /// <param name="sourceItemsRemoved">The Items that where removed from the solution</param>
        bool DiscoverInputItems(IEnumerable<ISourceItem> inputItems, CancellationToken token, out IEnumerable<ISourceItem> sourceItemsRemoved);
    }
}
