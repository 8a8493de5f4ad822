using System;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface for a wrapper around <see cref="System.Environment"/> and other basic OS operations.
    /// </summary>
    /// <remarks>
    /// Providing this type as an interface decouples us from the .NET static Environment class, and enables us to more easily
    /// mock its behavior for unit testing.
    /// </remarks>
    public interface IEnvironmentAccessor
    {
        /// <summary>
        /// Gets a value indicating whether this instance is running in the context of a 64 bit process.
        /// </summary>
        /// <remarks>
        /// <see cref="System.Environment.Is64BitProcess"/>
        /// </remarks>
        bool Is64BitProcess { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is running on a 64 bit operating system.
        /// </summary>
        /// <remarks>
        /// <see cref="System.Environment.Is64BitOperatingSystem"/>
        /// </remarks>
        bool Is64BitOperatingSystem { get; }

        /// <summary>
        /// Gets the <see cref="OperatingSystem" /> of the current operating system.
        /// </summary>
        /// <remarks>
        /// <see cref="System.Environment.OSVersion"/>
        /// </remarks>
        OperatingSystem OsVersion { get; }

        /// <summary>
        /// Gets the path to the specified system special folder.
        /// </summary>
        /// <param name="folder">The system special folder.</param>
        /// <returns>The path to the specified system special folder, if that folder physically exists on your computer; otherwise, an empty string
        /// (""). A folder will not physically exist if the operating system did not create it.</returns>
        /// <remarks>
        /// <see cref="System.Environment.GetFolderPath(System.Environment.SpecialFolder, Environment.SpecialFolderOption)"/>
        /// </remarks>
        string GetFolderPath(Environment.SpecialFolder folder);

        /// <summary>
        /// Returns the value of an environment variable.
        /// </summary>
        /// <returns>
        /// The value of the environment variable specified by the <paramref name="variable"/> parameter, or null if the environment variable is not found.
        /// </returns>
        /// <remarks>
        /// <see cref="System.Environment.GetEnvironmentVariable(string)"/>
        /// </remarks>
        string GetEnvironmentVariable(string variable);
    }
}
