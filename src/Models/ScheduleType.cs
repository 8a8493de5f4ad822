/*
 * Timing of a custom execute relative to its install or uninstall step.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum ScheduleType
    {
        Pre,
        Post,
        Postall,
        None
    }
}
