using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// One finding produced by Rule; a single Execute call may return many of these, or none at
    /// all.
    /// </summary>
    public interface IAnalysisReport<T>
    {
        /// <summary>
        /// The rule that ran to generate this report
        /// </summary>
        IAnalysisRule<T> Rule { get; }

        /// <summary>
        /// Was the fatal flag true for this report.
        /// </summary>
        bool IsFatal { get; }

        /// <summary>
        /// The message associated with this report.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// Additional details to be displayed in the UI.
        /// </summary>
        IEnumerable<string> AdditionalDetails { get; }
    }
}
