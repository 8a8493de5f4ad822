/*
 * Keeps a package's build history: one flag for the last attempt, one for any success, and the
 * file name and version of the last success; a failure leaves those in place and an invalidation
 * erases them.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public class BuildStatus : IBuildStatus
    {
        private string _version;

        // Interface implementations
        public bool MostRecentBuildSuccessful { get; set; } = false;
        public bool BuildEverSuccessful { get; set; } = false;
        public string FileName { get; set; }

        public string Version
        {
            // Reads as "none" until a build has succeeded, even if a version was assigned, and
            // again after BuildInvalidated.
            get => BuildEverSuccessful ? _version : "none";
            set => _version = value;
        }


        public void BuildSuccess(string fileName, string version)
        {
            // Update our internal state
            MostRecentBuildSuccessful = true;
            BuildEverSuccessful = true;
            FileName = fileName;
            Version = version;
        }

        public void BuildFailure()
        {
            MostRecentBuildSuccessful = false;
        }

        public void GetMostRecentSuccessfulBuild(out string fileName)
        {
            // Yields an empty string when no build has ever succeeded.
            fileName = string.Empty;
            if (BuildEverSuccessful)
            {
                fileName = FileName;
            }
        }

        public void BuildInvalidated()
        {
            // Update our internal state
            MostRecentBuildSuccessful = false;
            BuildEverSuccessful = false;
            FileName = string.Empty;
            Version = string.Empty;
        }
    }
}
