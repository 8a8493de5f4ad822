/*
 * Tallies the outcomes of one user-initiated action and turns them into a logged summary and a
 * process exit code. RecordActionStart sets the current action and zeroes the counters, detail
 * list and logger errors. RecordOperationResult is then called once per finished operation: it
 * updates the counters and, for build and deploy actions, appends a detail table per package or
 * feed. RecordActionEnd logs plugin summaries, those tables and a closing line, then maps the
 * counters to an exit code. All three methods share the current action, the three counters and the
 * detail list, and only RecordActionStart zeroes the counters.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class BuildState : IBuildState
    {
        private UserInitiatedAction _userInitiatedAction = default(UserInitiatedAction);
        private DateTime _dateTimeActionStarted = default(DateTime);
        private int _successes = default(int);
        private int _failures = default(int);
        private int _canceled = default(int);
        /// <summary>
        /// Detail entries built by LogBuildState and LogDeployState during one action; its count
        /// also supplies the running number in each entry's header, and only RecordActionStart
        /// clears it.
        /// </summary>
        private readonly List<LogEntryPayload> _summary = default(List<LogEntryPayload>);
        private readonly ILogger _logger;
        private readonly IDirectoryManager _directoryManager;
        private readonly IPluginManager _pluginManager = default(global::NationalInstruments.PackageBuilder.Engine.IPluginManager);

        public BuildState(ILogger logger, IDirectoryManager directoryManager, IPluginManager pluginManager)
        {
            _logger = logger;
            _directoryManager = directoryManager;
            _pluginManager = pluginManager;

            _summary = new List<LogEntryPayload>();
        }

        public void RecordActionStart(UserInitiatedAction userInitiatedAction)
        {
            // Counters begin at zero for each action; RecordActionEnd leaves them unchanged, so
            // only this call resets them.
            _userInitiatedAction = userInitiatedAction;
            _dateTimeActionStarted = DateTime.Now;
            _successes = 0;
            _failures = 0;
            _canceled = 0;

            // Clearing here drops the tables of the previous action so they are not logged again
            // in the next summary.
            _summary.Clear();

            // The logger's error state is cleared together with the counters at the start of every
            // action.
            _logger.ClearErrors();
            _logger.Info($"======= {UserInitiatedActionConverter.GetAction(_userInitiatedAction)}: Started =======", Operation.Build);
        }

        public ExitCode RecordActionEnd()
        {
            _logger.Info($"======= {UserInitiatedActionConverter.GetAction(_userInitiatedAction)}: Summary =======");

            // Plugin-supplied summary entries are logged before this class's own package and feed
            // tables.
            foreach (LogEntryPayload entry in _pluginManager.GetBuildSummary())
            {
                _logger.Info(entry.Text, Operation.Build, Duration.Transient, 0, null, entry.Details);
            }

            foreach (LogEntryPayload entry in _summary)
            {
                _logger.Info(entry.Text, Operation.Build, Duration.Transient, 0, null, entry.Details);
            }

            // Whole minutes keep the hours, so an action that runs 1 h 2 min 3.45 s shows as
            // "62:03.45".
            var elapsedTime = DateTime.Now - _dateTimeActionStarted;
            // The period in the seconds format is escaped as a literal, so the separator does not
            // depend on the culture.
            string strElapsedTime = $"{(int)elapsedTime.TotalMinutes:00}:" + elapsedTime.ToString(@"ss\.ff", CultureInfo.InvariantCulture);
            string strSummary;

            // Discover reports only whether anything was canceled, not the per-outcome counts;
            // every other action, including None, gets the succeeded, failed and canceled line.
            if (_userInitiatedAction == UserInitiatedAction.Discover)
            {
                strSummary = _canceled > 0
                    ? $"======= {UserInitiatedActionConverter.GetAction(_userInitiatedAction)}: Canceled (elapsed time {strElapsedTime}) ======="
                    : $"======= {UserInitiatedActionConverter.GetAction(_userInitiatedAction)}: Complete (elapsed time {strElapsedTime}) =======";
            }
            else
            {
                strSummary = $"======= {UserInitiatedActionConverter.GetAction(_userInitiatedAction)}: {_successes} {PublicStrings.Succeeded}, " +
                             $"{_failures} {PublicStrings.Failed}, " +
                             $"{_canceled} {PublicStrings.Canceled} (elapsed time {strElapsedTime}) =======";
            }

            _logger.Info(strSummary, Operation.Build);
            // With the action reset to None, results recorded after this call still count failures
            // and cancellations, but they add no successes and no detail tables until the next
            // RecordActionStart.
            _userInitiatedAction = UserInitiatedAction.None;

            // Failures take precedence over cancellations. With 3 succeeded, 1 failed and 2
            // canceled, the result is BuildDeployError and the summary line is also written to
            // standard error. Canceled is returned only when there are no failures and at least
            // one cancellation.
            if (_failures != 0)
            {
                Console.Error.WriteLine(strSummary);
                return ExitCode.BuildDeployError;
            }

            if (_canceled != 0)
            {
                return ExitCode.Canceled;
            }

            return ExitCode.Success;
        }

        /// <summary>
        /// Failures and cancellations are counted for every operation, whatever the current action.
        /// A success counts only when its operation is the one the action is about, so an Analyze
        /// success during BuildPackages adds nothing.
        /// </summary>
        public void RecordOperationResult(OperationResult status, Operation operation, IBuildableBase buildTarget)
        {
            if (status == OperationResult.Failure)
            {
                _failures++;
            }
            else if (status == OperationResult.Canceled)
            {
                _canceled++;
            }

            // Any action not named in the cases, such as None, records no success and no detail
            // table.
            switch (_userInitiatedAction)
            {
                case UserInitiatedAction.Discover:
                    if (status == OperationResult.Success && operation == Operation.Discover)
                    {
                        _successes++;
                    }

                    break;

                case UserInitiatedAction.Analyze:
                    if (status == OperationResult.Success && operation == Operation.Analyze)
                    {
                        _successes++;
                    }

                    break;

                case UserInitiatedAction.Clean:
                    if (status == OperationResult.Success && operation == Operation.Clean)
                    {
                        _successes++;
                    }

                    break;

                case UserInitiatedAction.BuildPackages:
                    if (status == OperationResult.Success && operation == Operation.Build)
                    {
                        _successes++;
                    }

                    // A package gets a detail table when it finishes its build step, or when any
                    // of its operations fails or is canceled. A package that fails analysis
                    // therefore still appears in the summary and is told its build did not
                    // complete successfully, while a successful non-Build operation records
                    // nothing here.
                    if ((operation == Operation.Build || status == OperationResult.Failure || status == OperationResult.Canceled) &&
                        buildTarget is IPackage package)
                    {
                        LogBuildState(package, status, operation);
                        package.BuildComplete(status == OperationResult.Success && operation == Operation.Build);
                    }

                    break;

                case UserInitiatedAction.DeployFeeds:
                    if (status == OperationResult.Success && operation == Operation.Deploy)
                    {
                        _successes++;
                    }
                    // Feeds are logged under the same condition as packages above, but no
                    // completion callback is made.
                    if ((operation == Operation.Deploy || status == OperationResult.Failure || status == OperationResult.Canceled) &&
                        buildTarget is IFeed feed)
                    {
                        LogDeployState(feed, status);
                    }
                    break;

                case UserInitiatedAction.BuildSolution:
                    // A solution build counts both Build and Deploy successes, so one package
                    // built and one feed deployed give 2 succeeded.
                    if (status == OperationResult.Success)
                    {
                        if (operation == Operation.Build || operation == Operation.Deploy)
                        {
                            _successes++;
                        }
                    }

                    // This check and the feed check below are independent, so a failed or canceled
                    // target is logged as a package, as a feed, or as both, depending on which
                    // interfaces it implements.
                    if (operation == Operation.Build || status == OperationResult.Failure || status == OperationResult.Canceled)
                    {
                        if (buildTarget is IPackage solutionPackage)
                        {
                            LogBuildState(solutionPackage, status, operation);
                            solutionPackage.BuildComplete(status == OperationResult.Success && operation == Operation.Build);
                        }
                    }

                    if (operation == Operation.Deploy || status == OperationResult.Failure || status == OperationResult.Canceled)
                    {
                        if (buildTarget is IFeed solutionFeed)
                        {
                            LogDeployState(solutionFeed, status);
                        }
                    }

                    break;
            }
        }

        /// <summary>
        /// Builds a two-column table whose first row pairs the package name with its result. A
        /// "Failed operation" row follows only on failure, then the directories, file name,
        /// versions and architecture. The table is appended to _summary for RecordActionEnd to log.
        /// </summary>
        private void LogBuildState(IPackage package, OperationResult status, Operation operation)
        {
            var buildStateDetails = new List<LogDetailData>();

            var result = new LogDetailData(new[] { package.Name, OperationResultConverter.GetResult(status) }, true, false, false, false);
            buildStateDetails.Add(result);

            if (status == OperationResult.Failure)
            {
                result = new LogDetailData(new[] { "Failed operation", OperationConverter.GetOperation(operation) }, true, false, false, false);
                buildStateDetails.Add(result);
            }

            result = new LogDetailData(new[] { "Output directory", _directoryManager.GetOutputDirectoryFullPath(package) }, true, false, false, false);
            buildStateDetails.Add(result);

            result = new LogDetailData(new[] { "Filename", package.FileName }, true, false, false, false);
            buildStateDetails.Add(result);

            result = new LogDetailData(new[] { "Stage directory", _directoryManager.GetStageDirectoryFullPath(package) }, true, true, false, false);
            buildStateDetails.Add(result);

            result = new LogDetailData(new[] { "Package version", package.Version }, true, true, false, false);
            buildStateDetails.Add(result);

            result = new LogDetailData(new[] { "Display version", package.DisplayVersion }, true, true, false, false);
            buildStateDetails.Add(result);

            result = new LogDetailData(new[] { "Architecture", package.Architecture }, true, true, false, false);
            buildStateDetails.Add(result);

            var summaryDetails = LogDetails.CreateTable(buildStateDetails);

            // Numbering continues across package and feed entries: with two entries already
            // recorded, this one is headed "3) Package ...".
            var index = _summary.Count + 1;
            var header = $"{index}) Package '{package.DisplayName}' {PublicStrings.Build} detailed summary";
            var statusLog = new LogEntryPayload() { Text = header, Details = summaryDetails };
            _summary.Add(statusLog);
        }

        /// <summary>
        /// Same shape as LogBuildState but for a feed: after the feed's result and directories
        /// comes a "Packages" row with an empty value, under which each package product of the feed
        /// becomes a nested row with its own child rows.
        /// </summary>
        public void LogDeployState(IFeed feed, OperationResult status)
        {
            var deployStateDetails = new List<LogDetailData>();

            var result = new LogDetailData(new[] { feed.Name, OperationResultConverter.GetResult(status) }, true, false, false, false);
            deployStateDetails.Add(result);

            result = new LogDetailData(new[] { "Output directory", _directoryManager.GetOutputDirectoryFullPath(feed) }, true, false, false, false);
            deployStateDetails.Add(result);

            result = new LogDetailData(new[] { "Stage directory", _directoryManager.GetStageDirectoryFullPath(feed) }, true, false, false, false);
            deployStateDetails.Add(result);


            var packageDetails = new LogDetailData(new[] { "Packages", string.Empty }, true, false, false, false);
            deployStateDetails.Add(packageDetails);

            // Only products that are package products contribute; other product kinds in the feed
            // are left out of the table.
            var packages = feed.Products.OfType<IPackageProduct>().Select(p => p.Package);
            foreach (var package in packages)
            {
                var packageElement = new LogDetailData(new[] { "Package", $"'{package.Name}'" }, true, false, true, false);
                packageDetails.AddChild(packageElement);

                result = new LogDetailData(new[] { "Display name", package.DisplayName }, true, false, false, false);
                packageElement.AddChild(result);

                if (!package.StoreProduct && !package.LegacyProduct) //store packages will get their version overridden, so products can be different
                {
                    result = new LogDetailData(new[] { "Package version", package.BuildStatus.Version }, true, false, false, false);
                }
                else
                {
                    result = new LogDetailData(new[] { "Package version", package.Version }, true, false, false, false);
                }
                packageElement.AddChild(result);

                result = new LogDetailData(new[] { "Architecture", package.Architecture }, true, false, false, false);
                packageElement.AddChild(result);
            }

            var summaryDetails = LogDetails.CreateTable(deployStateDetails);

            var index = _summary.Count + 1;
            var header = $"{index}) {FeedConverter.GetFeedType(feed)} '{feed.Name}' {PublicStrings.Build} detailed summary";
            var statusLog = new LogEntryPayload() { Text = header, Details = summaryDetails };
            _summary.Add(statusLog);
        }
    }
}
