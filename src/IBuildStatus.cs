/*
 * Build-result record: separate calls report success (with file name and version), failure or
 * invalidation, and the most recent successful build's file is read back through an out parameter.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IBuildStatus
    {
        bool MostRecentBuildSuccessful { get; set; }

        bool BuildEverSuccessful { get; set; }

        string FileName { get; set; }

        string Version { get; set; }

        void GetMostRecentSuccessfulBuild(out string fileName);

        void BuildSuccess(string fileName, string version);

        void BuildFailure();

        void BuildInvalidated();
    }
}
