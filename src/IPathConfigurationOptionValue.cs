namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A container for a plugin's configuration path property value.
    /// </summary>
    public interface IPathConfigurationOptionValue : IConfigurationOptionValue
    {
        /// <summary>
        /// The relative path.
        /// </summary>
        string RelativePath { get; set; }

        /// <summary>
        /// The absolute path.
        /// </summary>
        string AbsolutePath { get; set; }
    }
}
