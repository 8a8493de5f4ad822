/*
 * Resolves staging locations: a distribution's full stage and stage-data directories, and a target
 * path inside a stage directory.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IStagePaths
    {
        string GetTargetStagePath(string stageDirectory, string destinationRelativePath);
        string GetStageDataDirectoryFullPath(IDistribution distribution);
        string GetStageDirectoryFullPath(IDistribution distribution);
    }
}
