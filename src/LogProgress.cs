/*
 * Adapts a logger to IProgress<T>: each reported value is turned into text by the supplied
 * function and logged at info level under the operation fixed at construction.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class LogProgress<T> : IProgress<T>
    {
        private readonly ILogger _logger;
        private readonly Operation _operation;
        private readonly Func<T, string> _getLogText;

        public LogProgress(ILogger logger, Operation operation, Func<T, string> getLogText)
        {
            _logger = logger;
            _operation = operation;
            _getLogText = getLogText;
        }

        [ExcludeFromCodeCoverage]
        public void Report(T value)
            => _logger.Info(_getLogText.Invoke(value), _operation);
    }
}
