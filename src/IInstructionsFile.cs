using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Object that represents an instructions file that can be written to disk.
    /// </summary>
    public interface IInstructionsFile
    {
        /// <summary>
        /// Settable as a whole, so assign a complete sequence.
        /// </summary>
        IEnumerable<ICustomExecute> CustomExecutes { get; set; }

        /// <summary>
        /// Produces the full text to write to disk.
        /// </summary>
        string ToInstructionString();
    }
}
