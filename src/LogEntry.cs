/*
 * Builds immutable log entries and renders them as text. Every public constructor funnels into the
 * private one, which stamps the time and forces a transient duration when there is no operation.
 * Constructors that take an exception either turn its chain into nested detail nodes, stopping at
 * the first DetailedException, or, for internal entries, write a multi-line dump into Text that
 * also walks AggregateException children. ToString joins timestamp, level prefix, source, text and
 * the details' own rendering, and adds an ellipsis when additional details are hidden.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A <see cref="LogEntry" /> is a single logical message to the user.
    /// It represents events such as success, failure, warnings of potential issues, or additional information such as steps being taken.
    /// </summary>
    public class LogEntry : ILogEntry
    {
        /// <summary>
        /// Text is set after the private constructor runs, so every entry that takes text shares
        /// the same timestamp and duration rules.
        /// </summary>
        public LogEntry(string text, LogLevel level, Operation operation, Duration duration, int errorCode, string source, ILogDetails details = null) : this(level, operation, duration, errorCode, source, details)
        {
            Text = text;
        }

        /// <summary>
        /// The chained constructor stores the given details first; they are replaced below only if
        /// at least one exception comes before a DetailedException in the chain.
        /// </summary>
        public LogEntry(string text, LogLevel level, Operation operation, Duration duration, int errorCode, string source, Exception innerException, ILogDetails details) : this(text, level, operation, duration, errorCode, source, details)
        {
            if (innerException == null)
            {
                return;
            }

            // The stack reverses the chain so the innermost exception is popped first and becomes
            // the deepest node.
            var exceptionList = new Stack<Exception>();
            Exception currentException = innerException;
            while (currentException != null)
            {
                // A DetailedException and everything nested inside it are left out of this entry's
                // details.
                if (currentException is DetailedException)
                {
                    break;
                }

                exceptionList.Push(currentException);
                currentException = currentException.InnerException;
            }

            LogDetailData previousDetails = null;
            // This seeds the innermost node, which has no children. Each later node takes its
            // ChildrenAreAdditionalDetails from the Data of the exception whose node becomes its
            // child. For A wrapping B wrapping C, node C gets true, node B takes C's flag and node
            // A takes B's.
            bool isParentAdditionalDetail = true;
            while (exceptionList.Any())
            {
                currentException = exceptionList.Pop();

                LogDetailData detailData = new LogDetailData(
                    values: new[] { currentException.Message },
                    children: previousDetails == null ? Array.Empty<ILogDetailData>() : new[] { previousDetails },
                    isCollapsedInErrorPaneByDefault: true,
                    isAdditionalDetail: false,
                    childrenAreAdditionalDetails: isParentAdditionalDetail,
                    onlyShowPathFileNameByDefault: false);

                // Details is overwritten on each pass. After the loop it is a single root for the
                // outermost exception, with the inner ones nested beneath it.
                Details = LogDetails.CreateList(null, new[] { detailData });

                previousDetails = detailData;
                isParentAdditionalDetail = GetExceptionIsAdditionalDetail(currentException);
            }
        }

        /// <summary>
        /// Internal entries carry no operation, a transient duration, error code 0, no source and
        /// no details; the exception appears only inside Text.
        /// </summary>
        public LogEntry(string text, Exception ex) : this(LogLevel.Internal, Operation.None, Duration.Transient, 0, null, null)
        {
            Text = BuildInternalLogText(text, ex);
        }

        public LogEntry(string text, Exception ex, Type objectType) : this(LogLevel.Internal, Operation.None, Duration.Transient, 0, null, null)
        {
            Text = BuildInternalLogText(text, ex, objectType);
        }

        /// <summary>
        /// logObject must not be null, because its runtime type is read here.
        /// </summary>
        public LogEntry(string text, Exception ex, object logObject) : this(LogLevel.Internal, Operation.None, Duration.Transient, 0, null, null)
        {
            Text = BuildInternalLogText(text, ex, logObject.GetType(), logObject);
        }

        /// <summary>
        /// The caller's text always comes first. With no exception, only that line is returned.
        /// Otherwise a header names the exception type, an optional line names the type or object,
        /// and then each exception's message and stack trace follow.
        /// </summary>
        private static string BuildInternalLogText(string text, Exception ex, Type logObjectType = null, object logObject = null)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.AppendLine(text);

            if (ex == null)
            {
                return stringBuilder.ToString();
            }
            
            stringBuilder.AppendLine("An exception (" + ex.GetType().Name + ") occurred.");

            if (logObjectType != null && logObject != null)
            {
                stringBuilder.AppendLine($"   Additional details '{logObject}' of type '{logObjectType.FullName}'");
            }
            else if (logObjectType != null)
            {
                stringBuilder.AppendLine("   In type '" + logObjectType.FullName + "'");
            }

            // This is a depth-first walk. The flag marks the exception passed in, which gets no
            // "Inner Exception" header. Each exception is written in the same pass that pushes its
            // children, so a parent always comes before its inner exceptions.
            var exceptionStack = new Stack<Tuple<Exception, bool>>();
            exceptionStack.Push(new Tuple<Exception, bool>(ex, true));

            while (exceptionStack.Any())
            {
                Tuple<Exception, bool> tuple = exceptionStack.Pop();
                Exception exceptionToLog = tuple.Item1;
                bool isOriginalException = tuple.Item2;

                // Only InnerExceptions are followed for an aggregate. They are pushed in order and
                // popped in reverse, so for inner exceptions [X, Y], Y and its whole chain are
                // written before X.
                if (exceptionToLog is AggregateException aggregateException)
                {
                    foreach (Exception innerException in aggregateException.InnerExceptions)
                    {
                        exceptionStack.Push(new Tuple<Exception, bool>(innerException, false));
                    }
                }
                else if (exceptionToLog.InnerException != null)
                {
                    exceptionStack.Push(new Tuple<Exception, bool>(exceptionToLog.InnerException, false));
                }

                if (!isOriginalException)
                {
                    stringBuilder.AppendLine("   Inner Exception:");
                    stringBuilder.AppendLine("      Exception Name: " + exceptionToLog.GetType().Name);
                }

                stringBuilder.AppendLine("      Message: " + exceptionToLog.Message);
                // A null stack trace concatenates as an empty string, leaving just the label.
                stringBuilder.AppendLine("      Stack Trace:\n   " + exceptionToLog.StackTrace);
            }

            return stringBuilder.ToString();
        }

        /// <inheritdoc />
        public LogLevel Level { get; }

        /// <inheritdoc />
        public DateTime TimeStamp { get; }

        /// <inheritdoc />
        public Operation Operation { get; }

        /// <inheritdoc />
        public Duration Duration { get; }

        /// <inheritdoc />
        public int ErrorCode { get; }

        /// <inheritdoc />
        public string Source { get; }

        /// <inheritdoc />
        public string Text { get; }

        /// <inheritdoc />
        public ILogDetails Details { get; }

        private LogEntry(LogLevel level,
            Operation operation, Duration duration,
            int errorCode, string source,
            ILogDetails details)
        {
            TimeStamp = DateTime.Now;
            // This coercion matters because Logger puts non-transient entries into its error list.
            if (operation == Operation.None && duration != Duration.Transient)
            {
                // Ignore the supplied value and set it appropriately
                duration = Duration.Transient;
            }

            Level = level;
            Operation = operation;
            Duration = duration;
            ErrorCode = errorCode;
            Source = source;
            Details = details;
        }

        /// <inheritdoc />
        public override string ToString()
        {
            // The default shows details and the timestamp but hides the level code and the source.
            return ToString(true, true, false, false);
        }

        public string ToString(
            bool showAdditionalDetails,
            bool showTimestamp,
            bool showLevelCode,
            bool showSource)
        {
            var stringBuilder = new StringBuilder();

            if (showTimestamp)
            {
                // The format is 12-hour with hundredths, for example "[3:07:45.12 PM] " under an
                // English culture; the AM/PM text follows the current culture.
                stringBuilder.Append($"[{TimeStamp:h:mm:ss.ff tt}] ");
            }

            if (showLevelCode)
            {
                // Errors and warnings always show their code, even 0. Info gets a prefix only for
                // a non-zero code, and Internal never shows a code.
                if (Level == LogLevel.Error)
                {
                    stringBuilder.Append($"{Error} {ErrorCode}: ");
                }
                else if (Level == LogLevel.Warning)
                {
                    stringBuilder.Append($"{Warning} {ErrorCode}: ");
                }

                if (Level == LogLevel.Info
                    && ErrorCode != 0)
                {
                    stringBuilder.Append($"{Info} {ErrorCode}: ");
                }

                if (Level == LogLevel.Internal)
                {
                    stringBuilder.Append($"{Internal}: ");
                }
            }

            if (showSource && !string.IsNullOrEmpty(Source))
            {
                stringBuilder.Append(Source + ": ");
            }

            stringBuilder.Append(Text);

            if (!showAdditionalDetails && Details != null)
            {
                // Only roots are checked, so an additional detail nested under a non-additional
                // root adds no ellipsis.
                if (Details.Roots.Any(x => x.IsAdditionalDetail))
                {
                    stringBuilder.Append(AdditionalDetailsEllipsis);
                }
            }

            var detailString = Details?.ToString(showAdditionalDetails);
            // An empty or null rendering adds nothing, not even the line break.
            if (!string.IsNullOrEmpty(detailString))
            {
                stringBuilder.AppendLine();
                stringBuilder.Append(detailString);
            }

            return stringBuilder.ToString();
        }

        private bool GetExceptionIsAdditionalDetail(Exception exception)
        {
            // A missing key counts as true. A stored value must be a boxed bool for the cast to
            // succeed.
            return !exception.Data.Contains(ExceptionIsAdditionalDetailKey) || (bool)exception.Data[ExceptionIsAdditionalDetailKey];
        }

        /// <summary> Ellipsis string added at the end of the message indicating there are additional details.</summary>
        public const string AdditionalDetailsEllipsis = " […]";

        /// <summary>Key in the exception data telling whether the exception's children are additional details.</summary>
        public const string ExceptionIsAdditionalDetailKey = "isAdditionalDetailKey";

        /// <summary>
        /// Log prefix to indicate informational messages.
        /// </summary>
        public const string Info = "Info";

        /// <summary>
        /// Log prefix to indicate warnings.
        /// </summary>
        public const string Warning = "Warning";

        /// <summary>
        /// Log prefix to indicate errors.
        /// </summary>
        public const string Error = "Error";

        /// <summary>
        /// Log prefix to indicate internal messages.
        /// </summary>
        public const string Internal = "Internal";
    }
}
