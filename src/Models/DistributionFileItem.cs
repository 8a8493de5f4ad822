using System.Collections.Generic;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// A Distribution of File type
    /// </summary>
    public class DistributionFileItem : DistributionItem, IDistributionFileItem
    {
        private List<IConfigurationOption> _pluginConfigurationOptions;
        private readonly IPluginManager _pluginManager;

        /// <inheritdoc />
        public bool ProcessDuringStaging { get; set; } = true;

        /// <inheritdoc />
        public DistributionFileItem(ISourceItem sourceItem,
            string destinationRelativePath, IPluginManager pluginManager, IPropertyValidator propertyValidator)
            : base(sourceItem?.Name, destinationRelativePath, propertyValidator)
        {
            SourceItem = sourceItem;
            _pluginManager = pluginManager;
        }

        /// <inheritdoc />
        public string SourceAbsolutePath => SourceItem?.AbsolutePath;

        /// <inheritdoc />
        public bool CreateProgramItem { get; set; }

        /// <inheritdoc />
        public bool ActiveXServer { get; set; }

        /// <inheritdoc />
        public bool InstallToGac { get; set; }

        /// <inheritdoc />
        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                // The list is fetched lazily and only once. Later changes to plugins do not
                // refresh it.
                if (_pluginConfigurationOptions == null)
                {
                    _pluginManager.GetCopyOfPluginDistributionItemConfigurationOptions(
                        out _pluginConfigurationOptions);

                    // Filtering depends on SourceAbsolutePath at first access. A later change of
                    // SourceItem does not re-filter the list.
                    RemoveConfigurationOptionsThatDoNotApplyToDistributionFileItems(_pluginConfigurationOptions);
                }
                return _pluginConfigurationOptions;
            }
        }

        private void RemoveConfigurationOptionsThatDoNotApplyToDistributionFileItems(List<IConfigurationOption> list)
        {
            // A copy of the list was already created before this method is called. Hence its
            // safe to amend the list. PluginConfigurationOptions will always create the copy
            // if it does not already exist. It will not be accessible inside PluginManager or
            // PackageBuilderProject.
            list.RemoveAll(o =>
                SourceAbsolutePath != null
                && o.AppliesToObject != null
                && !o.AppliesToObject(SourceAbsolutePath));
        }
    }
}
