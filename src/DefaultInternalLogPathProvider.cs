using System;
using System.Globalization;
using System.IO;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Provides a sortable date-time string to be attached to the default local internal log file path location
    /// </summary>
    public class DefaultInternalLogPathProvider : IInternalLogPathProvider
    {
        private const string LogFilePrefix = "log-";
        private const string LogFileSuffix = ".txt";

        /// <summary>
        /// Initializes a new instance of the <see cref="DefaultInternalLogPathProvider"/> class.
        /// </summary>
        public DefaultInternalLogPathProvider()
        {
            // The timestamp is captured once at construction, so every read of FilePath from this
            // instance returns the same file name.
            FilePath = BuildFilePath();
        }

        /// <inheritdoc/>
        public string FilePath { get; }

        private string BuildFilePath()
        {
            // The pattern yyyy-MM-dd_HH-mm-ss sorts chronologically as plain text, for example
            // "log-2024-01-05_09-03-07.txt". Logger relies on this when it prunes the oldest files
            // by sorting the names.
            string dateTimeString = string.Format(CultureInfo.InvariantCulture, "{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Now);
            return Path.Combine(Path.Combine(ObnenoPaths.ConfigurationDirectory, "Logs"), LogFilePrefix + dateTimeString + LogFileSuffix);
        }
    }
}
