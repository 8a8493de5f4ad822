using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Finds new source items for distribution items whose source was lost, so they can be linked
    /// again.
    /// </summary>
    public interface IReconnector
    {
        /// <summary>
        /// Checks a list of <see cref="DistributionItem"/>s against a <a href="SolutionManager.html#SourceItemsSet">SourceItemsSet</a> in order to determine if any of the input Files and/or Directories
        /// provided are related to (derived from) the input <see cref="DistributionItem"/>.
        /// </summary>
        IEnumerable<ReconnectionData> ReconnectDependencies(IEnumerable<IDistributionItem> disconnectedItems);
    }
}
