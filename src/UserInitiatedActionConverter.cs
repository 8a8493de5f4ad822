/*
 * Maps a user-initiated action to its display label from PublicStrings; DeployFeeds uses the
 * Deploy label, BuildSolution the Solution label, and any unlisted value gets an empty string.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static class UserInitiatedActionConverter
    {
        public static string GetAction(UserInitiatedAction userInitiatedAction)
        {
            switch (userInitiatedAction)
            {
                case UserInitiatedAction.Discover:
                    return PublicStrings.Discover;
                case UserInitiatedAction.Analyze:
                    return PublicStrings.Analyze;
                case UserInitiatedAction.Clean:
                    return PublicStrings.Clean;
                case UserInitiatedAction.BuildPackages:
                    return PublicStrings.BuildPackages;
                case UserInitiatedAction.DeployFeeds:
                    return PublicStrings.Deploy;
                case UserInitiatedAction.BuildSolution:
                    return PublicStrings.Solution;
                default:
                    return string.Empty;
            }
        }
    }
}
