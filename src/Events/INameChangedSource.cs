/*
 * Declares one NameChanged event, typed EventHandler<NameChangedEventArgs>; IPackage inherits it.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine.Events
{
    public interface INameChangedSource
    {
        event EventHandler<NameChangedEventArgs> NameChanged;  
    }
}
