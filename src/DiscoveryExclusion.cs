using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Cuts excluded items out of the dependency trees of discovery results. The results
    /// themselves stay, because callers pair them with their inputs by position; an input that
    /// gave no result holds its place with null, which is skipped.
    /// </summary>
    public class DiscoveryExclusion : IDiscoveryExclusion
    {
        private readonly IExclusionInfo _exclusionInfo;

        public DiscoveryExclusion(IExclusionInfo exclusionInfo)
        {
            _exclusionInfo = exclusionInfo;
        }

        public void Exclude(IEnumerable<ISourceItem> discoveryResults, CancellationToken token)
        {
            // Dependencies can form cycles, so each item is walked once.
            var visitedItems = new HashSet<ISourceItem>(ObjectReferenceEqualityComparer<ISourceItem>.Default);
            var pendingItems = new Stack<ISourceItem>(discoveryResults.Where(item => item != null));
            while (pendingItems.Count > 0)
            {
                token.ThrowIfCancellationRequested();
                var item = pendingItems.Pop();
                if (!visitedItems.Add(item))
                {
                    continue;
                }

                foreach (var dependentItem in item.DependentItems.ToArray())
                {
                    if (_exclusionInfo.ShouldExclude(dependentItem))
                    {
                        item.RemoveDependentItem(dependentItem);
                    }
                    else
                    {
                        pendingItems.Push(dependentItem);
                    }
                }
            }
        }
    }
}
