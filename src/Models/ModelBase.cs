/*
 * Base for models that pair change notification with validation of individual properties. Each
 * SetProperty overload stores the value through NotifyPropertyChanged and then asks the injected
 * validator to check it. Any messages are kept in a dictionary keyed by property name, and
 * ErrorsChanged is raised. RefreshErrors validates every registered property again by reading its
 * current value through reflection. GetErrors, the indexer, Error and GetAllErrors all read that
 * dictionary. Without a validator nothing is ever recorded, so HasErrors stays false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public abstract class ModelBase : NotifyPropertyChanged, IModelBase
    {
        private readonly Dictionary<string, ICollection<string>> _validationErrors = new Dictionary<string, ICollection<string>>();
        private readonly IPropertyValidator _propertyValidator;

        protected ModelBase(IPropertyValidator propertyValidator)
        {
            _propertyValidator = propertyValidator;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            bool didChange = base.SetProperty(ref storage, value, propertyName); 
            // Validation runs even when the value is unchanged, so the rules are evaluated on
            // every assignment.
            ValidateProperty(value, propertyName);           
            return didChange;
        }

        protected virtual bool SetProperty<T>(ref T storage, T value, IEqualityComparer<T> comparer, [CallerMemberName] string propertyName = null)
        {
            bool didChange = base.SetProperty(ref storage, value, comparer, propertyName); 
            ValidateProperty(value, propertyName);           
            return didChange;
        }

        public void RegisterValidationRule(string propertyName, Func<object, string> rule)
        {
            // With no validator the rule is discarded.
            _propertyValidator?.RegisterValidationRule(propertyName, rule);
        }

        private void ValidateProperty<T>(T value, string propertyName)
        {
            var messages = _propertyValidator?.ValidateProperty(propertyName, value);
            // A null result leaves the stored errors alone and raises no event. An empty result
            // clears the errors already stored for this property.
            if (messages != null)
            {
                if (messages.Any())
                {
                    _validationErrors[propertyName] = messages;
                }
                else if (_validationErrors.ContainsKey(propertyName))
                {
                    _validationErrors.Remove(propertyName);
                }
                // Raised whether the errors for this property were added, replaced or cleared.
                RaiseErrorsChanged(propertyName);
            }
        }

        public void RefreshErrors()
        {
            if (_propertyValidator == null)
            {
                return;
            }

            var type = GetType();
            foreach (var propertyName in _propertyValidator.RegisteredProperties)
            {
                // Each registered name must match a public property of the runtime type; otherwise
                // GetProperty returns null and GetValue throws.
                var value = type.GetProperty(propertyName).GetValue(this);
                ValidateProperty(value, propertyName);
            }
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Unknown or empty names return null, not an empty collection.
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            return _validationErrors[propertyName];
        }

        public ReadOnlyDictionary<string, IReadOnlyCollection<string>> GetAllErrors()
        {
            // Copies each message collection into a ReadOnlyCollection, so later validation does
            // not change the returned snapshot.
            return new ReadOnlyDictionary<string, IReadOnlyCollection<string>>(_validationErrors.ToDictionary(e => e.Key, e => (IReadOnlyCollection<string>)new ReadOnlyCollection<string>(e.Value.ToList())));
        }

        private string GetFirstError(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName) || !_validationErrors.ContainsKey(propertyName))
            {
                return null;
            }

            // First() cannot fail here, because ValidateProperty stores only non-empty message
            // collections.
            return _validationErrors[propertyName].First();
        }

        public bool HasErrors => _validationErrors.Any();
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        private void RaiseErrorsChanged(string propertyName)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
        }

        public string this[string propertyName] => GetFirstError(propertyName);

        public string Error
        {
            get
            {
                if (!HasErrors)
                {
                    return null;
                }

                // Returns the first message of whichever entry the dictionary enumerates first.
                // That entry is not necessarily the property that failed most recently.
                return _validationErrors.Values.First().First();
            }
        }

        public abstract string Name { get; set; }
    }
}
