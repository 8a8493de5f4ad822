using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using NationalInstruments.PackageBuilder.ErrorCodes;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A logging service used to provide feedback to the user about how their build request is being processed.
    /// </summary>
    public class Logger : ILogger
    {
        /// <summary>
        /// Both collections are changed only through DispatchIfRequired, so collection-changed
        /// events are raised on the captured context when one exists.
        /// </summary>
        private readonly ObservableCollection<ILogEntry> _publicLogEntries = new ObservableCollection<ILogEntry>();
        private readonly ObservableCollection<ILogEntry> _errors = new ObservableCollection<ILogEntry>();

        private readonly SynchronizationContext _defaultSynchronizationContext;

        /// <summary>Gets the log entries.</summary>
        public ReadOnlyObservableCollection<ILogEntry> LogEntries { get; }

        /// <summary>Gets the list of errors.</summary>
        public ReadOnlyObservableCollection<ILogEntry> Errors { get; }

        /// <summary>
        /// Controls whether logging should also be done to the screen.
        /// When this is <c>false</c>, nothing is logged to the screen.
        /// </summary>
        public bool LogToScreen { get; set; }

        /// <summary>
        /// When <see cref="LogToScreen"/> is <c>true</c>, this controls what gets logged (true: all details; false: just log text).
        /// </summary>
        public bool ScreenShowAdditionalDetails { get; set; }

        /// <summary>
        /// Gets the full path to the folder that contains the internal log for the current instance of Package Builder.
        /// </summary>
        public string InternalLogFolderPath { get; private set; }

        /// <summary>
        /// Gets the full path to the log file for the current instance of Package Builder.
        /// </summary>
        public string UserLogFilePath { get; private set; }

        private const string UserLogFilePrefix = "log-";
        private const string UserLogFileSuffix = ".txt";
        /// <summary>
        /// Pruning starts once the folder holds more than this many files.
        /// </summary>
        private const int MaxNumInternalLogFiles = 1000;

        private StreamWriter _internalLogWriter;
        private StreamWriter _solutionLogWriter;
        private IFileSystemAccessor _fileSystemAccessor;
        private IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;
        private string _nipmVersion;

        /// <summary>
        /// Initializes a new instance of the <see cref="Logger"/> class.
        /// </summary>
        public Logger(IEnvironmentAccessor environmentAccessor)
        {
            LogEntries = new ReadOnlyObservableCollection<ILogEntry>(_publicLogEntries);
            Errors = new ReadOnlyObservableCollection<ILogEntry>(_errors);

            LoggingUtilities.Config(environmentAccessor);
            // The context is captured from the constructing thread, usually the UI thread. A null
            // context means actions always run inline.
            _defaultSynchronizationContext = SynchronizationContext.Current;
        }

        /// <summary>
        /// Start internal logging.
        /// </summary>
        public void StartInternalLogging(IFileSystemAccessor fileSystemAccessor, IDirectoryManager directoryManager,
            IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper, IInternalLogPathProvider internalLogFilePathProvider)
        {
            _fileSystemAccessor = fileSystemAccessor;
            _packageManagerWrapper = packageManagerWrapper;

            try
            {
                // The folder of the provider's path is kept, and pruning later lists every file in
                // it.
                InternalLogFolderPath = Path.GetDirectoryName(internalLogFilePathProvider.FilePath);

                // Only create the folder if there is one and it's not the root; a bare file name
                // is opened in the working directory.
                if (!string.IsNullOrEmpty(InternalLogFolderPath) && Path.GetPathRoot(InternalLogFolderPath) != InternalLogFolderPath)
                {
                    fileSystemAccessor.CreateDirectory(InternalLogFolderPath);
                }
                
                // false overwrites any existing file with the same name.
                _internalLogWriter = fileSystemAccessor.GetFileStreamWriter(internalLogFilePathProvider.FilePath, false);
                // Entries reach the disk as they are written, even if the process exits without
                // stopping logging.
                _internalLogWriter.AutoFlush = true;

                Internal("Internal logging started");
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // A failure to open the file is logged as an entry. Startup continues without an
                // internal log.
                LogMessage(MessageMetadata.InternalLogFileOpenFailed, Operation.None, Duration.Transient, null, new object[] { internalLogFilePathProvider.FilePath });
            }

            try
            {
                _packageManagerWrapper.GetNipmVersion(out var major, out var minor, out var build, out var revision);
                _nipmVersion = $"{major}.{minor}.{build}.{revision}";
            }
            catch (Exception)
            {
                _nipmVersion = "Unknown";
                // The error is rethrown after the version is set to "Unknown", and the finally
                // block still logs the system summary with that value.
                throw;
            }
            finally
            {
                // Runs on both success and failure, so the internal log always records the system
                // state.
                LogStaticSystemState();
            }
        }

        /// <summary>
        /// Start solution logging.
        /// </summary>
        public void StartSolutionLogging(string solutionPath, string solutionName)
        {
            try
            {
                // For solution log files, we want them side-by-side in the solution path directory, because its likely they have
                // specified and read from the log file even after closing Package Builder.
                UserLogFilePath = NiLongPath.Combine(_fileSystemAccessor.GetDirectoryName(solutionPath),
                    UserLogFilePrefix + solutionName + UserLogFileSuffix);

                // Depends on StartInternalLogging having set _fileSystemAccessor first, otherwise
                // this throws a NullReferenceException that the IO filter does not catch.
                _solutionLogWriter = _fileSystemAccessor.GetFileStreamWriter(UserLogFilePath, false);
                _solutionLogWriter.AutoFlush = true;

                string info = PublicStrings.SolutionLogFileOpened.FormatUserText(UserLogFilePath);
                // Written after the writer is set, so the solution log starts with its own open
                // message.
                Info(info, Operation.None, Duration.Transient);

                // Errors left from a previous solution are dropped before the summary is written.
                ClearErrors();
                LogStaticSystemState();
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex))
            {
                // UserLogFilePath may already hold the new path, even if opening the writer
                // failed.
                LogMessage(MessageMetadata.SolutionLogFileOpenFailed, Operation.None, Duration.Transient, null, new object[] { UserLogFilePath });
            }
        }

        /// <summary>
        /// Stop solution logging.
        /// </summary>
        public void StopSolutionLogging()
        {
            DispatchIfRequired(StopSolutionLoggingInternal);
        }

        /// <summary>
        /// Stop internal logging.
        /// </summary>
        public void StopInternalLogging()
        {
            DispatchIfRequired(StopInternalLoggingInternal);
        }

        /// <summary>
        /// Log an info message.
        /// </summary>
        public void Info(string logText, Operation operation, Duration duration, int errorCode = 0, string source = null, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Info, operation, duration, errorCode,
                source, logDetails);

            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an info message, with an associated exception.
        /// </summary>
        public void Info(string logText, Operation operation, Duration duration, Exception ex, int errorCode = 0, string source = null, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Info, operation, duration, errorCode,
                source, ex, logDetails);

            AddLogEntry(entry);
        }

        /// <summary>
        /// Log a warning message.
        /// </summary>
        public void Warn(string logText, Operation operation, Duration duration, int errorCode = 0, string source = null, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Warning, operation, duration, errorCode, source, logDetails);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log a warning message, with an associated exception.
        /// </summary>
        public void Warn(string logText, Operation operation, Duration duration, Exception ex, int errorCode = 0, string source = null, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Warning, operation, duration, errorCode, source, ex, logDetails);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log a message in a reliable way to ensure the message is logged in each output mechanism and of the appropriate severity level.
        /// This method ensures consistency in message content to the user, both in the logging to the user interface and to files.
        /// Logging is centralized to help ensure group-based or system policies are consistent and the desired log output can be enabled by logger interface consumers.
        /// This method offers the ability to add additional details, like file names or order ids to log messages to aid in diagnosing user problems.
        /// </summary>
        /// <param name="messageMetadata">Message instance</param>
        /// <param name="operation">Operation kind</param>
        /// <param name="duration">Operation duration category</param>
        /// <param name="source">If meaningful, the source of the log entry (e.g. the component or class name logging it)</param>
        /// <param name="logMessageParameters">Optional parameters to format the message in <paramref name="messageMetadata"/>. Use null if not applicable. Each element in this array will be converted to a string for formatting.</param>
        /// <param name="logDetails">Log details to include with this log entry</param>
        public void LogMessage(MessageMetadata messageMetadata, Operation operation, Duration duration, string source = null, object[] logMessageParameters = null, ILogDetails logDetails = null)
        {
            var logText = GetFormattedMessage(messageMetadata, logMessageParameters);
            var entry = new LogEntry(logText, messageMetadata.Level, operation, duration, messageMetadata.MessageCode, source, logDetails);
            AddLogEntry(entry);
        }

        public void LogUserMessageForException(MessageMetadata messageMetadata, Operation operation, Duration duration, Exception ex, string source = null, object[] logMessageParameters = null, ILogDetails logDetails = null)
        {
            var logText = GetFormattedMessage(messageMetadata, logMessageParameters);
            var entry = new LogEntry(logText, messageMetadata.Level, operation, duration, messageMetadata.MessageCode, source, ex, logDetails);
            AddLogEntry(entry);
        }

        /// <inheritdoc />
        public void LogDetailedException(DetailedException ex, Operation operation, Duration duration, string source = null)
        {
            // Log every nested detailed exception first, then the current one
            Exception innerException = ex.InnerException;
            // Recurses first, so nested detailed exceptions are added before the outer one. This
            // gives innermost-first order in the log. The recursion logs the rest of the chain, so
            // the walk stops at the first nested detailed exception.
            while (innerException != null)
            {
                if (innerException is DetailedException innerDetailedException)
                {
                    LogDetailedException(innerDetailedException, operation, duration, source);
                    break;
                }

                innerException = innerException.InnerException;
            }

            // Passes InnerException rather than ex, so the entry's details describe only the inner
            // chain, and only up to the first nested DetailedException.
            var logEntry = new LogEntry(ex.Message,
                ex.MessageMetadata.Level,
                operation,
                duration,
                ex.MessageMetadata.MessageCode,
                source,
                ex.InnerException,
                ex.LogDetails);

            AddLogEntry(logEntry);
        }

        /// <summary>
        /// Log an error message.
        /// </summary>
        public void Error(string logText, Operation operation, Duration duration, int errorCode = 0, string source = null, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Error, operation, duration, errorCode, source, logDetails);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an error message and exception.
        /// </summary>
        public void Error(string logText, Operation operation, Duration duration, int errorCode = 0, string source = null, ILogDetails logDetails = null, Exception ex = null)
        {
            var entry = new LogEntry(logText, LogLevel.Error, operation, duration, errorCode, source, ex, logDetails);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an internal message to the console and internal log file.
        /// </summary>
        public void LogExceptionInternally(string logText, Exception ex)
        {
            // A null type adds no type line to the text.
            var entry = new LogEntry(logText, ex, null);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an internal message to the console and internal log file.
        /// </summary>
        public void LogExceptionInternally(string logText, Exception ex, Type objectType)
        {
            var entry = new LogEntry(logText, ex, objectType);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an internal message to the console and internal log file.
        /// </summary>
        public void LogExceptionInternally(string logText, Exception ex, object logObject)
        {
            var entry = new LogEntry(logText, ex, logObject);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Log an internal message to the console and internal log file.
        /// </summary>
        public void Internal(string logText, ILogDetails logDetails = null)
        {
            var entry = new LogEntry(logText, LogLevel.Internal, Operation.None, Duration.Transient, 0, null, logDetails);
            AddLogEntry(entry);
        }

        /// <summary>
        /// Clear all log entries for the logger. Note that the logger will also always clear the entries on a build.
        /// </summary>
        public void ClearLogEntries()
        {
            DispatchIfRequired(_publicLogEntries.Clear);
        }

        /// <summary>
        /// Clear all errors for the logger. Note that the logger will also always clear the entries on a build.
        /// </summary>
        public void ClearErrors()
        {
            DispatchIfRequired(_errors.Clear);
        }

        private void StopSolutionLoggingInternal()
        {
            string info = PublicStrings.SolutionLogFileClosed.FormatUserText(UserLogFilePath);
            // Logged before the writer closes, so the closing line reaches the solution file.
            Info(info, Operation.None, Duration.Transient);

            _solutionLogWriter?.Close();
            _solutionLogWriter = null;

            ClearErrors();
        }

        private void StopInternalLoggingInternal()
        {
            Internal("Internal log file closed");
            _internalLogWriter?.Close();
            _internalLogWriter = null;
            // Runs after the internal writer is closed, so the current file is no longer held open
            // when files are deleted.
            DeleteExcessInternalLogFiles();
        }

        private void DeleteExcessInternalLogFiles()
        {
            // Only housekeep internal log files when the IFileSystemAccessor is initialized.
            // The internal file system accesor is initialized before staring any logging.
            // The folder is the one set in StartInternalLogging; if that call could not make it,
            // there is nothing to prune.
            if (_fileSystemAccessor != null && _fileSystemAccessor.DirectoryExists(InternalLogFolderPath))
            {
                var fileNames = _fileSystemAccessor.GetFiles(InternalLogFolderPath);
                if (fileNames.Length > MaxNumInternalLogFiles)
                {
                    var numToDelete = fileNames.Length - MaxNumInternalLogFiles;

                    // Since we are providing a date-sortable string to the file names,
                    // we can sort the array and delete from oldest to newest
                    Array.Sort(fileNames);

                    // Every file in the folder counts toward the limit, but only the engine's own
                    // log files, whose names start with "log-", are deleted.
                    foreach (string file in fileNames)
                    {
                        if (Path.GetFileName(file).StartsWith(UserLogFilePrefix, StringComparison.Ordinal))
                        {
                            try
                            {
                                _fileSystemAccessor.DeleteFile(file);
                            }
                            catch (Exception ex)
                            when (ExceptionFilter.IO(ex))
                            {
                                // One failed deletion stops all pruning until the next run,
                                // leaving the count above the limit.
                                break;
                            }

                            numToDelete--;

                            // Stop deleting when we are under the threshold
                            if (numToDelete == 0)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        private string GetFormattedMessage(MessageMetadata messageMetadata, object[] logMessageParameters)
        {
            var messageTextWithArgsSubstituted = messageMetadata.Message;
            if (logMessageParameters != null && logMessageParameters.Any())
            {
                messageTextWithArgsSubstituted = messageTextWithArgsSubstituted.FormatUserText(logMessageParameters);
            }

            return messageTextWithArgsSubstituted;
        }

        private void LogStaticSystemState()
        {
            // The invariant culture keeps the date format the same across machines.
            var dateInformation = new[] { @"Date", DateTime.Now.ToString(CultureInfo.InvariantCulture) };
            var obnenoVersionInformation = new[]
            {
                @"OBNENO version",
                Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
            var obnenoBitnessInformation = new[]
            {
                @"OBNENO bitness",
                LoggingUtilities.GetObnenoCpuArchitecture()
            };
            var nipmVersionInformation = new[]
            {
                @"NIPM version",
                _nipmVersion
            };
            var osVersionInformation = new[]
            {
                @"Operating System",
                LoggingUtilities.GetOsInfo()
            };

            // Each two-element row becomes one table row. Two null headers are created from the
            // first row's width.
            var table = LogDetails.CreateTable(new[]
            {
                dateInformation,
                obnenoVersionInformation,
                obnenoBitnessInformation,
                nipmVersionInformation,
                osVersionInformation
            }, false);

            Info(PublicStrings.SystemSummary, Operation.Build, Duration.Transient, 0, null, table);
        }

        /// <summary>
        /// Checks to see if we need to dispatch to the main thread for work, and does so if required.
        /// </summary>
        private void DispatchIfRequired(Action action)
        {
            // Thread 1 is treated as the main thread. Any other thread posts through the captured
            // context, when there is one.
            bool isMainThread = Thread.CurrentThread.ManagedThreadId == 1;
            if (_defaultSynchronizationContext is null || isMainThread)
            {
                action();
            }
            else
            {
                // Post is asynchronous, so entries from worker threads are added later and may
                // appear after entries logged afterward on the main thread.
                _defaultSynchronizationContext.Post((c) => action(), null);
            }
        }

        private void AddLogEntry(ILogEntry logEntry)
        {
            DispatchIfRequired(() => AddLogEntryInternal(logEntry));
        }

        private void AddLogEntryInternal(ILogEntry logEntry)
        {
            // Files always get the full form, with every detail, timestamp, level and source.
            var internalText = logEntry.ToString(showAdditionalDetails: true, showTimestamp: true, showLevelCode: true, showSource: true);
            // Internal entries go only to the internal log file. They never reach the console, the
            // entry lists or the solution log.
            if (logEntry.Level != LogLevel.Internal)
            {
                if (LogToScreen)
                {
                    Console.WriteLine(logEntry.ToString(ScreenShowAdditionalDetails, true, true, true));
                }

                _publicLogEntries.Add(logEntry);

                // Any non-transient entry is treated as an error, whatever its level.
                if (logEntry.Duration != Duration.Transient)
                {
                    _errors.Add(logEntry);
                }

                _solutionLogWriter?.WriteLine(internalText);
            }

            _internalLogWriter?.WriteLine(internalText);
        }
    }
}
