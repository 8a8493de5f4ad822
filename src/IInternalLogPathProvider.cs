/*
 * Passed to ILogger.StartInternalLogging to supply the internal log's file path.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IInternalLogPathProvider
    {
        string FilePath { get; }
    }
}
