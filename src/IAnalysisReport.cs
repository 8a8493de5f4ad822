using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Result produced by one analysis rule execution and handed to logging for display to the
    /// user.
    /// </summary>
    public interface IAnalysisReport
    {        
        /// <summary>
        /// Identifies which message is logged for this report.
        /// </summary>
        MessageMetadata MessageMetadata { get; }
        /// <summary>
	    /// Object used to populate dropdown in GUI (plugin can use provided classes to define a open ended graphical tree)
	    /// </summary>
        ILogDetails LogDetails { get; }
        /// <summary>
        /// Object to be seralized into the message parameters (The analysis report can be used for logging to the user). 
        /// </summary>
        IEnumerable<object> LogMessageParameters { get; }
    }
}
