/*
 * Rebuilds an in-memory solution model from its serialized DTO graph, and maps a solution back to
 * a DTO through AutoMapper. HydrateAsync runs the steps in a fixed order: solution-level plugin
 * options, then source items and their dependency hierarchy, then distributions with their items,
 * shortcut targets and package relationships, then distribution groups, and finally feeds and
 * their products. Problems that do not stop loading, such as unresolved roots, unmatched plugin
 * options or missing shortcut targets, are collected as warning strings and returned with the
 * solution. Unresolved package dependencies are instead gathered in a set held by the instance and
 * logged once at the end. That set and the package manager wrapper's state are reset at the start
 * of each HydrateAsync call, so one call's steps share them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using AutoMapper;
using AutoMapper.Internal;
using NationalInstruments.PackageBuilder.ErrorCodes;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;
using Action = System.Action;
using IMapper = AutoMapper.IMapper;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Adds solution-specific hydration to the generic MappingService; the Mapper property used
    /// throughout is the AutoMapper instance passed to the base constructor.
    /// </summary>
    internal class SolutionMappingService
        : MappingService<ISolution, SolutionDto>, ISolutionMappingService
    {
        /// <summary>
        /// Creates an empty solution from its name; HydrateAsync calls it with the DTO's name
        /// before filling anything in.
        /// </summary>
        private readonly Func<string, ISolution> _solutionFactory;
        private readonly ISourceItemBuilder _sourceItemBuilder;
        /// <summary>
        /// Keyed by the model type that GetDistributionAsync finds in the AutoMapper type maps;
        /// each entry builds a distribution of that type from a name and its owning solution.
        /// </summary>
        private readonly Autofac.Features.Indexed.IIndex<Type, Func<string, ISolution, IDistribution>> _distributionFactory;
        private readonly Func<string, IDistributionGroup> _distributionGroupFactory;
        private readonly Func<ISourceItem, string, IDistributionFileItem> _distributionFileItemFactory;
        private readonly Func<string, string, IDistributionDirectoryItem> _distributionDirectoryItemFactory;
        private readonly Func<string, string, IDistributionShortcutItem> _distributionShortcutItemFactory;
        /// <summary>
        /// Keyed by the runtime type of the feed, so a feed gets the product type that matches it;
        /// each entry wraps an IPackage as a product.
        /// </summary>
        private readonly Autofac.Features.Indexed.IIndex<Type, Func<IPackage, IProduct>> _packageProductFactory;
        /// <summary>
        /// Keyed by the feed model type that GetFeed finds in the AutoMapper type maps; each entry
        /// builds a feed from a name and its owning solution.
        /// </summary>
        private readonly Autofac.Features.Indexed.IIndex<Type, Func<string, ISolution, IFeed>> _feedFactory;
        /// <summary>
        /// Builds a package relationship from a display name, constraint and version; AutoMapper
        /// then fills in the remaining properties.
        /// </summary>
        private readonly PackageRelationship.Factory _packageRelationshipFactory;
        /// <summary>
        /// Turns a relative source path into an absolute one against the solution directory, and
        /// reports through an out flag whether the path's root could be resolved.
        /// </summary>
        private readonly ISourceRootDirectoryMapper _sourceRootDirectoryMapper;
        /// <summary>
        /// Answers whether a logical target root exists and finds it; used for distribution item
        /// destinations and custom execute roots.
        /// </summary>
        private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;
        private readonly ILogger _logger;
        /// <summary>
        /// Reset at the start of each HydrateAsync, and queried for installed packages when a
        /// dependency is not found among the solution's own packages.
        /// </summary>
        private readonly IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;
        /// <summary>
        /// Reports whether a non-failed plugin supports a file, and converts custom option value
        /// DTOs.
        /// </summary>
        private readonly IPluginManager _pluginManager;

        /// <summary>
        /// Unique messages for package dependencies that could not be resolved. It is cleared at
        /// the start of HydrateAsync and again once all distributions are loaded, then logged as a
        /// single entry if any remain. Because it is a set, the same relationship failing in both
        /// passes produces one line.
        /// </summary>
        private readonly HashSet<string> _cannotFindPackageDependencyMessages = new HashSet<string>();

        /// <summary>
        /// Only stores the injected dependencies and passes the mapper to the base class; nothing
        /// is validated or resolved here.
        /// </summary>
        public SolutionMappingService(Func<string, ISolution> solutionFactory, ISourceItemBuilder sourceItemBuilder,
            Autofac.Features.Indexed.IIndex<Type, Func<string, ISolution, IDistribution>> distributionFactory,
            Func<string, IDistributionGroup> distributionGroupFactory,
            Func<ISourceItem, string, IDistributionFileItem> distributionFileItemFactory,
            Func<string, string, IDistributionDirectoryItem> distributionDirectoryItemFactory,
            Func<string, string, IDistributionShortcutItem> distributionShortcutItemFactory, ILogger logger,
            PackageRelationship.Factory packageRelationshipFactory,
            Autofac.Features.Indexed.IIndex<Type, Func<IPackage, IProduct>> packageProductFactory,
            Autofac.Features.Indexed.IIndex<Type, Func<string, ISolution, IFeed>> feedFactory, IMapper mapper,
            ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            ITargetRootDirectoryMapper targetRootDirectoryMapper, IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper,
            IPluginManager pluginManager) : base(mapper)
        {
            _solutionFactory = solutionFactory;
            _sourceItemBuilder = sourceItemBuilder;
            _distributionFactory = distributionFactory;
            _distributionGroupFactory = distributionGroupFactory;
            _distributionFileItemFactory = distributionFileItemFactory;
            _distributionDirectoryItemFactory = distributionDirectoryItemFactory;
            _distributionShortcutItemFactory = distributionShortcutItemFactory;
            _packageRelationshipFactory = packageRelationshipFactory;
            _packageProductFactory = packageProductFactory;
            _feedFactory = feedFactory;
            _sourceRootDirectoryMapper = sourceRootDirectoryMapper;
            _targetRootDirectoryMapper = targetRootDirectoryMapper;
            _packageManagerWrapper = packageManagerWrapper;
            _logger = logger;
            _pluginManager = pluginManager;
        }

        /// <summary>
        /// Puts the solution's save location into the mapping context under the "SaveLocation" key,
        /// so resolvers in the configured maps can read it from the context items while the DTO is
        /// built.
        /// </summary>
        public override SolutionDto Map(ISolution model)
        {
            return Mapper.Map<SolutionDto>(model,
                opt => { opt.Items.Add("SaveLocation", model.SaveLocation); });
        }

        /// <summary>
        /// Produces a new solution plus the warnings collected along the way; problems with
        /// individual items become warnings rather than failing the whole load.
        /// </summary>
        public override async Task<IDeserializationResult<ISolution>> HydrateAsync(SolutionDto dto)
        {
            // One list shared by every hydration step below, and returned unchanged in the result.
            List<string> warnings = new List<string>();
            ISolution solution = _solutionFactory(dto.Name);
            // SaveLocation must be set before any step runs, because each one derives the solution
            // directory from it to resolve relative paths.
            solution.SaveLocation = dto.SaveLocation;
            solution.TestStandMode = dto.TestStandMode;
            // Resets the wrapper before any package relationship lookup in this call asks it for
            // installed packages.
            _packageManagerWrapper.ResetState();
            // Drops messages left over from an earlier HydrateAsync call on this instance.
            _cannotFindPackageDependencyMessages.Clear();
            // This needs to take PluginConfigurationOptions into account when parsing source items
            // so the solution must be hydrated before hydrating source items.
            HydrateSolution(dto, solution, warnings);
            // Must run before distributions, because GetDistributionAsync looks up file items'
            // source items in solution.SourceItems and solution.InputSourceItems.
            HydrateSourceItems(dto, solution, warnings);
            // This needs to take PluginConfigurationOptions into account when parsing distribution items
            // so the solution and source items must be hydrated before hydrating distribution items.
            await HydrateDistributionsAsync(dto, solution, warnings);
            // This needs to take PluginConfigurationOptions into account the distribution items so
            // the solution, source items, and distribution items must be hydrated before hydrating
            // distribution groups.
            HydrateDistributionGroups(dto, solution);
            // Hydrating feeds can cause additional distributions and distribution items to be created
            // which do not need to be hydrated by this method after completion. However, it needs to
            // take PluginConfigurationOptions into account when parsing distribution items so the solution,
            // source items, and (pre-existing) distribution items must be hydrated before hydrating feeds.
            await HydrateFeedsAsync(dto, solution, warnings);

            // Logs only when at least one dependency stayed unresolved after the final pass over
            // all packages.
            if (_cannotFindPackageDependencyMessages.Count > 0)
            {
                // All unique messages go into one list of log details, so the user sees one entry
                // however many dependencies failed.
                var logDetails = LogDetails.CreateList(_cannotFindPackageDependencyMessages, true);
                _logger.LogMessage(MessageMetadata.CannotFindPackageDependency, Operation.None, Duration.Transient, null, null, logDetails);
            }

            // The solution is returned even when warnings were collected; callers decide what to
            // do with them.
            return new DeserializationResult<ISolution>(solution, warnings);
        }

        private void HydrateSolution(SolutionDto dto, ISolution solution, List<string> warnings)
        {
            // The directory of the save file is the base that every relative path in the DTO is
            // resolved against.
            string solutionDirectory = NiLongPath.GetDirectoryName(solution.SaveLocation);
            // Only solution-level options pass a callback, so each option that hydrates
            // successfully raises the solution's plugin-options-changed notification. Distribution
            // and file item options are hydrated without one.
            HydratePluginConfigurationOptions(dto.PluginConfigurationOptions, solution.PluginConfigurationOptions,
                solutionDirectory, warnings, solution.RaisePluginOptionsChanged);
        }

        /// <summary>
        /// Builds the source items and the input source items so that matching paths share one
        /// instance, then rebuilds dependencies and reference counts.
        /// </summary>
        private void HydrateSourceItems(SolutionDto dto, ISolution solution, List<string> warnings)
        {
            string solutionDirectory = NiLongPath.GetDirectoryName(solution.SaveLocation);
            // Materialized as a list because input items and dependents found later are appended
            // to it.
            var sourceItems = GetSourceItems(dto.SourceItems, solutionDirectory, warnings).ToList();

            // Input items are built separately; each is then replaced by the source item at the
            // same path when there is one.
            var inputItems = GetSourceItems(dto.InputSourceItems, solutionDirectory, warnings).ToArray();
            for (var i = 0; i < inputItems.Length; i++)
            {
                // We use references from the source items for any matching input source items;
                // otherwise we add it to the source items.
                var inputItem = inputItems[i];
                // Matched by path equality. For example, if the input "lib\a.dll" also appears
                // among the source items, the solution's input list holds that same source item
                // instance rather than the new copy.
                var matchingSolutionSourceItem = sourceItems.FirstOrDefault(item => item.RelativePath.PathEquals(inputItem.RelativePath));
                // The input list keeps every entry in DTO order, including missing ones.
                solution.InputSourceItems.Add(matchingSolutionSourceItem ?? inputItem);

                // An input with no matching source item joins the source item list only if its
                // file exists; a missing input stays only in InputSourceItems.
                if ((matchingSolutionSourceItem == null) && (!inputItem.IsMissing))
                {
                    sourceItems.Add(inputItem);
                }
            }

            // Runs after the inputs are merged, so dependents that are input items are found by
            // path and reused rather than built again.
            HydrateSourceItemRelationships(dto, sourceItems, solutionDirectory, warnings);

            // Reference counts are worked out from the inputs that exist, against the full list
            // that includes the newly added items and dependents.
            solution.SourceItemsSet.RecalculateReferenceCountsIncludingNewItems(solution.InputSourceItems.Where(item => !item.IsMissing),
                sourceItems);
        }

        /// <summary>
        /// Builds one new source item per DTO, in order, with no removal of duplicates; the result
        /// is a fully built list rather than a lazy sequence.
        /// </summary>
        private IEnumerable<ISourceItem> GetSourceItems(IEnumerable<SourceItemDto> sourceItemDtos, string solutionDirectory,
            List<string> warnings)
        {
            var sourceItemsWithFullPaths = new List<ISourceItem>();
            foreach (var sourceItemDto in sourceItemDtos)
            {
                var sourceItemWithFullPath = GetSourceItem(sourceItemDto, solutionDirectory, warnings);
                sourceItemsWithFullPaths.Add(sourceItemWithFullPath);
            }
            return sourceItemsWithFullPaths;
        }

        /// <summary>
        /// Builds a source item from one DTO. An unresolved root gives a warning, but the item is
        /// still built with the path the mapper returned.
        /// </summary>
        private ISourceItem GetSourceItem(SourceItemDto sourceItemDto, string solutionDirectory,
            List<string> warnings)
        {
            bool sourceRootExists;
            // sourceRootExists is false when the logical root of the relative path cannot be
            // resolved.
            var filename = _sourceRootDirectoryMapper.GetAbsolutePath(solutionDirectory, sourceItemDto.RelativePath,
                out sourceRootExists);
            if (!sourceRootExists)
            {
                string warningMessage = PublicStrings.SourceItemLogicalPathCannotBeResolved.FormatUserText(sourceItemDto.RelativePath);
                warnings.Add(warningMessage);
            }

            // The relative path is kept exactly as stored, so later path comparisons use the DTO
            // text and not the resolved absolute path.
            ISourceItem sourceItem = _sourceItemBuilder.SetRelativePath(sourceItemDto.RelativePath)
                .SetAbsolutePath(filename)
                .SetDiscoverability(sourceItemDto.IsDiscoverable)
                .SetIsProxyForParentDirectory(sourceItemDto.IsProxyForParentDirectory)
                .Build();

            // The virtual flag is applied to the built item rather than through the builder.
            if (sourceItemDto.IsVirtual)
            {
                sourceItem.MakeVirtual();
            }
            return sourceItem;
        }

        /// <summary>
        /// Links each stored source item to its dependents by path, then logs files no plugin
        /// supports and warns about roots whose dependents cannot be discovered.
        /// </summary>
        private void HydrateSourceItemRelationships(SolutionDto dto, ICollection<ISourceItem> sourceItems,
            string solutionDirectory, List<string> warnings)
        {
            // SourceItems are stored as a hierarchical structure. During serialization the hierarchy is
            // destroyed and each node has a pointer to the root of the hierarchy. During deserialization
            // the hierarchy needs to be rebuilt.

            foreach (var sourceItemDto in dto.SourceItems)
            {
                // First would throw if no item had this path, but every DTO in dto.SourceItems was
                // turned into an item in sourceItems by HydrateSourceItems, so a match exists.
                var sourceItem = sourceItems.First(item => item.RelativePath.PathEquals(sourceItemDto.RelativePath));

                // It is not possible to hydrate relationships for missing source items.
                // In addition, there is no point in hydrating relationships for source items
                // that will never be discovered.
                if (!sourceItem.IsMissing && sourceItem.IsDiscoverable)
                {
                    // Dependent DTOs reference other items by relative path; they are resolved
                    // against the shared collection so one file is represented by a single object.
                    foreach (var dependentDto in sourceItemDto.DependentItems)
                    {
                        // A dependent not seen before is built and appended to sourceItems. A
                        // later DTO naming the same path then reuses it. The loop enumerates
                        // dto.SourceItems, not sourceItems, so appending here is allowed.
                        var dependentItem =
                            sourceItems.FirstOrDefault(item => item.RelativePath.PathEquals(dependentDto.RelativePath));
                        if (dependentItem == null)
                        {
                            dependentItem = GetSourceItem(dependentDto, solutionDirectory, warnings);
                            sourceItems.Add(dependentItem);
                        }

                        // Builds the parent-to-child link that serialization flattened.
                        sourceItem.AddDependentItem(dependentItem);
                    }
                }
            }

            // This pass also covers dependents added above, so they are checked like the stored
            // items.
            foreach (var sourceItem in sourceItems)
            {
                // Every item without a supporting plugin is logged internally, even if the
                // condition below also makes it a user warning.
                if (!_pluginManager.IsFileSupportedByNonFailedPlugin(sourceItem.AbsolutePath))
                {
                    _logger.Internal(PublicStrings.NoPluginFound.FormatUserText(sourceItem.AbsolutePath));
                }
                // Warns only for a top-level, real, non-directory file that has dependents but no
                // supporting plugin. For example, a root "app.exe" with two dependents and no
                // plugin triggers the warning, while the same file with no dependents is only
                // logged.
                if (!sourceItem.GetParentFileItems().Any() &&
                    sourceItem.DependentItems.Any() &&
                    !sourceItem.IsVirtual && !sourceItem.IsDirectory &&
                    !_pluginManager.IsFileSupportedByNonFailedPlugin(sourceItem.AbsolutePath))
                {
                    string warningMessage = PublicStrings.PathCannotBeDiscovered.FormatUserText(sourceItem.AbsolutePath);
                    warnings.Add(warningMessage);
                }
            }
        }

        /// <summary>
        /// Called after distributions are hydrated, because groups refer to distributions only by
        /// name.
        /// </summary>
        private void HydrateDistributionGroups(SolutionDto dto, ISolution solution)
        {
            //DistributionGroups needs to take distribution items into account, 
            //so hydrate the distributions first before hydrating the distributionGroups
            foreach (var distributionGroupDto in dto.DistributionGroups)
            {
                var distributionGroup = GetDistributionGroup(distributionGroupDto, solution);
                solution.DistributionGroups.Add(distributionGroup);
            }
        }

        private IDistributionGroup GetDistributionGroup(DistributionGroupDto distributionGroupDto, ISolution solution)
        {
            // A group is created from its name alone and then filled with references to existing
            // distributions.
            IDistributionGroup distributionGroup = _distributionGroupFactory(distributionGroupDto.Name);
            foreach (var distributionDto in distributionGroupDto.Distributions)
            {
                var distributionName = distributionDto.Name;
                // Names are compared ordinal and case-insensitive. A name with no matching
                // distribution is skipped without a warning, so a group can end up smaller than
                // stored, or empty.
                var distribution = solution.Distributions.FirstOrDefault(d => d.Name.OrdinalEquals(distributionName, true));
                if (distribution != null)
                {
                    distributionGroup.Distributions.Add(distribution);
                }
            }
            return distributionGroup;
        }

        /// <summary>
        /// Hydrates every distribution and adds it to the solution, then resolves shortcut targets
        /// and package relationships across all of them.
        /// </summary>
        private async Task HydrateDistributionsAsync(SolutionDto dto, ISolution solution, List<string> warnings)
        {
            // Shared across all distributions, so a shortcut in one distribution can target an
            // item in another; it maps each item DTO to the item created from it.
            var distributionItemsByDto = new Dictionary<DistributionItemDto, IDistributionItem>();
            foreach (var distributionDto in dto.Distributions)
            {
                // Passes the already hydrated solution.SourceItems, so file items reuse those
                // instances.
                var distribution = await GetDistributionAsync(distributionDto, solution, solution.SourceItems,
                    NiLongPath.GetDirectoryName(solution.SaveLocation), distributionItemsByDto, warnings);
                solution.Distributions.Add(distribution);
            }
            // Shortcut targets are set only after every distribution's items have been created and
            // recorded.
            SetTargetForShortcuts(distributionItemsByDto, warnings);
            // A second pass over relationships, now that every package in the solution exists,
            // resolves those that point to packages later in the list.
            await SetPackageForPackageRelationshipsAsync(solution);
        }

        /// <summary>
        /// Points each shortcut at the item created from its target DTO. A shortcut whose target
        /// was not created is deleted, with a warning.
        /// </summary>
        private void SetTargetForShortcuts(Dictionary<DistributionItemDto, IDistributionItem> distributionItemsByDto,
            List<string> warnings)
        {
            // Only shortcut DTOs are visited; the dictionary is read, not changed, while its keys
            // are enumerated.
            foreach (var shortcutItemDto in distributionItemsByDto.Keys.OfType<DistributionShortcutItemDto>())
            {
                var shortcutItemModel = (IDistributionShortcutItem) distributionItemsByDto[shortcutItemDto];
                // The key is the Target DTO the shortcut DTO refers to. It is found only if that
                // item was hydrated, so a target skipped for an unresolved root leaves target
                // null.
                distributionItemsByDto.TryGetValue(shortcutItemDto.Target, out var target);

                if (target != null)
                {
                    shortcutItemModel.Target = target;
                }
                else
                {
                    string warningMessage = PublicStrings.ShortcutTargetNotFound
                        .FormatUserText(shortcutItemModel.DestinationRelativePath, shortcutItemDto.Target.DestinationRelativePath);
                    // The shortcut was already moved into its distribution, so it is deleted there
                    // rather than left with no target.
                    shortcutItemModel.Delete();
                    warnings.Add(warningMessage);
                }
            }
        }

        /// <summary>
        /// Rebuilds the unresolved-dependency set from scratch by checking every relationship of
        /// every package in the solution.
        /// </summary>
        private async Task SetPackageForPackageRelationshipsAsync(ISolution solution)
        {
            // Every relationship is checked again now that all distributions are loaded, so the
            // first pass's lines for packages that appear later in the list are dropped.
            _cannotFindPackageDependencyMessages.Clear();
            // Only distributions that are packages carry relationships.
            foreach (var package in solution.Distributions.OfType<IPackage>())
            {
                foreach (var packageRelationship in package.PackageRelationships)
                {
                    var cannotFindPackageDependencyMessage =
                        await SetPackageForPackageRelationshipAsync(solution, package, packageRelationship);
                    if (!string.IsNullOrEmpty(cannotFindPackageDependencyMessage))
                    {
                        _cannotFindPackageDependencyMessages.Add(cannotFindPackageDependencyMessage);
                    }
                }
            }
        }

        /// <summary>
        /// Tries, in order, an existing link, a package in the solution, then an installed package.
        /// It returns an empty string when the relationship is resolved, and a user message when it
        /// is not.
        /// </summary>
        private async Task<string> SetPackageForPackageRelationshipAsync(ISolution solution, IPackage package,
            IPackageRelationship packageRelationship)
        {
            // Relationships resolved in the first pass are not looked up again.
            if (packageRelationship.Package != null)
            {
                return string.Empty;
            }

            // Solution packages come first, so a package built by this solution wins over an
            // installed package of the same name.
            var packageFromSolution = FindPackageInSolution(solution, packageRelationship.PackageName);
            if (packageFromSolution != null)
            {
                packageRelationship.Package = packageFromSolution;
                return string.Empty;
            }

            // Falls back to the packages the wrapper reports as installed on the machine.
            var packageFromNipm = await FindPackageInInstalledPackagesInNipmAsync(packageRelationship.PackageName);
            if (packageFromNipm != null)
            {
                packageRelationship.Package = packageFromNipm;
                return string.Empty;
            }

            if (packageRelationship.Package == null)
            {
                // The message names the dependent package, the missing package and the kind of
                // relation.
                return PublicStrings.PackageDependencyNotFound
                    .FormatUserText(package.PackageName, packageRelationship.PackageName, packageRelationship.Relation);
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns the first package, in distribution order, whose name matches ordinal and
        /// case-insensitive, or null.
        /// </summary>
        private static IPackage? FindPackageInSolution(ISolution solution, string packageName)
        {
            return solution.Distributions.OfType<IPackage>()
                .FirstOrDefault(p => p.PackageName.OrdinalEquals(packageName, true));
        }

        /// <summary>
        /// Asks the wrapper for the installed package list on each call, with no cancellation, and
        /// returns the first case-insensitive name match or null.
        /// </summary>
        private async Task<IPackage?> FindPackageInInstalledPackagesInNipmAsync(string packageName)
        {
            return (await _packageManagerWrapper.GetInstalledPackagesAsync(CancellationToken.None)).FirstOrDefault(x =>
                x.PackageName.OrdinalEquals(packageName, true));
        }

        /// <summary>
        /// Creates a distribution of the right model type and fills in its properties, custom
        /// executes, items, plugin options and package relationships. The caller decides whether to
        /// add it to the solution.
        /// </summary>
        private async Task<IDistribution> GetDistributionAsync(DistributionDto distributionDto, ISolution solution,
            IEnumerable<ISourceItem> sourceItems,
            string solutionDirectory, Dictionary<DistributionItemDto, IDistributionItem> distributionItemsByDto,
            List<string> warnings)
        {
            // Finds the model type by scanning the AutoMapper type maps. It takes the first map
            // with a non-abstract destination type that this DTO is an instance of, and uses that
            // map's source type. For example, a PackageDto picks the source type of the map whose
            // destination is PackageDto. First throws when no map matches.
            var distributionModelType = Mapper.ConfigurationProvider.Internal().GetAllTypeMaps()
                .Where(t => !t.DestinationType.IsAbstract).First(t => t.DestinationType.IsInstanceOfType(distributionDto))
                .SourceType;

            // The same type then selects the factory, so each DTO type needs both a type map and a
            // registered factory.
            var distribution = _distributionFactory[distributionModelType](distributionDto.Name, solution);
            if (distribution != null)
            {
                // Maps onto the factory-built instance rather than creating a new one, with the
                // save location in the context for path resolvers.
                Mapper.Map<DistributionDto, IDistribution>(distributionDto, distribution,
                    opt => { opt.Items.Add("SaveLocation", solution.SaveLocation); });

                // Only packages carry custom executes; they are handled by hand because their root
                // must be resolved through the target root mapper.
                if (distributionDto is PackageDto packageDto)
                {
                    HydrateCustomExecutes(packageDto, (IPackage) distribution, warnings);
                }

                // Items go before the distribution's plugin options; each file item's own options
                // are hydrated inside.
                HydrateDistributionItems(distributionDto, distribution, sourceItems, solution.InputSourceItems, solutionDirectory,
                    distributionItemsByDto,
                    warnings);

                // Distribution options raise no change callback, unlike the solution-level
                // options.
                HydratePluginConfigurationOptions(distributionDto.PluginConfigurationOptions,
                    distribution.PluginConfigurationOptions, solutionDirectory, warnings);

                // Relationships come last; a target package later in the DTO list is not in the
                // solution yet and is found by the second pass.
                if (distributionDto is PackageDto packageDto2)
                {
                    await HydratePackageRelationshipsAsync(solution, packageDto2, (IPackage) distribution);
                }
            }
            return distribution;
        }

        /// <summary>
        /// Adds a custom execute for each DTO whose root resolves; one with an unknown root is
        /// dropped, with a warning naming the root, executable and arguments.
        /// </summary>
        private void HydrateCustomExecutes(PackageDto distributionDto, IPackage distribution, List<string> warnings)
        {
            foreach (var customExecuteDto in distributionDto.CustomExecutes)
            {
                if (!_targetRootDirectoryMapper.TargetRootExists(customExecuteDto.RootLogicalName))
                {
                    string warning =
                        PublicStrings.CustomExecuteRootLogicalNameCannotBeResolved
                            .FormatUserText(customExecuteDto.RootLogicalName, customExecuteDto.ExeName,
                                customExecuteDto.Arguments);
                    warnings.Add(warning);
                }
                else
                {
                    // Built by hand, copying each field, with the root looked up from its logical
                    // name.
                    var item = new CustomExecute
                    {
                        Root = _targetRootDirectoryMapper.FindTargetRoot(customExecuteDto.RootLogicalName),
                        ExeName = customExecuteDto.ExeName,
                        Arguments = customExecuteDto.Arguments,
                        Step = customExecuteDto.Step,
                        Schedule = customExecuteDto.Schedule,
                        Wait = customExecuteDto.Wait,
                        IgnoreErrors = customExecuteDto.IgnoreErrors,
                        HideConsoleWindow = customExecuteDto.HideConsoleWindow,
                    };

                    // Executes keep the DTO order among those that were kept.
                    distribution.CustomExecutes.Add(item);
                }
            }
        }

        /// <summary>
        /// Creates file, directory and shortcut items for one distribution, moves each into the
        /// distribution, and records each against its DTO for shortcut resolution.
        /// </summary>
        private void HydrateDistributionItems(DistributionDto distributionDto, IDistribution distribution,
            IEnumerable<ISourceItem> sourceItems, IEnumerable<ISourceItem> inputSourceItems,
            string solutionDirectory,
            Dictionary<DistributionItemDto, IDistributionItem> distributionItemsByDto,
            List<string> warnings)
        {
            foreach (DistributionItemDto distributionItemDto in distributionDto.DistributionItems)
            {
                // Items whose destination root cannot be resolved are skipped with a warning and
                // never enter distributionItemsByDto, so a shortcut pointing at one is later
                // deleted.
                if (!_targetRootDirectoryMapper.TargetRootExists(distributionItemDto.DestinationRelativePath))
                {
                    string warning =
                        PublicStrings.DistributionItemLogicalPathCannotBeResolved
                            .FormatUserText(distributionItemDto.DestinationRelativePath);
                    warnings.Add(warning);
                }
                else
                {
                    // Stays null for a DTO that is none of the three known item types; such an
                    // item is skipped without a warning.
                    IDistributionItem? distributionItem = null;

                    if (distributionItemDto is DistributionFileItemDto fileItemDto)
                    {
                        // Reuses the hydrated source item at the same path. If there is none, as
                        // for products outside the solution that pass an empty list, a new source
                        // item is built from the DTO.
                        var sourceItem =
                            sourceItems.FirstOrDefault(s =>
                                s.RelativePath.PathEquals(distributionItemDto.SourceItem.RelativePath)) ??
                            GetSourceItem(fileItemDto.SourceItem, solutionDirectory, warnings);
                        // A directory that is not discoverable is replaced by the input item at
                        // that path, or by a new item if there is none.
                        if (sourceItem.IsDirectory && !sourceItem.IsDiscoverable)
                        {
                            //We'll use the input item, since it actually has it's own hand created child directories.
                            sourceItem =
                                inputSourceItems.FirstOrDefault(s =>
                                    s.RelativePath.PathEquals(distributionItemDto.SourceItem.RelativePath)) ??
                                GetSourceItem(fileItemDto.SourceItem, solutionDirectory, warnings);
                        }

                        // The file item is created against the chosen source item and the DTO's
                        // destination path.
                        distributionItem =
                            _distributionFileItemFactory(sourceItem, fileItemDto.DestinationRelativePath);

                        // Only items whose source item is not in the passed list take this branch,
                        // such as newly built items or input-only directories.
                        if (!sourceItems.Contains(sourceItem))
                        {
                            //If this file came from the source items,
                            //we've already setup the parent chidlren.
                            //If the file didn't come from the source items,
                            //then we want to just disconnect it.
                            if (!distributionItem.SourceItem.IsDirectory ||
                                distributionItem.SourceItem.IsDiscoverable)
                            {
                                // Disconnected unless it is a directory that is not discoverable;
                                // those keep their hand-made child directories.
                                distributionItem.Disconnect();
                            }
                        }

                        // Replace source items with our copies, since the dtos contain a different copies of the source items
                        distributionItem.SourceItem = sourceItem;
                        // File items have their own plugin options, hydrated with no change
                        // callback.
                        HydratePluginConfigurationOptions(fileItemDto.PluginConfigurationOptions,
                            ((IDistributionFileItem) distributionItem).PluginConfigurationOptions, solutionDirectory, warnings);
                    }
                    else if (distributionItemDto is DistributionDirectoryItemDto)
                    {
                        // Directory items need only a name and destination; the mapper copies the
                        // remaining properties below.
                        distributionItem = _distributionDirectoryItemFactory(distributionItemDto.Name,
                            distributionItemDto.DestinationRelativePath);
                    }
                    else if (distributionItemDto is DistributionShortcutItemDto shortcutItemDto)
                    {
                        // The shortcut's target is not known yet; SetTargetForShortcuts sets it
                        // after all distributions are hydrated.
                        distributionItem = _distributionShortcutItemFactory(shortcutItemDto.Name,
                            shortcutItemDto.DestinationRelativePath);
                    }

                    if (distributionItem != null)
                    {
                        // Copies the remaining DTO properties onto the created item.
                        Mapper.Map(distributionItemDto, distributionItem);
                        // Connection to distribution occurs after plugin configuration options are hydrated.
                        distributionItem.MoveToDistribution(distribution);
                        // Indexed by the DTO instance, so shortcuts can find their target through
                        // the target's DTO.
                        distributionItemsByDto[distributionItemDto] = distributionItem;
                    }
                }
            }
        }

        /// <summary>
        /// Copies each stored option onto the option of the same definition name. An option with no
        /// match is a user warning if it was changed from its defaults and only a log entry if not;
        /// a failed value hydration is always a warning.
        /// </summary>
        private void HydratePluginConfigurationOptions(ICollection<ConfigurationOptionDto> configurationOptionsDto,
            ICollection<IConfigurationOption> configurationOptions, string solutionDirectory, List<string> warnings, Action<IConfigurationOption> onPluginConfigurationUpdated = null)
        {
            foreach (ConfigurationOptionDto configurationOptionDto in configurationOptionsDto)
            {
                // Built up front because the same text is used for the warning and for the
                // internal log entry.
                string warningMessage =
                    PublicStrings.PluginOptionsCannotBeResolved
                        .FormatUserText(configurationOptionDto.Definition.Name);
                // Names are compared with ==, which is ordinal and case-sensitive; the first
                // option with that name is used.
                IConfigurationOption? configurationOption =
                    configurationOptions.FirstOrDefault(o =>
                        o.Definition.Name == configurationOptionDto.Definition.Name);
                // No match means no loaded plugin provides this option.
                if (configurationOption == null)
                {
                    if (!configurationOptionDto.HasDefaultValues)
                    {
                        //The plugin isn't installed and the settings are non-default so we need to warn the user.
                        warnings.Add(warningMessage);
                    }
                    else
                    {
                        //The settings are default so it's safe to just warn the user in the log.
                        _logger.Internal(warningMessage);
                    }
                }
                else if (!HydrateConfigurationOption(configurationOptionDto, configurationOption, solutionDirectory))
                {
                    // The value could not be hydrated, so the callback is not raised for this
                    // option.
                    warnings.Add(warningMessage);
                }
                else
                {
                    // Called only after a successful hydration, and only when a callback was
                    // given.
                    onPluginConfigurationUpdated?.Invoke(configurationOption);
                }
            }
        }

        /// <summary>
        /// Maps the definition first and then the value; the return value reflects the value step
        /// only.
        /// </summary>
        private bool HydrateConfigurationOption(ConfigurationOptionDto configurationOptionDto,
            IConfigurationOption configurationOption, string solutionDirectory)
        {
            HydrateConfigurationOptionDefinition(configurationOptionDto.Definition, configurationOption.Definition);
            return HydrateConfigurationOptionValue(configurationOptionDto.Value, configurationOption.Value,
                solutionDirectory);
        }

        private void HydrateConfigurationOptionDefinition(ConfigurationOptionDefinitionDto definitionDto,
            IConfigurationOptionDefinition definition)
        {
            // AutoMapper copies the stored definition onto the existing definition object instead
            // of replacing it.
            Mapper.Map(definitionDto, definition);
        }

        private bool HydrateConfigurationOptionValue(ConfigurationOptionValueDto valueDto,
            IConfigurationOptionValue value, string solutionDirectory)
        {
            // Delegates to the type dispatch, which dialog values also call for each of their
            // nested values.
            return HydrateSpecificConfigurationOptionValue(valueDto, value, solutionDirectory);
        }

        /// <summary>
        /// Chooses a handler by the DTO's runtime type and casts the model value to the matching
        /// interface; the cast throws if the model holds a different kind of value. An unknown DTO
        /// type returns false, which the caller reports as a warning.
        /// </summary>
        private bool HydrateSpecificConfigurationOptionValue(ConfigurationOptionValueDto valueDto,
            IConfigurationOptionValue value, string solutionDirectory)
        {
            bool hydratedValue;
            if (valueDto is BooleanConfigurationOptionValueDto booleanValueDto)
            {
                hydratedValue = HydrateBooleanConfigurationOptionValue(booleanValueDto,
                    (IBooleanConfigurationOptionValue) value);
            }
            else if (valueDto is StringConfigurationOptionValueDto stringValueDto)
            {
                hydratedValue =
                    HydrateStringConfigurationOptionValue(stringValueDto, (IStringConfigurationOptionValue) value);
            }
            else if (valueDto is PathConfigurationOptionValueDto pathValueDto)
            {
                hydratedValue = HydratePathConfigurationOptionValue(pathValueDto, (IPathConfigurationOptionValue) value,
                    solutionDirectory);
            }
            else if (valueDto is DialogConfigurationOptionValuesDto dialogValuesDto)
            {
                hydratedValue = HydrateDialogConfigurationOptionValue(dialogValuesDto,
                    (IDialogConfigurationOptionValues) value, solutionDirectory);
            }
            else if (valueDto is CustomConfigurationOptionValueDto customValueDto)
            {
                hydratedValue =
                    HydrateCustomConfigurationOptionValue(customValueDto, (ICustomConfigurationOptionValue) value);
            }
            else
            {
                // No handler for this DTO type, so the option counts as not hydrated.
                hydratedValue = false;
            }
            return hydratedValue;
        }

        private bool HydrateBooleanConfigurationOptionValue(BooleanConfigurationOptionValueDto valueDto,
            IBooleanConfigurationOptionValue value)
        {
            value.Value = valueDto.Value;
            // Boolean values are copied directly and cannot fail.
            return true;
        }

        private bool HydrateStringConfigurationOptionValue(StringConfigurationOptionValueDto valueDto,
            IStringConfigurationOptionValue value)
        {
            value.Value = valueDto.Value;
            // String values are copied directly and cannot fail.
            return true;
        }

        /// <summary>
        /// Resolves the stored relative path to an absolute one when there is one; both paths are
        /// then set.
        /// </summary>
        private bool HydratePathConfigurationOptionValue(PathConfigurationOptionValueDto valueDto,
            IPathConfigurationOptionValue value, string solutionDirectory)
        {
            // The product license path is now optional
            if (!string.IsNullOrWhiteSpace(valueDto.RelativePath))
            {
                // Whether the root exists is ignored here, so an unresolved root gives no warning
                // for path options.
                value.AbsolutePath = _sourceRootDirectoryMapper.GetAbsolutePath(solutionDirectory, valueDto.RelativePath,
                    out var _);
            }
            else
            {
                // An empty or whitespace-only relative path gives an empty absolute path, and the
                // relative path is still copied as stored.
                value.AbsolutePath = string.Empty;
            }

            value.RelativePath = valueDto.RelativePath;
            // Path values always report success, even when their root was not resolved.
            return true;
        }

        /// <summary>
        /// Hydrates all nested values into a clone and copies the result back only if every one
        /// succeeds, so a partial failure leaves the live values untouched.
        /// </summary>
        private bool HydrateDialogConfigurationOptionValue(DialogConfigurationOptionValuesDto valuesDto,
            IDialogConfigurationOptionValues values, string solutionDirectory)
        {
            // The loop body is empty; each iteration's increment hydrates element i into the
            // clone, and the loop stops at the shorter list or at the first failure. For example,
            // with 3 stored values and 2 in the clone, only the first two are hydrated. If the
            // second fails, the loop stops with hydratedValues false.
            bool hydratedValues = true;
            // Clone the values{which sets the serializer) so that the internals don't pollute the memory of the serializee.
            var mutableValues =
                (IDialogConfigurationOptionValues) values.Clone();
            //Avoid hydrating more values than is available in the clone.
            for (int i = 0;
                i < valuesDto.Values.Count && i < mutableValues.Values.Count && hydratedValues;
                hydratedValues = HydrateSpecificConfigurationOptionValue(valuesDto.Values[i],
                    mutableValues.Values[i], solutionDirectory), i++)
            {
            }

            //If the values were hydrated completely replace the in memory values with the hydrated ones.
            if (hydratedValues)
            {
                // Copies the clone's whole value back at once, so the live object only ever sees a
                // fully hydrated set.
                values.SetValue(mutableValues.GetValue());
            }
            // Also true when either list is empty, because the loop then hydrates nothing.
            return hydratedValues;
        }

        private bool HydrateCustomConfigurationOptionValue(CustomConfigurationOptionValueDto valueDto,
            ICustomConfigurationOptionValue value)
        {
            // ICustomConfigurationOptionValue is the only value type that can contain any type of value.
            // This means that it needs to handle more value types that the normal package builder plugin API would
            // normally allow. The easiest way to handle all cases is to perform conversion using reflection.
            if (!_pluginManager.TryConvert(valueDto, out ICustomConfigurationOptionValue? deserializedValue) ||
                deserializedValue == null)
            {
                // Fails when the plugin manager cannot convert the DTO or the conversion yields
                // null; the caller then warns.
                return false;
            }

            // Copies the converted value into the existing option value instead of replacing the
            // object.
            value.SetValue(deserializedValue.GetValue());
            return true;
        }

        /// <summary>
        /// Creates each relationship, attempts to resolve it right away, and attaches it to the
        /// package.
        /// </summary>
        private async Task HydratePackageRelationshipsAsync(ISolution solution, PackageDto packageDto, IPackage package)
        {
            foreach (var packageRelationshipDto in packageDto.PackageRelationships)
            {
                // The factory needs display name, constraint and version; the mapper then copies
                // the other stored properties.
                var packageRelationship = _packageRelationshipFactory(packageRelationshipDto.DisplayName,
                    packageRelationshipDto.Constraint, packageRelationshipDto.Version);
                Mapper.Map(packageRelationshipDto, packageRelationship);

                // Messages from this first attempt are provisional:
                // SetPackageForPackageRelationshipsAsync clears the set and checks every
                // relationship again once all distributions exist.
                var cannotFindPackageDependencyMessage =
                    await SetPackageForPackageRelationshipAsync(solution, package, packageRelationship);
                if (!string.IsNullOrEmpty(cannotFindPackageDependencyMessage))
                {
                    _cannotFindPackageDependencyMessages.Add(cannotFindPackageDependencyMessage);
                }

                package.AddPackageRelationship(packageRelationship);
            }
        }

        /// <summary>
        /// Runs last, because products look up packages among the hydrated distributions and may
        /// hydrate further packages themselves.
        /// </summary>
        private async Task HydrateFeedsAsync(SolutionDto dto, ISolution solution, List<string> warnings)
        {
            foreach (var feedDto in dto.Feeds)
            {
                // Created through the feed factory chosen by the DTO's model type, then filled in
                // by the mapper.
                var feed = GetFeed(feedDto, solution);
                if (feed != null)
                {
                    // Only a non-null feed is added to the solution.
                    solution.Feeds.Add(feed);
                }
                // Products are hydrated onto the feed object itself.
                await HydrateProductsAsync(feedDto, feed, solution, warnings);
            }
        }

        /// <summary>
        /// Resolves package products to solution packages where possible and builds standalone
        /// packages otherwise; on-disk installer products are mapped directly.
        /// </summary>
        private async Task HydrateProductsAsync(FeedDto feedDto, IFeed feed, ISolution solution, List<string> warnings)
        {
            // A deferred query, evaluated anew for each product against solution.Distributions.
            var packages = solution.Distributions.OfType<IPackage>();
            foreach (var productDto in feedDto.Products.OfType<PackageProductDto>())
            {
                // A product refers to a solution package only when name, display name, version,
                // display version and architecture all match; names are compared
                // case-insensitively.
                var package = packages.FirstOrDefault(p => ComparePackageToDto(p, productDto.Package));
                // With no match, a package is hydrated from the product's DTO but not added to
                // solution.Distributions. It gets an empty source item list and its own item
                // dictionary, so its file items build fresh source items.
                if (package == null)
                {
                    package = await GetDistributionAsync(productDto.Package,
                        solution,
                        Enumerable.Empty<ISourceItem>(),
                        NiLongPath.GetDirectoryName(solution.SaveLocation),
                        new Dictionary<DistributionItemDto, IDistributionItem>(),
                        warnings) as IPackage;
                    // Products containing packages not in the main solution must have a distinct description
                    package.Name = productDto.Package.DisplayName;
                }

                // The product type depends on the feed's runtime type.
                var productModel = _packageProductFactory[feed.GetType()](package);
                // The mapper copies the product's stored properties onto the new product object.
                Mapper.Map(productDto, productModel);
                feed.AddProduct(productModel);
            }
            // Installer products have no package to match, so AutoMapper builds them with the save
            // location in the context.
            foreach (var productDto in feedDto.Products.OfType<OnDiskInstallerProductDto>())
            {
                var product = Mapper.Map<IOnDiskInstallerProduct>(productDto,
                    opt => { opt.Items.Add("SaveLocation", solution.SaveLocation); });
                feed.AddProduct(product);
            }
        }

        /// <summary>
        /// Every listed property must match; the display version is compared through
        /// GetActualDisplayVersion rather than a stored field.
        /// </summary>
        private static bool ComparePackageToDto(IPackage package, PackageDto packageDto)
        {
            return package.Name.OrdinalEquals(packageDto.Name, true) &&
                   package.DisplayName.OrdinalEquals(packageDto.DisplayName, true) &&
                   package.Version == packageDto.Version &&
                   package.GetActualDisplayVersion() == packageDto.DisplayVersion &&
                   package.Architecture == packageDto.Architecture;
        }

        /// <summary>
        /// Finds the feed model type through the same type-map scan as GetDistributionAsync, then
        /// builds and maps the feed.
        /// </summary>
        private IFeed GetFeed(FeedDto feedDto, ISolution solution)
        {
            var feedModelType = Mapper.ConfigurationProvider.Internal().GetAllTypeMaps()
                .Where(t => !t.DestinationType.IsAbstract).First(t => t.DestinationType.IsInstanceOfType(feedDto))
                .SourceType;

            // The factory keyed by the found model type creates the feed for this solution before
            // mapping.
            var feedModel = _feedFactory[feedModelType](feedDto.Name, solution);
            Mapper.Map<FeedDto, IFeed>(feedDto, feedModel,
                opt => { opt.Items.Add("SaveLocation", solution.SaveLocation); });

            return feedModel;
        }
    }
}
