namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Provides the local internal log file path, defined by the <see cref="FilePath"/> property.
    /// </summary>
    public class CustomInternalLogPathProvider : IInternalLogPathProvider
    {
        /// <inheritdoc/>
        public string FilePath { get; }

        /// <summary>
        /// Provides a custom user defined log file path
        /// </summary>
        public CustomInternalLogPathProvider(string internalLogFilePath)
        {
            // The path is stored as given. The logger takes its directory as the internal log
            // folder.
            FilePath = internalLogFilePath;
        }
    }
}
