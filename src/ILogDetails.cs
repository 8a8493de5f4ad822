using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface for an object hierarchy that clients will populate (if they want) in order to provide more targeted information in our expandable Error pane GUI.
    /// </summary>
    public interface ILogDetails
    {
		/// <summary>
		/// Gets the strings that each log entry will be expected to fill in when added. They may not all be used, but the number of columns will be fixed from this value.
		/// </summary>
		IEnumerable<string> ColumnHeaders { get; }

        /// <summary>
        /// Top-level nodes. The collection is mutable so clients can add entries.
        /// </summary>
        ICollection<ILogDetailData> Roots { get; }			

        /// <summary>
        /// Renders the hierarchy as text. When showAdditionalDetails is false, nodes marked as
        /// additional detail are skipped.
        /// </summary>
        string ToString(bool showAdditionalDetails);
    }
}
