using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An object that wraps a list of distributions,
    /// holds state about files physically staged on disk
    /// (<see cref="IDistribution"/>), associates downloadable
    /// content with distributions uploaded to a repository(<see cref="IFeed"/>),
    /// and provides information regarding security (such as
    /// device driver signing).
    /// </summary>
    public interface IDistributionGroup
    {
        /// <summary>
        /// Display name of the group of distributions that are built and cleaned together.
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Members of this group; ISolution.GetDistributionGroup finds the group that owns a
        /// distribution.
        /// </summary>
        Collection<IDistribution> Distributions { get; }
         
        /// <summary>
        /// Staging root; IPluginService.PostStage receives its full path as stageDirectoryFullPath.
        /// </summary>
        string StageDirectory { get; set; }

        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        bool PrebuildAnalysisEnabled { get; set; }

        IEnumerable<IPackageRelationship> MissingPackageRelationships { get; }
    }
}
