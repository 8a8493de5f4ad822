namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Model class for representing MSBuild Property values for the Configuration Options
    /// </summary>
    public class StringConfigurationOptionValue : ConfigurationOptionValue, IStringConfigurationOptionValue
    {
        public StringConfigurationOptionValue(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        /// <inheritdoc />
        public override IConfigurationOptionValue Clone()
        {
            return new StringConfigurationOptionValue(Value);
        }

        /// <inheritdoc />
        public override object GetValue()
        {
            return Value;
        }

        /// <inheritdoc />
        public override void SetValue(object value)
        {
            // Null is accepted and stored as null. A non-string value throws InvalidCastException.
            Value = (string)value;
        }
    }
}
