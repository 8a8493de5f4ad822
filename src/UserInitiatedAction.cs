/*
 * Actions a user can start, with None meaning no action.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public enum UserInitiatedAction
    {
        None,
        Discover,
        Clean,
        Analyze,
        BuildPackages,
        DeployFeeds,
        BuildSolution
    }
}
