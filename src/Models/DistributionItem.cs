using System;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.ErrorCodes;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <inheritdoc />
    public class DistributionItem : ModelBase, IDistributionItem
    {
        private ISourceItem _sourceItem;
        private string _name;
        private string _destinationRelativePath;
        private IDistribution _ownerDistribution;

        private bool _connected = true;

        /// <inheritdoc />
        public DistributionItem(string name, string destinationRelativePath, IPropertyValidator propertyValidator) : base(propertyValidator)
        {
            // Rules are registered before the first assignments so that the initial Name is
            // validated too.
            RegisterValidationRules();

            // The Name rules read DestinationRelativePath, which is still null at this point, so
            // the directory part is empty during this first check.
            Name = name;
            DestinationRelativePath = destinationRelativePath;
        }

        /// <inheritdoc />
        public string DestinationRelativePath
        {
            get => _destinationRelativePath;
            set => SetProperty(ref _destinationRelativePath, value);
        }

        /// <summary>
        /// When non-null, the DestinationRelativePath should be used during staging instead of the original DestinationRelativePath.
        /// This is necessary for our current implementations of SpecialDirectories.NIPropDependsToLVData in special circumstances.
        /// </summary>
        public string DestinationRelativePathStagingOverride { get; set; }

        /// <summary>
        /// Indicates whether this distribution item is still connected to its source (or is the source itself) in a given target
        /// environment.
        /// </summary>
        public bool Connected
        {
            get => _connected;
            private set => SetProperty(ref _connected, value);
        }

        /// <inheritdoc />
        public sealed override string Name
        {
            get => _name;
            // Names are stored trimmed, and null stays null.
            set => SetProperty(ref _name, value?.Trim());
        }

        /// <inheritdoc />
        public ISourceItem SourceItem
        {
            get => _sourceItem;
            // Sources compare by reference, so an equal but distinct source still raises a change.
            set => SetProperty(ref _sourceItem, value, ObjectReferenceEqualityComparer<ISourceItem>.Default);
        }

        /// <inheritdoc />
        public IDistribution OwnerDistribution
        {
            get => _ownerDistribution;
            set => SetProperty(ref _ownerDistribution, value);
        }

        /// <inheritdoc />
        public void MoveToDistribution(IDistribution newDistribution)
        {
            if (ReferenceEquals(OwnerDistribution, newDistribution))
            {
                return;
            }

            // Removing the item from its old owner's collection lets that collection's handler
            // clear OwnerDistribution and decrement the inclusion count. Adding it to the new
            // collection sets both again.
            OwnerDistribution?.DistributionItems.Remove(this);

            newDistribution?.DistributionItems.Add(this);
        }

        /// <summary>
        /// Sever the connection between this distribution item and its source. The distribution item retains references to the source
        /// item and its name.
        /// This should be used to mark dist items that do not belong to a given target environment in deployments of a given solution.
        /// </summary>
        public void Disconnect()
        {
            Connected = false;
            // Throws if there is no source item. Calling this twice decrements the count twice.
            _sourceItem.DistributionInclusionCount--;
        }

        /// <summary>
        /// This method should be called when the target environment of a solution containing this distribution item changes. This way,
        /// the distribution item would be renamed and its should point to the correct destination directory name in the new target environment.
        /// </summary>
        /// <param name="newSourceItem">The source item that should be matched with this distribution item.</param>
        public void Reconnect(ISourceItem newSourceItem)
        {
            // This assumes DestinationRelativePath ends with the current Name. For example,
            // "bin\\a.dll" with Name "a.dll" keeps "bin\\", and with a new name "b.dll" the result
            // is "bin\\b.dll". If the path is shorter than Name, Substring throws.
            var path = NiLongPath.Combine(DestinationRelativePath.Substring(0, DestinationRelativePath.Length - Name.Length),
                newSourceItem.Name);

            // The source is set before the rename, because Name is taken from the new source.
            SourceItem = newSourceItem;

            Name = SourceItem.Name;
            DestinationRelativePath = path;
            // Unlike the collection handler, this increments even when the source is missing.
            newSourceItem.DistributionInclusionCount++;
            Connected = true;
        }

        /// <inheritdoc />
        public void Delete()
        {
            // Deleted is raised only for items that are actually in an owner's collection, so a
            // second call does nothing.
            if (OwnerDistribution?.DistributionItems.Contains(this) ?? false)
            {
                MoveToDistribution(null);
                RaiseDeleted();
            }
        }

        /// <inheritdoc />
        public override string ToString()
        {
            return Name;
        }

        /// <inheritdoc />
        public event EventHandler Deleted;

        private void RaiseDeleted()
        {
            Deleted?.Invoke(this, new EventArgs());
        }

        private void RegisterValidationRules()
        {
            RegisterValidationRule(
                nameof(Name),
                value => Validators.ValidateAsWindowsFileName((string)value));
            // The path-length check combines the destination's directory with the proposed name.
            RegisterValidationRule(
                nameof(Name),
                value => Validators.ValidatePathLength(NiLongPath.GetDirectoryName(DestinationRelativePath) ?? string.Empty, (string)value));
            RegisterValidationRule(
                nameof(Name),
                value => ValidateUniqueName((string)value));
        }

        private string ValidateUniqueName(string newName)
        {
            var destinationPathContainingNewName =
                NiLongPath.Combine(NiLongPath.GetDirectoryName(DestinationRelativePath) ?? string.Empty, newName);

            // With no owner, this passes null, and the result depends on how Validators treats it.
            // Existing full destination paths are compared against the new full path.
            var existingDestinationPaths = OwnerDistribution?.DistributionItems?
                .Except(new DistributionItem[] { this })
                .Select(distributionItem => distributionItem.DestinationRelativePath);

            return Validators.ValidateUniqueName(destinationPathContainingNewName, existingDestinationPaths);
        }
    }
}
