using System.Collections.ObjectModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface for the logging service used by the engine.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Gets a read-only observable collection of log entries.
        /// </summary>
        /// <remarks>
        /// <see cref="ReadOnlyObservableCollection{T}"/><br/>
        /// <see cref="ObservableCollection{T}"/>
        /// </remarks>
        ReadOnlyObservableCollection<ILogEntry> LogEntries { get; }

        /// <summary>
        /// Gets a read-only observable collection of log entries that represent errors.
        /// </summary>
        /// <remarks>
        /// <see cref="ReadOnlyObservableCollection{T}"/><br/>
        /// <see cref="ObservableCollection{T}"/>
        /// </remarks>
        ReadOnlyObservableCollection<ILogEntry> Errors { get; }

        /// <summary>
        /// Gets or sets whether we should log events to a display, as opposed to only the file system.
        /// </summary>
        bool LogToScreen { get; set; }

        /// <summary>
        /// Gets or sets whether we should show the AdditionalDetails when logging entries to the user screen.
        /// This field is applicable to both the 'Results' pane in the standard View, as well as in the <see cref="ErrorMessageWindow" />.
        /// It has no bearing on logging to the user interface and the Error messageboxes.
        /// </summary>
        bool ScreenShowAdditionalDetails { get; set; }

        /// <summary>
        /// Clears the log.
        /// </summary>
        void ClearLogEntries();

        /// <summary>
        /// Clears the errors.
        /// </summary>
        void ClearErrors();

        /// <summary>
        /// Logs a message chosen by messageMetadata. logMessageParameters fill the message
        /// template, and logDetails adds the expandable detail tree. source, the parameters and
        /// logDetails are all optional and default to null.
        /// </summary>
        void LogMessage(MessageMetadata messageMetadata, Operation operation, Duration duration, string source = null, object[] logMessageParameters = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs a message and exception object using a message format defined in our CommonStrings.xaml resource file.
        /// </summary>
        /// <param name="messageMetadata">The metadata of the message to log.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="ex">The exception to generate a message from.</param>
        /// <param name="source">The entry's source.</param>
        void LogUserMessageForException(MessageMetadata messageMetadata, Operation operation, Duration duration, System.Exception ex, string source = null, object[] logMessageParameters = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs an <see cref="DetailedException"/>.
        /// </summary>
        /// <param name="ex">The detailed exception to log.</param>
        /// <param name="operation">The operation the logging entry belongs to.</param>
        /// <param name="duration">The duration it took to process the logging entry.</param>
        /// <param name="source">Where the exception originated.</param>
        void LogDetailedException(DetailedException ex, Operation operation, Duration duration, string source = null);

        /// <summary>
        /// Logs an informational log entry.
        /// </summary>
        /// <param name="logText">The log entry's log text.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="errorCode">The user-defined error code to associate with the log entry.</param>
        /// <param name="source">The entry's source.</param>
        /// <param name="logDetails">Used for displaying hierarchical LogDetails information for each LogEntry</param>
        void Info(string logText, Operation operation = Operation.None, Duration duration = Duration.Transient, int errorCode = 0, string source = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs an informational log entry.
        /// </summary>
        /// <param name="logText">The log entry's log text.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="ex">Exception to log.</param>
        /// <param name="source">The entry's source.</param>
        /// <param name="logDetails">Used for displaying hierarchical LogDetails information for each LogEntry</param>
        void Info(string logText, Operation operation, Duration duration, System.Exception ex, int errorCode = 0, string source = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs a warning log entry.
        /// </summary>
        /// <param name="logText">The log entry's log text.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="errorCode">Optional error code associated with warning.</param>
        /// <param name="source">The entry's source.</param>
        /// <param name="logDetails">Used for displaying hierarchical LogDetails information for each LogEntry</param>
        void Warn(string logText, Operation operation, Duration duration, int errorCode = 0, string source = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs a warning log entry.
        /// </summary>
        /// <param name="logText">The log entry's log text.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="ex">Exception to log.</param>
        /// <param name="errorCode">Optional error code associated with warning.</param>
        /// <param name="source">The entry's source.</param>
        /// <param name="logDetails">Used for displaying hierarchical LogDetails information for each LogEntry</param>
        void Warn(string logText, Operation operation, Duration duration, System.Exception ex, int errorCode = 0, string source = null, ILogDetails logDetails = null);

        /// <summary>
        /// Logs an error log entry.
        /// </summary>
        /// <param name="logText">The log entry's log text.</param>
        /// <param name="operation">The <see cref="Operation"/> that the entry belongs to.</param>
        /// <param name="duration">The <see cref="Duration"/> that it took to process the entry.</param>
        /// <param name="errorCode">The error code associated with the log entry.</param>
        /// <param name="ex">Exception to log.</param>
        /// <param name="source">The entry's source.</param>
        /// <param name="logDetails">Used for displaying hierarchical LogDetails information for each LogEntry</param>
        void Error(string logText, Operation operation, Duration duration,  int errorCode, string source = null, ILogDetails logDetails = null, System.Exception ex = null);

        /// <summary>
        /// Writes an exception only to the internal log, not to the user log.
        /// </summary>
        void LogExceptionInternally(string logText, System.Exception ex);

        /// <summary>
        /// Also records the type that raised the exception.
        /// </summary>
        void LogExceptionInternally(string logText, System.Exception ex, System.Type logObjectType);

        /// <summary>
        /// Also records the object that raised the exception.
        /// </summary>
        void LogExceptionInternally(string logText, System.Exception ex, object logObject);

        /// <summary>
        /// Writes a line only to the internal log.
        /// </summary>
        void Internal(string logText, ILogDetails logDetails = null);

        /// <summary>
        /// Opens the internal log. Its dependencies are passed in because the logger is created
        /// before they exist. Pair every call with StopInternalLogging.
        /// </summary>
        void StartInternalLogging(
            IFileSystemAccessor fileSystemAccessor,
            IDirectoryManager directoryManager,
            IPackageManagerWrapper<Models.IPackage, Models.IFeed> packageManagerWrapper,
            IInternalLogPathProvider internalLogFilePathProvider);

        /// <summary>
        /// Opens the user log for one solution. Pair every call with StopSolutionLogging before
        /// switching solutions.
        /// </summary>
        void StartSolutionLogging(string solutionPath, string solutionName);

        /// <summary>
        /// Closes the user log for the current solution.
        /// </summary>
        void StopSolutionLogging();

        /// <summary>
        /// Closes the internal log opened by StartInternalLogging.
        /// </summary>
        void StopInternalLogging();

        /// <summary>
        /// Folder that holds the internal log.
        /// </summary>
        string InternalLogFolderPath { get; }

        /// <summary>
        /// Path of the current solution's user log.
        /// </summary>
        string UserLogFilePath { get; }
    }
}
