using NationalInstruments.PackageBuilder.Engine.Models;
using System.Collections.Generic;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface for a plugin's file discovery functionality.
    /// </summary>
    public interface IDiscoveryService
    {   
        /// <summary>
        /// Intended to allow plugins to consume the provided list of sourceItems to do things like create new cohesive
        /// sourceItems based on provided sourceItems, "aggregate" (remove) sourceItems based on provided sourceItems,
        /// modify sourceItems based on provided sourceItems, and disconnect sourceItems based on provided sourceItems.
        /// </summary>
        void DiscoverInputItems(IEnumerable<ISourceItem> inputItems, CancellationToken token, out IEnumerable<ISourceItem> sourceItemsRemoved);

        /// <summary>
        /// The async version of discovery is intended to be used when discovery is called for a solution that has been opened.
        /// This discover docking method is called by SourceDirectories directly and plugins through their serviceLocators during the analysis step.
        /// </summary>
        void DiscoverDependencies(string filePath, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem discoveredSourceItem);
    }
}
