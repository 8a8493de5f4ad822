namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Gives the display text of a user action.
    /// </summary>
    public static class UserInitiatedActionConverter
    {
        public static string GetAction(UserInitiatedAction userInitiatedAction)
        {
            switch (userInitiatedAction)
            {
                case UserInitiatedAction.Discover:
                    return "Discover";
                case UserInitiatedAction.Analyze:
                    return "Analyze";
                case UserInitiatedAction.Clean:
                    return "Clean";
                case UserInitiatedAction.BuildPackages:
                    return "Build Packages";
                // DeployFeeds and BuildPackages share their text with the matching Operation
                // values.
                case UserInitiatedAction.DeployFeeds:
                    return "Build Installers & Repositories";
                case UserInitiatedAction.BuildSolution:
                    return "Build Solution";
                // Values not listed give an empty string.
                default:
                    return string.Empty;
            }
        }
    }
}
