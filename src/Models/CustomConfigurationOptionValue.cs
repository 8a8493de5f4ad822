namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// This abstract class implements the IConfigurationOptionValue interface to be used by plug-in
    /// developers for the use of custom configuration options in their plug-in.
    /// </summary>
    public abstract class CustomConfigurationOptionValue : ConfigurationOptionValue, ICustomConfigurationOptionValue
    {
    }
}
