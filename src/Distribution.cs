/*
 * Holds one named output distribution: its items, output directory and plugin options, and keeps
 * each source item's inclusion count in step with the items that point at it. Items live in an
 * observable collection whose change handler raises or lowers
 * SourceItem.DistributionInclusionCount for each added or removed item. A nested collection type
 * makes Clear remove items one at a time, so those counts fall as well. Name and OutputDirectory
 * lose trailing whitespace on set and are checked by validation rules registered in the
 * constructor, including a uniqueness check against the solution's other distributions. Renames
 * raise NameChanged with the old and new names.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NationalInstruments.PackageBuilder.Engine.Events;

namespace NationalInstruments.PackageBuilder.Engine
{
    public abstract class Distribution : ModelBase, IDistribution, INameChangedSource
    { 
        protected readonly ISolution Solution;
        private readonly IFileSystemAccessor fileSystemAccessor;
        private readonly IPluginService pluginService;
        /// <summary>
        /// Filled lazily on the first read of PluginConfigurationOptions and kept from then on;
        /// null means the plugin service has not been asked yet.
        /// </summary>
        private List<IConfigurationOption> pluginConfigurationOptions;
        /// <summary>
        /// Paths are compared ignoring case, so the same path added with different casing is kept
        /// once.
        /// </summary>
        private readonly HashSet<string> pluginAddedFiles = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected string name;
        private string outputDirectory;

        public event EventHandler<NameChangedEventArgs> NameChanged;
        private void RaiseNameChanged(string oldName, string newName)
        {
            NameChanged?.Invoke(this, new NameChangedEventArgs(oldName, newName));
        }

        public ObservableCollection<IDistributionItem> DistributionItems { get; set; }

        public string OutputDirectory
        {
            get { return outputDirectory; }
            set
            {
                // Only trailing whitespace is removed; a null value stays null.
                SetProperty(ref outputDirectory, value?.TrimEnd());
            }
        }

        public bool PrebuildAnalysisEnabled { get; set; }
        public bool SkipStaging { get; set; }

        public IEnumerable<string> PluginAddedFiles => pluginAddedFiles;
        /// <summary>
        /// The output directory joined with the distribution name; null when no file system
        /// accessor was supplied.
        /// </summary>
        public string StageDirectory => fileSystemAccessor?.PathCombine(OutputDirectory, name);

        public sealed override string Name
        {
            get { return name; }
            set
            {
                var oldName = name;
                var newName = value?.TrimEnd();
                // NameChanged below is raised on every set, including when the trimmed value
                // equals the current name, because it does not depend on what SetProperty did.
                SetProperty(ref name, newName);
                RaiseNameChanged(oldName, newName);
            }
        }

        public ICollection<IConfigurationOption> PluginConfigurationOptions
        {
            get
            {
                if (pluginConfigurationOptions == null)
                {
                    // Fetched once; later reads return this same list, so changes made to it by
                    // callers persist.
                    pluginService.GetCopyOfPluginDistributionConfigurationOptions(out pluginConfigurationOptions);
                }

                return pluginConfigurationOptions;
            }
        }

        protected Distribution(string name, ISolution solution, IFileSystemAccessor fileSystemAccessor, IPluginService pluginService, IPropertyValidator propertyValidator)
        : base(propertyValidator)
        {
            Solution = solution;
            this.fileSystemAccessor = fileSystemAccessor;
            this.pluginService = pluginService;

            RegisterValidationRules();

            Name = name;
            // The custom collection makes Clear reach the handler as removals, and the handler is
            // attached before any item is added, so every item is counted.
            DistributionItems = new DistributionItemCollection();
            DistributionItems.CollectionChanged += DistributionItemsOnCollectionChanged;
            PrebuildAnalysisEnabled = true;
        }

        public void AddPluginAddedFile(string path)
        {
            // A path already present, ignoring case, is not added again.
            pluginAddedFiles.Add(path);
        }

        internal void ClearPluginAddedFiles()
        {
            pluginAddedFiles.Clear();
        }

        /// <summary>
        /// Static because it only touches the items' source items. For example, adding two items
        /// that share one source item raises its count by 2, and removing one of them brings it
        /// down by 1. Items without a source item are skipped.
        /// </summary>
        private static void DistributionItemsOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Replace is a Remove of the old items, then an Add of the new ones. Clear removes the
            // items one by one, so a Reset carries none.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var item in e.NewItems)
                    {
                        if (item is IDistributionItem distributionItem && distributionItem.SourceItem != null)
                        {
                            distributionItem.SourceItem.DistributionInclusionCount++;
                        }
                    }
                    break;

                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    foreach (var item in e.OldItems)
                    {
                        if (item is IDistributionItem distributionItem && distributionItem.SourceItem != null)
                        {
                            distributionItem.SourceItem.DistributionInclusionCount--;
                        }
                    }
                    // Once the old items have been counted down, control jumps to the Add branch
                    // so the new items are counted up.
                    if (e.Action == NotifyCollectionChangedAction.Replace)
                    {
                        goto case NotifyCollectionChangedAction.Add;
                    }
                    break;
            }
        }

        /// <summary>
        /// Clear removes the items one at a time, so the handler sees each removed item.
        /// </summary>
        private sealed class DistributionItemCollection : ObservableCollection<IDistributionItem>
        {
            /// <summary>
            /// Removing from the end keeps the index valid and shifts no remaining items.
            /// </summary>
            protected override void ClearItems()
            {
                while (Count > 0)
                {
                    RemoveAt(Count - 1);
                }
            }
        }

        public override string ToString()
        {
            return Name;
        }

        private void RegisterValidationRules()
        {
            // Name gets two rules: uniqueness among the solution's distributions, then a Windows
            // file-name check.
            RegisterValidationRule(nameof(Name), value => ValidateUniqueName((string)value));
            RegisterValidationRule(nameof(Name), value => Validators.ValidateAsWindowsFileName((string)value));
            RegisterValidationRule(nameof(OutputDirectory), value => Validators.ValidateOutputDirectory((string)value));
        }

        private string ValidateUniqueName(string newName)
        {
            // Without a solution or its distribution list there is nothing to compare against, so
            // the name passes.
            if (Solution?.Distributions == null)
                return null;
                
            // Passes when no other distribution's name matches ignoring case; this instance is
            // excluded, so keeping its own name is allowed. For example, with "Main" and "Extra"
            // present, renaming Extra to "MAIN" returns the duplicate-name error.
            if (Solution.Distributions.All(x => (!x.Name.EqualsIgnoreCase(newName)) || x == this))
                return null;

            return PublicStrings.ValidationErrorDuplicateNameProperty;
        }
    }
}
