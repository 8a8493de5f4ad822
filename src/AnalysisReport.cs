using System.Collections.Generic;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Analysis Report
    /// </summary>
    public class AnalysisReport : IAnalysisReport
    {
        /// <summary>
        /// The metadata associated with the message that features the error/warning/or just information taken from PublicStrings
        /// </summary>
        public MessageMetadata MessageMetadata { get; }

        /// <summary>
        /// The log details relevant to the error 
        /// </summary>
        public ILogDetails LogDetails { get; }

        /// <summary>
        /// The parameters that are relevant in the MessageMetadata
        /// </summary>
        public IEnumerable<object> LogMessageParameters { get; }

        /// <summary>
        /// Constructs an AnalysisReport
        /// </summary>
        /// <param name="messageMetadata"> Information taken from PublicStrings </param>
        /// <param name="logDetails"> the details necessary for exceptions that are detected during analysis. Null by default </param>
        /// <param name="logMessageParameters">  the parameters that are relevant in the MessageMetadata. Null by default in PackageBuilderEngine if empty </param>
        public AnalysisReport(MessageMetadata messageMetadata, LogDetails logDetails = null,
            object[] logMessageParameters = null)
        {
            // The parameters are stored as given, so a null array stays null and readers must
            // allow for it, as the analyzer does with a null-conditional call.
            MessageMetadata = messageMetadata;
            LogDetails = logDetails;
            // The array is exposed as an enumerable without a copy, so changes to it by the caller
            // after construction are visible here.
            LogMessageParameters = logMessageParameters;
        }
    }
}
