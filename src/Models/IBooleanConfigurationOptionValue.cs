/*
 * Configuration option value exposing its content as a typed boolean.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IBooleanConfigurationOptionValue : IConfigurationOptionValue
    {
        bool Value { get; set; }
    }
}
