/*
 * Configuration option value exposing its content as a typed string.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IStringConfigurationOptionValue : IConfigurationOptionValue
    {
        string Value { get; set; }
    }
}
