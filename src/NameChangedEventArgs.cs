using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Provides data for the
    /// <see cref="INameChangedSource.NameChanged"/>
    /// event.
    /// </summary>
    public class NameChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets the old name.
        /// </summary>
        public string OldName { get; }

        /// <summary>
        /// Gets the new name.
        /// </summary>
        public string NewName { get; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="NameChangedEventArgs"/>
        /// class and assigns values to the
        /// <see cref="OldName"/>
        /// and 
        /// <see cref="NewName"/>
        /// properties.
        /// </summary>
        /// <param name="oldName">
        ///  A <see cref="string"/>
        ///  that gets passed to the
        ///  <see cref="OldName"/>
        ///  property.
        /// </param>
        /// <param name="newName">
        ///  A <see cref="string"/>
        ///  that gets passed to the
        ///  <see cref="NewName"/>
        ///  property.
        /// </param>
        public NameChangedEventArgs(string oldName, string newName)
        {
            // Both names are stored as given, including null. They cannot change afterwards, since
            // the properties have no setter.
            OldName = oldName;
            NewName = newName;
        }
    }
}
