/*
 * Plain data carriers for log messages: one class pairs text with details through settable
 * properties, and the other holds a fixed message with its extra detail lines.
 */
using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class LogEntryPayload
    {
        public string Text { get; set; }
        public ILogDetails Details { get; set; }
    }

    /// <summary> Log Details detail .</summary>
    public class LogDetailsPayload : ILogDetailsPayload
    {
        /// <summary> Message.</summary>
        public string Message { get; }

        /// <summary> Detail messages.</summary>
        public IEnumerable<string> AdditionalDetails { get; }

        public LogDetailsPayload(string message, IEnumerable<string> additionalDetails = null)
        {
            Message = message;
            // A null list becomes an empty array, so AdditionalDetails can be enumerated without a
            // null check.
            AdditionalDetails = additionalDetails ?? Array.Empty<string>();
        }
    }
}
