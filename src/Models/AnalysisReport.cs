/*
 * An immutable report from an analysis rule, carrying whether it is fatal, a message, and
 * additional detail lines.
 */
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class AnalysisReport<T> : IAnalysisReport<T>
    {
        public IAnalysisRule<T> Rule { get; }
        public bool IsFatal { get; }
        public string Message { get; }
        public IEnumerable<string> AdditionalDetails { get; }

        public AnalysisReport(IAnalysisRule<T> rule, bool isFatal, string message, IEnumerable<string> additionalDetails = null)
        {
            Rule = rule;
            IsFatal = isFatal;
            Message = message;
            // Null details become an empty array, so callers such as the analyzer can enumerate
            // them without a null check.
            AdditionalDetails = additionalDetails ?? new string[0];
        }
    }
}
