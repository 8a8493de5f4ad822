/*
 * Raises NameChanged so listeners can react when the implementer's name changes.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface INameChangedSource 
    {
        event EventHandler<NameChangedEventArgs> NameChanged;
    }
}
