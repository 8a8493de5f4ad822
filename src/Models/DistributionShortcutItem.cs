/*
 * A shortcut item that follows another distribution item: TargetPath mirrors the target's
 * destination path, and deleting the target deletes the shortcut. Setting Target moves the
 * property-change and Deleted subscriptions from the old target to the new one. When the
 * shortcut's own Deleted fires, it drops its target subscriptions and the self subscription taken
 * in the constructor; all of these go through weak event managers.
 */
using System;
using System.ComponentModel;
using System.Windows;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// A Distribution of Shortcut type
    /// </summary>
    public class DistributionShortcutItem : DistributionItem, IDistributionShortcutItem
    {
        private IDistributionItem _target;

        /// <inheritdoc/>
        public DistributionShortcutItem(string name, string destinationRelativePath, IPropertyValidator propertyValidator) : base(name, destinationRelativePath, propertyValidator)
        {
            // Listens to its own Deleted event so cleanup runs whenever Delete actually removes
            // the item.
            WeakEventManager<IDistributionItem, EventArgs>.AddHandler(this, nameof(Deleted), OnDeleted);
		}

        /// <inheritdoc />
        public string TargetPath => Target?.DestinationRelativePath;

        /// <inheritdoc />
        public IDistributionItem Target
        {
            get => _target;
            set
            {
                // Reassigning the same target skips the swap, so handlers are not added twice.
                if (!ReferenceEquals(_target, value))
                {
                    // Runs before the field changes because the deleted-handler helpers use
                    // _target rather than their argument.
                    RemoveTargetEventHandlers(_target);
                    _target = value;
                    AddTargetEventHandlers(_target);
                }
            }
        }

        private void AddTargetEventHandlers(IDistributionItem target)
        {
            AddTargetPathChangedHandler(target);
            AddTargetDeletedHandler(target);
        }

        private void RemoveTargetEventHandlers(IDistributionItem target)
        {
            RemoveTargetPathChangedHandler(target);
            RemoveTargetDeletedHandler(target);
        }

        private void AddTargetPathChangedHandler(IDistributionItem target)
        {
            if (target != null)
            {
                // nameof(DestinationRelativePath) yields the property name the target also uses,
                // so only changes to that path re-raise TargetPath.
                PropertyChangedEventManager.AddHandler(target, TargetPathChanged,
                    nameof(DestinationRelativePath));
            }
        }

        private void AddTargetDeletedHandler(IDistributionItem target)
        {
            if (target != null)
            {
                WeakEventManager<IDistributionItem, EventArgs>.AddHandler(
                    _target, nameof(Deleted), TargetOnDeleted);
            }
        }

        private void RemoveTargetPathChangedHandler(IDistributionItem target)
        {
            if (target != null)
            {
                PropertyChangedEventManager.RemoveHandler(target, TargetPathChanged,
                    nameof(DestinationRelativePath));
            }
        }

        private void RemoveTargetDeletedHandler(IDistributionItem target)
        {
            if (target != null)
            {
                WeakEventManager<IDistributionItem, EventArgs>.RemoveHandler(
                    _target, nameof(Deleted), TargetOnDeleted);
            }
        }

        private void TargetOnDeleted(object sender, EventArgs e)
        {
            // Delete raises Deleted only if the owner distribution still holds this item, and that
            // event then triggers OnDeleted.
            Delete();
        }

        private void OnDeleted(object sender, EventArgs e)
        {
            // Unhooking from the target stops a later target deletion from calling Delete on an
            // item that is already gone.
            RemoveTargetEventHandlers(_target);
            WeakEventManager<IDistributionItem, EventArgs>.RemoveHandler(this, nameof(Deleted), OnDeleted);
        }

        private void TargetPathChanged(object sender, PropertyChangedEventArgs args)
        {
            OnPropertyChanged(nameof(TargetPath));
        }
    }
}
