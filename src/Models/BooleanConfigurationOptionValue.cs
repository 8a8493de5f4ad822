namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Model class for representing MSBuild Property values for the Configuration Options
    /// </summary>
    public class BooleanConfigurationOptionValue : ConfigurationOptionValue, IBooleanConfigurationOptionValue
    {
        public BooleanConfigurationOptionValue(bool value)
        {
            Value = value;
        }

        public bool Value { get; set; }

        /// <inheritdoc />
        public override IConfigurationOptionValue Clone()
        {
            return new BooleanConfigurationOptionValue(Value);
        }

        /// <inheritdoc />
        public override object GetValue()
        {
            return Value;
        }

        /// <inheritdoc />
        public override void SetValue(object value)
        {
            // Throws InvalidCastException for anything but a boxed bool, and
            // NullReferenceException for null.
            Value = (bool)value;
        }
    }
}
