/*
 * Kinds of transient dependency an ITransientDependency can report.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum TransientDependencyType
    {
        LabVIEWProjectItem,
        PplOverrideItem,
    }
}
