namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// A generic configuration option value tailored to an extender's requirements.
    /// </summary>
    public interface IConfigurationOptionValue
    {
        /// <summary>
        /// Copies the value so a caller can change the copy without touching the original.
        /// </summary>
        IConfigurationOptionValue Clone();

        /// <summary>
        /// Untyped access to the value, for callers that do not know the concrete option type.
        /// </summary>
        object GetValue();

        void SetValue(object value);
    }

    public interface ICustomConfigurationOptionValue : IConfigurationOptionValue
    {
    }
}
