/*
 * Four schedule values; a default-initialized ScheduleType is Pre, not None.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public enum ScheduleType
    {
        Pre,
        Post,
        Postall,
        None
    }
}
