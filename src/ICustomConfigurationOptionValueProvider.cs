using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;
using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    // Our DTO serialization machinery only handles primitives and specifically designated DTO classes. This
    // intent of this type is to be provided by plugins (of any type) to encapsulate conversions from any CustomConfigurationOptionValue to
    // any CustomConfigurationOptionValueDto and vice versa.
    public interface ICustomConfigurationOptionValueProvider
    {
        // Enumerate custom axml ConfigurationOptionValue types this plugin supports (types of the objects that may be passed to
        // Convert).
        IEnumerable<Type> ConfigurationOptionValueTypes { get; }

        // Enumerate custom axml -DTO classes. We need this to be able to build the DTO classes all at once at startup instead of
        // reflection-registering it every time we encounter a new one (that was really slow).
        IEnumerable<Type> ConfigurationOptionValueDtoTypes { get; }

        // Convert type in ConfigurationOptionValueTypes into the corresponding type in ConfigurationOptionValueDtoTypes
        CustomConfigurationOptionValueDto Convert(ICustomConfigurationOptionValue value);

        // Convert type in ConfigurationOptionValueDtoTypes into the corresponding type in ConfigurationOptionValueTypes.
        ICustomConfigurationOptionValue Convert(CustomConfigurationOptionValueDto valueDto);
    }
}
