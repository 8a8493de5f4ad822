using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Named set of distributions that share one stage directory. Clean, analyze and build in
    /// ISolution operate on a whole group.
    /// </summary>
    public interface IDistributionGroup
    {
        string Name { get; set; }

        Collection<IDistribution> Distributions { get; }

        /// <summary>
        /// Shared by every distribution in the group.
        /// </summary>
        string StageDirectory { get; set; }

        /// <summary>
        /// Contains specialized 3rd-party configuration options.
        /// </summary>
        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        bool PreBuildAnalysisEnabled { get; set; }

        /// <summary>
        /// Merges and gets all missing package relationships from child distributions and missing missing package relationships from plugins.
        /// </summary>
        IEnumerable<IPackageRelationship> MissingPackageRelationships { get; }
    }
}
