using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Usage:
    /// using(new Profiler("Name your profiling", logger)) {
    ///     code to profile here...
    /// }
    /// </summary>
    public class Profiler : IDisposable
    {
        private bool _disposed;

        /// <summary>
        /// Gets watch.
        /// </summary>
        private Stopwatch Watch { get; }
        /// <summary>
        /// Gets message.
        /// </summary>
        private string Message { get; }

        private readonly ILogger _logger;

        /// <summary>
        /// The constructor specifies a custom message.
        /// 
        /// Usage:
        /// using(new Profiler("Name your profiling", logger)) {
        ///     code to profile here...
        /// }
        /// </summary>
        /// <param name="message">A message to indicate what the profiler is timing</param>
        /// <param name="logger">An ILogger instance to be used to report the profiling results.</param>
        public Profiler(string message, ILogger logger)
        {
            _logger = logger;
            // The stopwatch starts at construction, so the timing covers everything between the
            // constructor and Dispose.
            Watch = Stopwatch.StartNew();
            Message = message;
        }

        /// <summary>
        /// Instantiate a new Profiler, using metadata as the message.
        /// 
        /// Usage:
        /// using(new Profiler(logger)) {
        ///     code to profile here...
        /// }
        /// </summary>
        /// <param name="logger">An ILogger instance to be used to report the profiling results.</param>
        /// <param name="memberName">The calling member's name.</param>
        /// <param name="filePath">The calling source file's path.</param>
        public Profiler(ILogger logger,
            [CallerMemberName] string memberName = "",
            [CallerFilePath] string filePath = "")
        {
            _logger = logger;
            Watch = Stopwatch.StartNew();
            // This gives, for example, "C:\src\Foo.cs.Build"; with the defaults filled in by the
            // compiler, the message names the calling member.
            Message = $"{filePath}.{memberName}";
        }

        /// <summary>
        /// Implementation from IDisposable. Reports the time elapsed since the constructor
        /// was invoked.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Guards against a second Dispose logging a second report.
            if (_disposed)
            {
                return;
            }

            if (disposing)
            {
                // Stopping the watch before reading it freezes the elapsed time, so the time spent
                // logging is not counted.
                Watch?.Stop();
                var report = $"[Profiler] {Message} elapsed time: {Watch.ElapsedMilliseconds}ms";
                // A null logger skips reporting, but the object still counts as disposed.
                _logger?.Internal(report, null);
            }
            _disposed = true;
        }
    }
}
