namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Maps source paths to and from the bracketed root directory form.
    /// </summary>
    public interface ISourceRootDirectoryMapper : IRootDirectoryMapper<RootDirectory>
    {
        /// <summary>
        /// Compose the string for the source item based on the portion of the path that starts with the directory in [].
        /// </summary>
        string GetAbsolutePath(string solutionDirectory, string logicalPath, out bool sourceRootFound);

        /// <summary>
        /// Gets a more concise path for a source item.  Currently used for dependency properties.
        /// </summary>
        string GetRelativeSourceRootPath(string solutionDirectory, string absolutePath);
    }
}
