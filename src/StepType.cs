/*
 * Three step kinds; None is last, so default(StepType) is Install.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public enum StepType
    {
        Install,
        Uninstall,
        None,
    }
}
