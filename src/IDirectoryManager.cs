/*
 * Resolves full paths for the staging and output areas of distributions, feeds and distribution
 * groups. Distributions also have separate stage data and stage control paths, while distribution
 * groups get a stage path but no output path.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IDirectoryManager
    {
        string GetStageDirectoryFullPath(IDistribution distribution);
        string GetStageDataDirectoryFullPath(IDistribution distribution);
        string GetStageControlDirectoryFullPath(IDistribution distribution);
        string GetStageDirectoryFullPath(IFeed feed);
        string GetStageDirectoryFullPath(IDistributionGroup distributionGroup);
        string GetOutputDirectoryFullPath(IDistribution distribution);
        string GetOutputDirectoryFullPath(IFeed feed);
        string GetDefaultSolutionDirectory();
        string GetOrCreateDirectoryPath(string path, string basePath);
    }
}
