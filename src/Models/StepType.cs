/*
 * Process step that triggers a custom execute: install or uninstall.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public enum StepType
    {
        Install,
        Uninstall,
        None
    }
}
