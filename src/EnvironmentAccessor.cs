using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Wraps process and environment queries behind an interface so they can be replaced in tests.
    /// </summary>
    public class EnvironmentAccessor : IEnvironmentAccessor
    {
        #region Process

        /// <summary>
        /// Returns a value indicating whether the current process is a 64-bit process.
        /// </summary>
        public bool Is64BitProcess => Environment.Is64BitProcess;

        /// <summary>
        /// Returns a value indicating whether a 64-bit operating system is running.
        /// </summary>
        public bool Is64BitOperatingSystem => Environment.Is64BitOperatingSystem;

        #endregion

        #region Operating System

        /// <summary>
        /// Returns an <see cref="T:System.OperatingSystem"/> object that contains the current platform identifier and version number.
        /// </summary>
        public OperatingSystem OsVersion => Environment.OSVersion;

        #endregion

        #region Paths

        /// <summary>
        /// Gets the path to the system special folder that is identified by the specified enumeration.
        /// </summary>
        /// <param name="folder">An enumerated constant that identifies a system special folder.</param>
        public string GetFolderPath(Environment.SpecialFolder folder) => Environment.GetFolderPath(folder);

        #endregion

        #region Environment Variables

        /// <summary>
        /// Gets the value of an environment variable for the current process.
        /// </summary>
        /// <param name="variable">The name of an environment variable.</param>
        public string GetEnvironmentVariable(string variable) => Environment.GetEnvironmentVariable(variable);

        #endregion
    }
}
