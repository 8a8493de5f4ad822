using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Represents a sequence of distribution items to be copied to the destination directory
    /// defined by the owner of this Distribution. A Distribution is acquired through two
    /// estimations during the Staging phase.
    /// 1) The user defines the distribution relative paths
    /// 2) The source relative paths from these distribution relative paths are acquired by parsing
    /// physical paths that populate a SourceTreeItem through queries to the environment.
    /// </summary>
    public abstract class Distribution : BuildableBase, IDistribution
    {
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly IPluginManager _pluginManager;
        private List<IConfigurationOption> _pluginConfigurationOptions;

        private string _name;
        private string _outputDirectory;

        private readonly HashSet<string> _pluginAddedFiles =
            new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        protected Distribution(string name, ISolution solution, IFileSystemAccessor fileSystemAccessor,
            IPluginManager pluginManager, IPropertyValidator propertyValidator) : base(propertyValidator)
        {
            Solution = solution;
            _fileSystemAccessor = fileSystemAccessor;
            _pluginManager = pluginManager;

            // Rules are registered before Name is assigned, so the initial name is validated.
            // DistributionItems does not exist yet, but the name rules do not read it.
            RegisterValidationRules();

            Name = name;
            DistributionItems = new DistributionItemCollection();
            // From here on, adding or removing an item keeps OwnerDistribution and the source
            // inclusion count in step with membership.
            DistributionItems.CollectionChanged += DistributionItemsOnCollectionChanged;
            PrebuildAnalysisEnabled = true;
        }

        protected ISolution Solution { get; }

        /// <inheritdoc />
        public ObservableCollection<IDistributionItem> DistributionItems { get; }

        /// <inheritdoc />
        public string OutputDirectory
        {
            get => _outputDirectory;
            set
            {
                var trimmedValue = value?.Trim();

                var solutionFile = Solution?.SaveLocation;
                if (!string.IsNullOrEmpty(solutionFile))
                {
                    // The output directory is stored relative to the solution's folder when
                    // possible. With no saved solution, the trimmed value is kept as given.
                    trimmedValue = NiLongPath.GetDirectoryName(solutionFile).TryGetRelativePath(trimmedValue);
                }

                SetProperty(ref _outputDirectory, trimmedValue);
            }
        }

        /// <inheritdoc />
        public bool PrebuildAnalysisEnabled { get; set; }

        /// <inheritdoc />
        public bool SkipStaging { get; set; }

        /// <inheritdoc />
        public string StageDirectory => _fileSystemAccessor?.PathCombine(OutputDirectory, Name);

        /// <inheritdoc />
        public sealed override string Name
        {
            get => _name;
            set
            {
                var oldName = _name;
                var newName = value?.Trim();
                // NameChanged is raised on every set, even when the trimmed name is unchanged. In
                // that case oldName equals newName.
                SetProperty(ref _name, newName);
                RaiseNameChanged(oldName, newName);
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
                if (_pluginConfigurationOptions == null)
                {
                    // The plugin manager returns a copy, so edits to this list stay with this
                    // distribution.
                    _pluginManager.GetCopyOfPluginDistributionConfigurationOptions(
                        out _pluginConfigurationOptions);
                }
                return _pluginConfigurationOptions;
            }
        }

        /// <inheritdoc />
        public event EventHandler<NameChangedEventArgs> NameChanged;

        /// <inheritdoc />
        public void AddPluginAddedFile(string path)
        {
            // Paths are kept case-insensitively, so duplicates that differ only in case are stored
            // once.
            _pluginAddedFiles.Add(path);
        }

        /// <inheritdoc />
        public void Delete()
        {
            // This iterates over a snapshot, because each Delete removes its item from
            // DistributionItems.
            foreach (var distributionItem in DistributionItems.ToArray())
            {
                distributionItem.Delete();
            }

            // Throws if Solution is null.
            Solution.Distributions.Remove(this);
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }

        internal void ClearPluginAddedFiles()
        {
            _pluginAddedFiles.Clear();
        }

        /// <inheritdoc />
        public IEnumerable<string> PluginAddedFiles => _pluginAddedFiles;

        private void RaiseNameChanged(string oldName, string newName)
        {
            NameChanged?.Invoke(this, new NameChangedEventArgs(oldName, newName));
        }

        private void DistributionItemsOnCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    foreach (var distributionItem in e.NewItems)
                    {
                        var distItem = distributionItem as IDistributionItem;

                        // Missing sources are not counted. If an item's source becomes missing
                        // while the item is in the collection, the later decrement is skipped and
                        // the count stays raised.
                        if (distItem?.SourceItem != null && !distItem.SourceItem.IsMissing)
                        {
                            distItem.SourceItem.DistributionInclusionCount++;
                        }

                        if (distItem != null)
                        {
                            // The owner is set after the count is updated. Items that are not
                            // IDistributionItem are ignored.
                            distItem.OwnerDistribution = this;
                        }
                    }
                    break;

                // Replace is a Remove of the old items, then an Add of the new ones. Clear removes
                // the items one by one, so a Reset carries none; Move changes no owner or count.
                case NotifyCollectionChangedAction.Remove:
                case NotifyCollectionChangedAction.Replace:
                    foreach (var distributionItem in e.OldItems)
                    {
                        var distItem = distributionItem as IDistributionItem;

                        if (distItem?.SourceItem != null && !distItem.SourceItem.IsMissing)
                        {
                            distItem.SourceItem.DistributionInclusionCount--;
                        }

                        if (distItem != null)
                        {
                            distItem.OwnerDistribution = null;
                        }
                    }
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
            protected override void ClearItems()
            {
                while (Count > 0)
                {
                    RemoveAt(Count - 1);
                }
            }
        }

        private void RegisterValidationRules()
        {
            RegisterValidationRule(
                nameof(Name),
                value => ValidateUniqueName((string)value));

            RegisterValidationRule(
                nameof(Name),
                value => Validators.ValidateAsWindowsFileName((string)value));

            RegisterValidationRule(
                nameof(OutputDirectory),
                value => Validators.ValidateOutputDirectory((string)value));
        }

        /// <summary>
        /// Names are compared case-insensitively against the other distributions in the solution,
        /// and this distribution is excluded.
        /// </summary>
        private string ValidateUniqueName(string newName)
        {
            // With no solution or no distribution list, any name passes.
            if (Solution?.Distributions == null)
            {
                return null;
            }

            var nameInUse =
                Solution.Distributions.Any(x => StringExtensions.OrdinalEquals(x.Name, newName, true)
                                            && !ReferenceEquals(x, this));

            return nameInUse ? PublicStrings.ValidationErrorDuplicateNameProperty : null;
        }
    }
}
