/*
 * Presents the stage paths of a distribution through one service by passing each request to the
 * target root mapper, the directory manager or the current solution.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc cref="IStagePaths"/>
    public class StagePaths : IStagePaths
    {
        private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;
        private readonly IDirectoryManager _directoryManager;
        private readonly ISolutionProvider _solutionProvider;

        public StagePaths(ITargetRootDirectoryMapper targetRootDirectoryMapper, IDirectoryManager directoryManager, ISolutionProvider solutionProvider)
        {
            _targetRootDirectoryMapper = targetRootDirectoryMapper;
            _directoryManager = directoryManager;
            _solutionProvider = solutionProvider;
        }

        public string GetTargetStagePath(string stageDirectory, string destinationRelativePath)
        {
            // Passed straight to the target root mapper.
            return _targetRootDirectoryMapper.GetTargetStagePath(stageDirectory, destinationRelativePath);
        }

        public string GetStageDataDirectoryFullPath(IDistribution distribution)
        {
            return _directoryManager.GetStageDataDirectoryFullPath(distribution);
        }

        /// <summary>
        /// The processing stage directory of the group that holds the distribution, which
        /// DistributionStager copies from.
        /// </summary>
        public string GetStageDirectoryFullPath(IDistribution distribution)
        {
            // Needs an open solution, because the distribution's group is looked up in the current
            // Solution before the directory manager is asked for its stage directory.
            return _directoryManager.GetStageDirectoryFullPath(_solutionProvider.Solution.GetDistributionGroup(distribution));
        }
    }
}
