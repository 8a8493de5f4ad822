/*
 * Keeps an ordered list of rules for each property name, where each rule turns a value into a
 * problem text; validation runs every rule for that name and gathers the non-empty texts.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class PropertyValidator : IPropertyValidator
    {
        private readonly Dictionary<string, ICollection<Func<object, string>>> _validationRules = new Dictionary<string, ICollection<Func<object, string>>>();

        public void RegisterValidationRule(string propertyName, Func<object, string> rule)
        {
            if (!_validationRules.ContainsKey(propertyName))
            {
                // The first rule for a name creates its list and later rules are appended, so
                // rules run in the order they were registered.
                _validationRules[propertyName] = new List<Func<object, string>> { rule };
                return;
            }
            _validationRules[propertyName].Add(rule);
        }

        public ICollection<string> ValidateProperty(string propertyName, object value)
        {
            ICollection<string> problemDescriptions = new List<string>();
            if (!_validationRules.ContainsKey(propertyName))
            {
                // Null, not an empty list, means no rules exist for this name, while an empty list
                // means every rule passed.
                return null;
            }
            foreach (Func<object, string> rule in _validationRules[propertyName])
            {
                string description = rule(value);
                if (!string.IsNullOrEmpty(description))
                {
                    problemDescriptions.Add(description);
                }
            }
            return problemDescriptions;
        }

        public IEnumerable<string> RegisteredProperties => _validationRules.Keys;
    }
}
