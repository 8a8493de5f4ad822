using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Cuts excluded items out of the dependency trees of discovery results. The results
    /// themselves stay, because callers pair them with their inputs by position.
    /// </summary>
    public class DiscoveryExclusion : IDiscoveryExclusion
    {
        private readonly ExclusionInfo _exclusionInfo;
        private bool _defaultMatchesLoaded;

        public DiscoveryExclusion(ExclusionInfo exclusionInfo)
        {
            _exclusionInfo = exclusionInfo;
        }

        public void Exclude(IEnumerable<ISourceItem> inputItem, CancellationToken token)
        {
            // Added on first use, when the plugins that add default exclusions are known, beside
            // the rules a caller added. Adding again would add every default a second time.
            if (!_defaultMatchesLoaded)
            {
                _exclusionInfo.AddDefaultMatches();
                _defaultMatchesLoaded = true;
            }

            // Dependencies can form cycles, so each item is walked once.
            var visitedItems = new HashSet<ISourceItem>(ObjectReferenceEqualityComparer<ISourceItem>.Default);
            var pendingItems = new Stack<ISourceItem>(inputItem);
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
