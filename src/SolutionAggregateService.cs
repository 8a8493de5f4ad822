/*
 * Bundles the logger, plugin manager, builder and three factories into one injectable object, so
 * consumers take a single dependency; it only stores what it is given.
 */
using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class SolutionAggregateService : ISolutionAggregateService
    {
        public SolutionAggregateService(
            ILogger logger,
            IPluginManager pluginManager,
            IBuilder builder,
            Func<ISourceItemsSet> sourceItemsSetFactory,
            Func<ISourceItemsSet, ISourceItemCreator> sourceItemCreatorFactory,
            Func<string, IDistributionGroup> distributionGroupFactory)
        {
            Logger = logger;
            PluginManager = pluginManager;
            Builder = builder;
            SourceItemsSetFactory = sourceItemsSetFactory;
            SourceItemCreatorFactory = sourceItemCreatorFactory;
            DistributionGroupFactory = distributionGroupFactory;
        }
        public ILogger Logger { get; }
        public IPluginManager PluginManager { get; }
        public IBuilder Builder { get; }
        /// <summary>
        /// SourceItemCreatorFactory takes the source item set that the creator works with, and
        /// DistributionGroupFactory builds a group from a string argument.
        /// </summary>
        public Func<ISourceItemsSet> SourceItemsSetFactory { get; }
        public Func<ISourceItemsSet, ISourceItemCreator> SourceItemCreatorFactory { get; }
        public Func<string, IDistributionGroup> DistributionGroupFactory { get; }
    }
}
