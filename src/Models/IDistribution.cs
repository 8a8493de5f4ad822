using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Set of distribution items that is staged into a stage directory and built into an output
    /// directory.
    /// </summary>
    public interface IDistribution : IBuildableBase, IModelBase, INameChangedSource
    {
        ObservableCollection<IDistributionItem> DistributionItems { get; }

        string OutputDirectory { get; set; }

        /// <summary>
        /// Read only here because the stage location comes from elsewhere.
        /// </summary>
        string StageDirectory { get; }

        /// <summary>
        /// Contains specialized 3rd-party configuration options.
        /// </summary>
        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }

        /// <summary>
        /// Contains relative paths to files that have been added by plugins to the stage directory.
        /// </summary>
        IEnumerable<string> PluginAddedFiles { get;  }

        /// <summary>
        /// Records a file that a plugin added during staging. The path is relative to the stage
        /// directory.
        /// </summary>
        void AddPluginAddedFile(string path);

        bool PrebuildAnalysisEnabled { get; set; }

        /// <summary>
        /// When true, the staging step is bypassed.
        /// </summary>
        bool SkipStaging { get; set; }

        void Delete();
    }

    public interface ISourceDistribution : IDistribution
    {
    }
}
