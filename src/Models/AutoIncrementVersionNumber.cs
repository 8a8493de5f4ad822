/*
 * Value type of IPackage.AutoIncrementVersion, naming which automatic increment applies, if any.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum AutoIncrementVersionNumber
    {
        None,
        Update,
        Build
    }
}
