/*
 * Rules are registered per property name and each maps a value to a string; ValidateProperty
 * returns a collection of those strings.
 */
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IPropertyValidator
    {        
        void RegisterValidationRule(string propertyName, System.Func<object, string> rule);

        ICollection<string> ValidateProperty(string propertyName, object value);

        IEnumerable<string> RegisteredProperties { get; }
    }
}
