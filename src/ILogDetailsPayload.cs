using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Provides a message and (possibly) details for a log entry.  This object is useful when writing
    /// logging tests because it hides the internal details of the details structure as well as all the messy
    /// overloads of Info/Warn/Error/Debug on the logger.
    /// </summary>
    public interface ILogDetailsPayload
    {
        /// <summary>
        /// Main log text.
        /// </summary>
        string Message { get; }
	
		/// <summary>
		/// Extra lines shown only when additional details are displayed.
		/// </summary>
		IEnumerable<string> AdditionalDetails { get; }
	}
}
