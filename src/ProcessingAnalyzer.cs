/*
 * Analyzes a whole distribution group on a worker thread. It uses one built-in rule for missing
 * package relationships, followed by whatever group rules the plugin manager provides.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc cref="IProcessingAnalyzer"/>
    public class ProcessingAnalyzer : IProcessingAnalyzer
    {
        private readonly IPluginManager _pluginManager;
        private readonly IAnalyzer<IDistributionGroup> _analyzer;

        /// <summary>
        /// Constructor for dependency injection.
        /// </summary>
        /// <param name="pluginManager"></param>
        /// <param name="analyzer"></param>
        public ProcessingAnalyzer(IPluginManager pluginManager, IAnalyzer<IDistributionGroup> analyzer)
        {
            _pluginManager = pluginManager;
            _analyzer = analyzer;
            // Rules come from the GetAnalysisRules iterator, so plugin rules are fetched again
            // each time the analyzer enumerates it.
            _analyzer.Initialize(GetAnalysisRules);
        }

        private IEnumerable<IAnalysisRule<IDistributionGroup>> GetAnalysisRules()
        {
            yield return new CheckForMissingPackageRelationships();

            foreach (IAnalysisRule<IDistributionGroup> rule in _pluginManager.GetAnalysisRules<IDistributionGroup>())
                yield return rule;
        }

        /// <inheritdoc cref="IProcessingAnalyzer.ProcessingAnalyzeAsync(IDistributionGroup, CancellationToken)"/>
        public async Task ProcessingAnalyzeAsync(IDistributionGroup distributionGroup, CancellationToken token)
        {
            await Task.Run(() =>
            {
                // The token goes both to Task.Run, which skips the work if already cancelled, and
                // to the analyzer itself.
                _analyzer.Analyze(distributionGroup, token);
            }, token);
        }
    }
}
