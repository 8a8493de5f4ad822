/*
 * Pairs a Source and a Destination target root directory for a move required by an architecture
 * change.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IRequiredTargetMove
    {
        ITargetRootDirectory Destination { get; }

        ITargetRootDirectory Source { get; }
    }
}
