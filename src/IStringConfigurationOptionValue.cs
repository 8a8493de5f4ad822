namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A configuration option value for a string value.
    /// </summary>
    public interface IStringConfigurationOptionValue : IConfigurationOptionValue
    {
        /// <summary>
        /// The string value.
        /// </summary>
        string Value { get; set; }
    }
}
