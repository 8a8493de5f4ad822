/*
 * Defines the analyze, build and clean steps shared by build strategies. The distribution version
 * builds by staging items before constructing the output, analyzes by running rules over the
 * distribution and then each of its items, and cleans by deleting the stage directory. Its
 * constructor registers the rule producers with both analyzers. Derived types must supply
 * ConstructAsync and may override the rule sets or the staging step.
 */
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public abstract class BuildStrategy<T> : IBuildStrategy<T>
    {
        protected BuildStrategy(IFileSystemAccessor fileSystemAccessor)
        {
            FileSystemAccessor = fileSystemAccessor;
        }

        protected IFileSystemAccessor FileSystemAccessor { get; }
        public abstract Task AnalyzeAsync(T model, CancellationToken token);
        public abstract Task BuildAsync(T model, CancellationToken token);
        public abstract Task CleanAsync(T model, CancellationToken token);
    }

    public abstract class DistributionBuildStrategy<T> : BuildStrategy<T>, IDistributionBuildStrategy<T> where T : IDistribution
    {
        protected DistributionBuildStrategy(
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IDistributionStager stager,
            IDirectoryManager directoryManager,
            IAnalyzer<T> distributionAnalyzer,
            IAnalyzer<IDistributionItem> distributionItemAnalyzer,
            IPluginManager pluginManager) : base(fileSystemAccessor)
        {
            Logger = logger;
            _stager = stager;
            DirectoryManager = directoryManager;
            _distributionAnalyzer = distributionAnalyzer;
            _distributionItemAnalyzer = distributionItemAnalyzer;
            _pluginManager = pluginManager;

            // The analyzers receive delegates rather than rule lists. Because GetAnalysisRules is
            // an iterator, plugin rules are fetched anew each time the delegate's result is
            // enumerated. Because the methods are virtual, an override in a derived class is what
            // gets registered.
            distributionAnalyzer.Initialize(GetAnalysisRules);
            distributionItemAnalyzer.Initialize(GetItemAnalysisRules);
        }


        protected ILogger Logger { get; }
        protected IDirectoryManager DirectoryManager { get; }
        private readonly IAnalyzer<T> _distributionAnalyzer;
        private readonly IAnalyzer<IDistributionItem> _distributionItemAnalyzer;
        private readonly IPluginManager _pluginManager;
        private readonly IDistributionStager _stager;

        protected abstract Task ConstructAsync(T distribution, CancellationToken token);

        /// <summary>
        /// Staging completes before ConstructAsync starts; an exception from staging means
        /// construction never runs.
        /// </summary>
        public override async Task BuildAsync(T distribution, CancellationToken token)
        {
            await StageAsync(distribution, token);
            await ConstructAsync(distribution, token);
        }

        public override async Task AnalyzeAsync(T distribution, CancellationToken token)
        {
            // Analysis runs on the thread pool. The token is checked before the distribution and
            // before each item, so cancellation stops between items with an
            // OperationCanceledException.
            await Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                _distributionAnalyzer.Analyze(distribution, token);

                foreach (var distributionItem in distribution.DistributionItems)
                {
                    token.ThrowIfCancellationRequested();
                    _distributionItemAnalyzer.Analyze(distributionItem, token);
                }
            }, token);
        }

        protected virtual System.Collections.Generic.IEnumerable<IAnalysisRule<T>> GetAnalysisRules()
        {
            // The two built-in rules come first, and plugin rules follow in the order the plugin
            // manager yields them.
            yield return new CheckNoDistributionItems<T>();
            yield return new CheckDistributionForValidationErrors<T>();

            foreach (var analysisRule in _pluginManager.GetAnalysisRules<T>())
            {
                yield return analysisRule;
            }
        }

        protected virtual System.Collections.Generic.IEnumerable<IAnalysisRule<IDistributionItem>> GetItemAnalysisRules()
        {
            yield return new CheckDistributionItemForValidationErrors();

            foreach (var analysisRule in _pluginManager.GetAnalysisRules<IDistributionItem>())
            {
                yield return analysisRule;
            }
        }

        public override async Task CleanAsync(T distribution, CancellationToken token)
        {
            await Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                // Only exceptions matching the IO filter are logged, with their message as the
                // parameter, and wrapped in a HandledException whose message begins with "Break
                // build:"; any other exception propagates unchanged.
                try
                {
                    var stageDirectory = DirectoryManager.GetStageDirectoryFullPath(distribution);

                    // Delete the stage directory
                    FileSystemAccessor.DeleteDirectoryRecursively(stageDirectory);
                }
                catch (System.Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // The exception is passed on with its message as context.
                    Logger.LogUserMessageForException(MessageMetadata.ErrorOccurredWhileCleaningOutputDirectory, Operation.Clean, Duration.Stateful, ex, logMessageParameters: new object[] { ex.Message });
                    throw new HandledException($"Break build: {MessageMetadata.ErrorOccurredWhileCleaningOutputDirectory.Message}", ex);
                }
            }, token);
        }

        /// <summary>
        /// Virtual so a derived strategy can replace staging while keeping BuildAsync's
        /// stage-then-construct order.
        /// </summary>
        protected virtual async Task StageAsync(T distribution, CancellationToken token)
        {
            await _stager.StageAsync(distribution, token);
        }
    }
}
