/*
 * Gives feed strategies a build that stages and then constructs, analysis of the feed and each of
 * its products on the thread pool, and a clean that deletes the feed's stage directory; derived
 * types supply staging and construction.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    internal abstract class FeedBuildStrategy<T> : BuildStrategy<T>, IFeedBuildStrategy<T> where T : IFeed
    {
        protected FeedBuildStrategy(
            IFileSystemAccessor fileSystemAccessor,
            ILogger logger,
            IDirectoryManager directoryManager,
            IAnalyzer<T> feedAnalyzer,
            IAnalyzer<IProduct> productAnalyzer) : base(fileSystemAccessor)
        {
            Logger = logger;
            DirectoryManager = directoryManager;
            _feedAnalyzer = feedAnalyzer;
            _productAnalyzer = productAnalyzer;

            // Feed rules are fixed to the two built-in checks with no plugin rules, and the
            // product analyzer is given an empty rule set.
            feedAnalyzer.Initialize(GetAnalysisRules);
            productAnalyzer.Initialize(GetProductAnalysisRules);
        }

        protected ILogger Logger { get; }
        protected IDirectoryManager DirectoryManager { get; }

        private readonly IAnalyzer<T> _feedAnalyzer;
        private readonly IAnalyzer<IProduct> _productAnalyzer;

        public override async Task AnalyzeAsync(T feed, CancellationToken token)
        {
            await Task.Run(() =>
            {
                token.ThrowIfCancellationRequested();

                // The token is checked once before the feed is analyzed; between products it is
                // only passed on to the analyzer.
                _feedAnalyzer.Analyze(feed, token);

                foreach (var product in feed.Products)
                {
                    _productAnalyzer.Analyze(product, token);
                }
            }, token);
        }

        private IEnumerable<IAnalysisRule<T>> GetAnalysisRules()
        {
            yield return new CheckPackagesBuilt<T>();
            yield return new CheckFeedForValidationErrors<T>();
        }

        protected IEnumerable<IAnalysisRule<IProduct>> GetProductAnalysisRules() => Enumerable.Empty<IAnalysisRule<IProduct>>();

        /// <summary>
        /// Staging completes before construction starts; an exception from StageAsync means
        /// ConstructAsync is not called.
        /// </summary>
        public override async Task BuildAsync(T model, CancellationToken token)
        {
            await StageAsync(model, token);
            await ConstructAsync(model, token);
        }

        protected abstract Task StageAsync(T feed, CancellationToken token);
        protected abstract Task ConstructAsync(T model, CancellationToken token);

        public override async Task CleanAsync(T model, CancellationToken token)
        {
            await Task.Run(() =>
            {
                try
                {
                    // Here the cancellation check sits inside the try, so an exception it throws
                    // reaches the catch filter, which decides whether it is logged and wrapped.
                    token.ThrowIfCancellationRequested();

                    var stageDirectory = DirectoryManager.GetStageDirectoryFullPath(model);

                    // Delete the stage directory
                    FileSystemAccessor.DeleteDirectoryRecursively(stageDirectory);
                }
                catch (System.Exception ex) when (ExceptionFilter.IO(ex))
                {
                    // The exception's own message is the logged parameter, and the wrapped
                    // HandledException starts with "Break build:".
                    Logger.LogUserMessageForException(MessageMetadata.ErrorOccurredWhileCleaningOutputDirectory, Operation.Clean, Duration.Stateful, ex, logMessageParameters: new object[] { ex.Message });
                    throw new HandledException($"Break build: {MessageMetadata.ErrorOccurredWhileCleaningOutputDirectory.Message}", ex);
                }
            }, token);
        }
    }
}
