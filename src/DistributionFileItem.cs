/*
 * A distribution item for a file backed by a source item, carrying install flags and the plugin
 * options that apply to its source path. The options are fetched from the plugin service on first
 * read, filtered once against the source's absolute path, and then cached.
 */
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DistributionFileItem : DistributionItem, IDistributionFileItem
    {
        private List<IConfigurationOption> pluginConfigurationOptions;
        private readonly IPluginService pluginService;

        public bool ProcessDuringStaging { get; set; } = true;

        /// <summary>
        /// The item name is taken from the source item; a null source gives a null name.
        /// </summary>
        public DistributionFileItem(ISourceItem sourceItem, string destinationRelativePath, IDistribution ownerDistribution, IPluginService pluginService, IPropertyValidator propertyValidator) 
            : base(sourceItem?.Name, destinationRelativePath, ownerDistribution, propertyValidator)
        {
            this.SourceItem = sourceItem;
            this.pluginService = pluginService;
        }

        public string SourceAbsolutePath => SourceItem?.AbsolutePath;
        
        public bool CreateProgramItem { get; set; }
        public bool ActiveXServer { get; set; }
        public bool InstallToGac { get; set; }

        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                if (pluginConfigurationOptions == null)
                {
                    // Options whose applicability test rejects this file's source path are
                    // dropped. The filter runs only once, so a later change of source item does
                    // not refilter the list.
                    pluginService.GetCopyOfPluginDistributionItemConfigurationOptions(out pluginConfigurationOptions);
                    RemoveConfigurationOptionsThatDoNotApplyToDistributionFileItems(pluginConfigurationOptions);
                }

                return pluginConfigurationOptions;
            }
        }

        private void RemoveConfigurationOptionsThatDoNotApplyToDistributionFileItems(List<IConfigurationOption> list)
        {
            // An option is kept when there is no source path or it has no applicability test; it
            // is removed only when the test exists and returns false.
            list.RemoveAll(o => SourceAbsolutePath != null && o.AppliesToObject != null && !o.AppliesToObject(SourceAbsolutePath));
        }
    }
}
