/*
 * Runs a caller-supplied set of analysis rules over one model item, logs each non-null report, and
 * breaks the build once all rules have run if any report was at error level. Initialize must be
 * called before Analyze, because Analyze invokes the stored rule factory, and it asks for a fresh
 * rule list on every call. Cancellation is checked before each rule and passed through unchanged.
 * Any other exception from a rule is logged with a generic analysis-error message and rethrown, so
 * later rules do not run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Analyzer
    /// </summary>
    public class Analyzer<T>: IAnalyzer<T>
    {
        private readonly ILogger _logger;
        /// <summary>
        /// Set only by Initialize and invoked once per Analyze call.
        /// </summary>
        private Func<IEnumerable<IAnalysisRule<T>>> _getAnalysisRules;

        /// <summary>
        /// Constructor
        /// </summary>
        public Analyzer(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Initialize the analyzer
        /// </summary>
        public void Initialize(Func<IEnumerable<IAnalysisRule<T>>> getAnalysisRules)
        {
            _getAnalysisRules = getAnalysisRules;
        }

        /// <summary>
        /// Analyze
        /// </summary>
        /// <param name="model">A model item to analyze</param>
        /// <param name="token">A cancellation token</param>
        public void Analyze(T model, CancellationToken token)
        {
            var analysisRules = new List<IAnalysisRule<T>>();
            // AddRange enumerates the factory's sequence completely before the first rule
            // executes.
            analysisRules.AddRange(_getAnalysisRules());

            // The failure is deferred, so every rule still runs and logs its report before the
            // build is broken.
            bool fatal = false;
            foreach (var rule in analysisRules)
            {
                token.ThrowIfCancellationRequested();

                try
                {
                    var result = rule.Execute(model, token);

                    if (result != null)
                    {
                        // A null LogMessageParameters stays null rather than becoming an empty
                        // array.
                        _logger.LogMessage(result.MessageMetadata, Operation.Analyze, Duration.Stateful, GetSourceString(model),
                            logMessageParameters: result.LogMessageParameters?.ToArray(), logDetails: result.LogDetails);

                        // Only Error-level reports make the run fatal; warnings and information
                        // are just logged.
                        if (result.MessageMetadata.Level == LogLevel.Error)
                        {
                            fatal = true;
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // This catch sits ahead of the general one, so a cancellation is not logged as
                    // an analysis error.
                    throw;
                }
                catch (Exception e)
                {
                    _logger.LogUserMessageForException(MessageMetadata.AnErrorOccurredWhilePerformingAnalysis, Operation.Analyze, Duration.Stateful, e);
                    throw;
                }
            }

            if (fatal)
            {
                throw new HandledException("Break build: Fatal analysis error");
            }
        }

        /// <summary>
        /// Returns a source string based on model type
        /// </summary>
        /// <param name="model"></param>
        /// <returns></returns>
        private static string GetSourceString(T model)
        {
            // Distribution groups are logged with a null source; every other model uses its
            // ToString text.
            return model is IDistributionGroup ? null : model.ToString();
        }
    }
}
