namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents a recorded message in a <see cref="ILogger"/>.
    /// </summary>
    public interface ILogEntry
    {
        /// <summary>
        /// Gets the level of the log entry.
        /// </summary>
        LogLevel Level { get; }

        /// <summary>
        /// Gets the timestamp at which the log entry was created.
        /// </summary>
        System.DateTime TimeStamp { get; }

        /// <summary>
        /// Gets the operation in which the log entry was created in.
        /// </summary>
        Operation Operation { get; }

        /// <summary>
        /// Gets the duration it took to generate the log entry.
        /// </summary>
        Duration Duration { get; }

        /// <summary>
        /// Gets the error code associated with the log entry.
        /// </summary>
        int ErrorCode { get; }

        /// <summary>
        /// Gets the source where the log entry was generated. This will typically be a file path.
        /// </summary>
        string Source { get; }

        /// <summary>
        /// Gets the log entry's text.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Used for displaying hierarchical LogDetails information for each LogEntry
        /// </summary>
        ILogDetails Details { get; }

        /// <summary>
        /// Generates a human-readable, computer parserable version of this object
        /// </summary>
        string ToString(bool showAdditionalDetails, bool showTimestamp, bool showLevelCode, bool showSource);
    }
}
