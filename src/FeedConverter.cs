/*
 * Maps a buildable feed to its display type name by its runtime type: local repositories and
 * package installers get a name, and anything else, including null, gets an empty string.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class FeedConverter
    {
        public static string GetFeedType(IBuildableBase feed)
        {
            switch (feed)
            {
                case LocalFeed _:
                    return "Local Repository";
                case PackageInstaller _:
                    return "Package Installer";
                default:
                    return string.Empty;
            }
        }
    }
}
