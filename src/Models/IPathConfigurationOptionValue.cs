/*
 * Path option value kept in both relative and absolute form.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IPathConfigurationOptionValue : IConfigurationOptionValue
    {
        string RelativePath { get; set; }

        string AbsolutePath { get; set; }
    }
}
