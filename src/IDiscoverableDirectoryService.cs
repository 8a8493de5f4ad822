using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /*This is an updated version of the IDiscoveryService that is implemented by both SourceDirectories and VSRelated plugins. 
     * Using IDiscoveryService for VSRelated plugins was problematic because we needed access the IPluginManager from the IDiscovery service IDP, 
     * but the IPluginManager needed to access the VSRelated's IDiscoveryService.*/
    public interface IDiscoverableDirectoryService
    {
        /// <summary>
        /// Uses only the token, so implementations must not depend on the plugin manager during
        /// construction.
        /// </summary>
        void DiscoverDependencies(CancellationToken token);
    }
}
