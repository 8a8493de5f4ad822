/*
 * Numeric process exit codes: zero means success, and each failure or cancellation category has
 * its own nonzero value.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public enum ExitCode : int
    {
        Success = 0,
        GeneralError = 1,
        CommandLineError = 2,
        BuildDeployError = 3,
        Canceled = 4,
        SolutionLoadError = 5,
        SolutionSaveError = 6
    }
}
