/*
 * Exclusion step over discovery results; it returns nothing, so it acts on the items or on its own
 * state.
 */
using System.Collections.Generic;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IDiscoveryExclusion
    {
        void Exclude(IEnumerable<ISourceItem> discoveryResults, CancellationToken token);
    }
}
