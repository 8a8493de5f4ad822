/*
 * Runs a set of analysis rules over a model and logs their combined reports: non-fatal ones as a
 * single warning and fatal ones as a single error. Initialize must supply the rule provider before
 * Analyze is called, and the provider is asked again on every call. A rule that throws is logged
 * and skipped, while cancellation ends the run.
 */
using NationalInstruments.PackageBuilder.Engine.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine.Services
{
    public class Analyzer<T> : IAnalyzer<T>
    {
        private readonly ILogger logger;
        /// <summary>
        /// Must be set by Initialize before Analyze runs.
        /// </summary>
        private Func<IEnumerable<IAnalysisRule<T>>> getAnalysisRules;

        public Analyzer(ILogger logger)
        {
            this.logger = logger;
        }

        public void Initialize(Func<IEnumerable<IAnalysisRule<T>>> getAnalysisRules)
        {
            this.getAnalysisRules = getAnalysisRules;
        }

        public void Analyze(T model, CancellationToken token)
        {
            var allAnalysisResults = new List<IAnalysisReport<T>>();
            var analysisRules = new List<IAnalysisRule<T>>();
            // The rules are fetched fresh on each call and copied into a list before running.
            analysisRules.AddRange(getAnalysisRules.Invoke());
            foreach (var rule in analysisRules)
            {
                // Cancellation is checked before each rule, so a rule that has started is not
                // interrupted here.
                token.ThrowIfCancellationRequested();
                try
                {
                    var analysisResults = rule.Execute(model, token);
                    allAnalysisResults.AddRange(analysisResults);
                }
                catch(OperationCanceledException)
                {
                    // Cancellation is rethrown so the general catch below does not swallow it.
                    throw;
                }
                catch(Exception ex)
                {
                    // The failing rule contributes no reports, because AddRange is never reached;
                    // the remaining rules still run.
                    logger.Error($"Error while executing the analysis rule '{rule.GetType()}'.", Operation.Analyze, Duration.Stateful, ex);
                }
            }

            // Warnings are logged before errors, and neither is logged when its set is empty.
            var nonFatalResults = allAnalysisResults.Where(r => !r.IsFatal).ToArray();
            if (nonFatalResults.Any())
            {
                var details = CreateDetailsFromAnalysisResults(nonFatalResults);
                logger.Warn("Analysis discovered one or more warnings.", Operation.Analyze, Duration.Stateful, logDetails: details);
            }

            var fatalResults = allAnalysisResults.Where(r => r.IsFatal).ToArray();
            if (fatalResults.Any())
            {
                var details = CreateDetailsFromAnalysisResults(fatalResults);
                logger.Error("Analysis discovered one or more errors.", Operation.Analyze, Duration.Stateful, logDetails: details);
            }
        }

        private LogDetails CreateDetailsFromAnalysisResults(IEnumerable<IAnalysisReport<T>> results)
        {
            var logDetailDataList = new List<LogDetailData>();
            foreach (var result in results)
            {
                // Each report becomes one entry holding its message, with its additional details
                // as child entries.
                var detailData = new LogDetailData(new[] { result.Message }, result.AdditionalDetails.Select(detail => new LogDetailData(detail)));
                logDetailDataList.Add(detailData);
            }

            return LogDetails.CreateList(string.Empty, logDetailDataList);
        }
    }
}
