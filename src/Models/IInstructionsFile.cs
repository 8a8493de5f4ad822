/*
 * Holds custom executes and shortcut items; ToInstructionsFile returns the instructions file
 * content as a string.
 */
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IInstructionsFile
    {
        IEnumerable<ICustomExecute> CustomExecutes { get; set; }
        IEnumerable<IDistributionShortcutItem> DistributionShortcutItems { get; set; }
        string ToInstructionsFile();
    }
}
