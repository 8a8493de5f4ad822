using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// The Distribution Group
    /// </summary>
    public class DistributionGroup : IDistributionGroup
    {
        private readonly IPluginManager _pluginManager;
        private List<IConfigurationOption> _pluginConfigurationOptions;
        private string _stageDirectory;

        /// <inheritdoc />
        public DistributionGroup(string name, IPluginManager pluginManager)
        {
            // This group does not validate names or raise change notifications. Only
            // PluginConfigurationOptions depends on the plugin manager.
            _pluginManager = pluginManager;
            Name = name;
            Distributions = new ObservableCollection<IDistribution>();
            PreBuildAnalysisEnabled = true;
            // The default stage directory is a fixed relative name. Changing it later raises no
            // notification.
            StageDirectory = "ProcessingStage";
        }

        /// <inheritdoc />
        public Collection<IDistribution> Distributions { get; }

        /// <inheritdoc />
        public string StageDirectory
        {
            get => _stageDirectory;
            set => _stageDirectory = value;
        }

        /// <inheritdoc />
        public string Name { get; set; }

        /// <inheritdoc />
        public bool PreBuildAnalysisEnabled { get; set; }

        /// <inheritdoc />
        public IEnumerable<IPackageRelationship> MissingPackageRelationships
        {
            get
            {
                // Only distributions that are also IPackage contribute. Each package's missing
                // relationships are concatenated in collection order.
                return Distributions.OfType<IPackage>()
                    .SelectMany(package => package.MissingPackageRelationships);
            }
        }

        /// <summary>
        /// Returns a COPY of the IConfigurationOption list that is populated by the plugin manager.
        /// If the list is empty, it queries the plugin manager to get a copy of the list and assigns
        /// the same to a class-private list.
        /// </summary>
        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                // The list is fetched on first access and cached, and each group holds its own
                // copy.
                if (_pluginConfigurationOptions == null)
                {
                    _pluginManager.GetCopyOfPluginDistributionConfigurationOptions(
                        out _pluginConfigurationOptions);
                }
                return _pluginConfigurationOptions;
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }
    }
}
