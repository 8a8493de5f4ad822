/*
 * Bundles the logger, plugin manager and builder with three factories: one for source item sets,
 * one for a creator bound to a given set, and one for distribution groups built from a string.
 */
using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface ISolutionAggregateService
    {
		ILogger Logger { get; }

        IPluginManager PluginManager { get; }		

        IBuilder Builder { get; }

        Func<ISourceItemsSet> SourceItemsSetFactory { get; }

        Func<ISourceItemsSet, ISourceItemCreator> SourceItemCreatorFactory { get; }

        Func<string, IDistributionGroup> DistributionGroupFactory { get; }        
    }
}
