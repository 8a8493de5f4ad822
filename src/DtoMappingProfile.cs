/*
 * Defines AutoMapper type maps between the engine's model interfaces and their DTO classes. Most
 * maps also run in reverse, so a model graph can be written to DTOs and read back. Fields are
 * never mapped. Every map preserves references, so a shared or cyclic object maps to a single
 * destination instance. Several maps read the save location from the mapping context's Items under
 * "SaveLocation" and use it to turn output directories and installer paths between absolute and
 * relative form. Two private helpers do the output-directory conversion in each direction, and
 * injected factories and the plugin manager build the objects that convention mapping cannot.
 */
using System;
using System.Linq;
using System.Reflection;
using AutoMapper;
using AutoMapper.Internal;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.Engine.Models.Dtos;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// AutoMapper profile for creating DTO objects from script model and vice versa
    /// 
    /// IMPORTANT: All "Ignore()"s must be called individually. https://github.com/AutoMapper/AutoMapper/wiki/5.0-Upgrade-Guide#ignoring-unmapped-members
    /// </summary>
    public class DtoMappingProfile : Profile
    {
        /// <remarks>
        /// Used Autofac to inject this dependency
        /// </remarks>
        public DtoMappingProfile(
            Models.PackageRelationship.Factory packageRelationshipFactory,
            Func<string, IOnDiskInstallerProduct> onDiskInstallerProductFactory,
            ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            IPluginManager pluginManager)
        {
            //
            // global settings
            //

            // if we don't specify which properties we map, all fields gets mapped
            // which means we also need to map all private fields. this leads to 
            // mapping entire classes that are irrelevant to the DTO. 
            //
            // eg, Package.PackageFeed gets the Feed.Packages which gets the package, which gets the PackageFeed and all the way down
            ShouldMapField = fieldInfo => false;
            // A property is mapped only when it has a getter and that getter is public; GetMethod
            // is null for write-only properties, so the comparison with true skips them rather
            // than throwing.
            ShouldMapProperty = propertyInfo => propertyInfo.GetMethod?.IsPublic == true;
            // this mess ensures we don't end up with a new PackagingError when we take a copy of the original package
            this.Internal().ForAllMaps((tm, me) =>
            {
                // ForAllMaps runs this for every type map in the profile, including those created
                // above and below this call.
                tm.PreserveReferences = true;
                // Reference preservation is set on both the type map and its configuration
                // expression, so every map tracks source objects already mapped in the current
                // operation and returns the same destination object when one reappears.
                me.PreserveReferences();
            });

            // e.g. Solution
            //
            CreateMap<ISolution, SolutionDto>();

            // e.g. DistributionSource
            //
            CreateMap<ISourceItem, SourceItemDto>()
                .ReverseMap()
                    .ForMember(p => p.Name, mc => mc.Ignore())
                    .ForMember(p => p.ParentItems, m => m.Ignore())
                    .ForMember(p => p.PluginWillStage, m => m.Ignore())
            ;

            // e.g. DistributionGroup
            //
            CreateMap<IDistributionGroup, DistributionGroupDto>()
                .ReverseMap()
                    .ForMember(di => di.MissingPackageRelationships, m => m.Ignore())
            ;

            // e.g. DistributionItem
            //
            // base class must come before the derived class mappings
            CreateMap<IDistributionItem, DistributionItemDto>()
                .Include<IDistributionFileItem, DistributionFileItemDto>()
                .Include<IDistributionDirectoryItem, DistributionDirectoryItemDto>()
                .Include<IDistributionShortcutItem, DistributionShortcutItemDto>()
            ;

            //  e.g. DistributionFileItem
            //
            CreateMap<IDistributionFileItem, DistributionFileItemDto>()
                .ReverseMap()
                    .ForMember(di => di.SourceItem, m => m.Ignore())
                    .ForMember(di => di.OwnerDistribution, m => m.Ignore())
                    .ForMember(di => di.PluginConfigurationOptions, m => m.Ignore())
            ;

            //  e.g. DistributionDirectoryItem
            //
            CreateMap<IDistributionDirectoryItem, DistributionDirectoryItemDto>()
                .ReverseMap()
                    .ForMember(di => di.SourceItem, m => m.Ignore())
                    .ForMember(di => di.OwnerDistribution, m => m.Ignore())
            ;

            // e.g. DistributionShortcutItem
            //
            CreateMap<IDistributionShortcutItem, DistributionShortcutItemDto>()
                .ReverseMap()
                    .ForMember(di => di.SourceItem, m => m.Ignore())
                    .ForMember(di => di.OwnerDistribution, m => m.Ignore())
                    .ForMember(di => di.Target, m => m.Ignore())
            ;

            //  e.g. ConfigurationOption
            //
            CreateMap<IConfigurationOptionDefinition, ConfigurationOptionDefinitionDto>()
                .ReverseMap()
            ;
            // This base map covers the forward direction only; its Include calls dispatch each
            // value to the derived map matching its runtime type, and those derived maps declare
            // ReverseMap themselves.
            CreateMap<IConfigurationOptionValue, ConfigurationOptionValueDto>()
                .Include<IBooleanConfigurationOptionValue, BooleanConfigurationOptionValueDto>()
                .Include<IStringConfigurationOptionValue, StringConfigurationOptionValueDto>()
                .Include<IPathConfigurationOptionValue, PathConfigurationOptionValueDto>()
                .Include<IDialogConfigurationOptionValues, DialogConfigurationOptionValuesDto>()
                .Include<ICustomConfigurationOptionValue, CustomConfigurationOptionValueDto>()
            ;
            // Configuration options map one way only, model to DTO; there is no ReverseMap here.
            CreateMap<IConfigurationOption, ConfigurationOptionDto>()
            ;
            // The boolean, string, path and dialog value maps rely on convention in both
            // directions, with nothing ignored.
            CreateMap<IBooleanConfigurationOptionValue, BooleanConfigurationOptionValueDto>()
                .ReverseMap()
            ;
            CreateMap<IStringConfigurationOptionValue, StringConfigurationOptionValueDto>()
                .ReverseMap()
            ;
            CreateMap<IPathConfigurationOptionValue, PathConfigurationOptionValueDto>()
                .ReverseMap()
            ;
            CreateMap<IDialogConfigurationOptionValues, DialogConfigurationOptionValuesDto>()
                .ReverseMap()
            ;
            // ConvertUsing replaces member-by-member mapping entirely, so the plugin manager alone
            // decides every property of the resulting DTO.
            CreateMap<ICustomConfigurationOptionValue, CustomConfigurationOptionValueDto>()
                .ConvertUsing((value, _) => {
                        // Conversion counts as failed when TryConvert returns false and also when
                        // it reports success but yields null; both cases end in the throw below.
                        if (!pluginManager.TryConvert(value, out CustomConfigurationOptionValueDto customConfigurationOptionValueDto) || customConfigurationOptionValueDto == null)
                        {
                            throw new PluginSaveException(); // We just need to catch a non-null exception so we can raise a PackagingError later
                        }
                        // The converted DTO is returned as-is and no convention mapping is applied
                        // on top of it.
                        return customConfigurationOptionValueDto;
                    }
                )
            ;

            // e.g. PackageRelationship
            //
            CreateMap<IPackageRelationship, PackageRelationshipDto>()
                .ReverseMap()
                .ForMember(r => r.Name, mc => mc.Ignore())
                .ForMember(r => r.Owner, mc => mc.Ignore()) // Relationships don't have Owners on disk right now, and we don't need them to have Owners to execute builds
                .ConstructUsing(r => packageRelationshipFactory(r.PackageName, r.Constraint, r.Version));


            // e.g. Feed
            //
            CreateMap<IFeed, FeedDto>()
                .ForMember(dto => dto.Uri, 
                    m => m.MapFrom((model, dto, destMember, context) =>
                    {
                        // The feed DTO's Uri is filled from the model's OutputDirectory rather
                        // than from a same-named property, and a rooted path is made relative to a
                        // source root; the Include calls let local feeds and package installers
                        // inherit this member map.
                        return ResolveModelOutputDirectoryRootDirectory(sourceRootDirectoryMapper, model.OutputDirectory, context);
                    })
                )
                .Include<ILocalFeed, LocalFeedDto>()
                .Include<IPackageInstaller, PackageInstallerDto>();


            // e.g. Product
            //
            CreateMap<IProduct, ProductDto>()
                .Include<ILocalFeedProduct, LocalFeedProductDto>()
                .Include<IPackageInstallerPackageProduct, PackageInstallerPackageProductDto>()
                .Include<IOnDiskInstallerProduct, OnDiskInstallerProductDto>()
            ;


            // e.g. LocalFeed
            //
            CreateMap<ILocalFeed, LocalFeedDto>()
                .ReverseMap()
                    .ForMember(lf => lf.Name, mc => mc.Ignore())
                    .ForMember(lf => lf.Products, m => m.Ignore())
                    .ForMember(model => model.OutputDirectory, 
                        m => m.MapFrom((dto, model, destMember, context) =>
                        {
                            // On load, Uri feeds OutputDirectory, reversing the forward map: a
                            // value whose root is a logical name known to the mapper becomes an
                            // absolute path under the save location's parent directory.
                            return ResolveDtoOutputDirectoryRootDirectory(sourceRootDirectoryMapper, dto.Uri, context);
                        })
                    )
            ;

            // e.g. LocalFeedProduct
            //
            CreateMap<ILocalFeedProduct, LocalFeedProductDto>()
                .ReverseMap()
                .ForMember(lfp => lfp.Package, mc => mc.Ignore())
            ;

            // e.g. PackageInstaller
            //
            CreateMap<IPackageInstaller, PackageInstallerDto>()
                .ReverseMap()
                    .ForMember(pi => pi.Products, m => m.Ignore())
                    .ForMember(model => model.OutputDirectory,
                        m => m.MapFrom((dto, model, destMember, context) =>
                        {
                            // Package installers resolve Uri back to OutputDirectory exactly as
                            // local feeds do, so both feed kinds round-trip the same way.
                            return ResolveDtoOutputDirectoryRootDirectory(sourceRootDirectoryMapper, dto.Uri, context);
                        })
                    )
            ;

            // e.g. PackageInstallerPackageProduct
            //
            CreateMap<IPackageInstallerPackageProduct, PackageInstallerPackageProductDto>()
                .ReverseMap()
                .ForMember(pipp => pipp.Name, mc => mc.Ignore())
                .ForMember(pipp => pipp.Package, mc => mc.Ignore())
            ;

            // e.g. OnDiskInstallerProduct
            //
            CreateMap<IOnDiskInstallerProduct, OnDiskInstallerProductDto>()
                .ForMember(dto => dto.Path,
                    m => m.MapFrom((model, dto, destMember, context) => PathExtensions.MakeRelativePathTo(context.Items["SaveLocation"] as string, model.Path))
                )
                .ReverseMap()
                .ConstructUsing((dto, context) =>
                {
                    // The DTO's Path was written relative to the full save location by
                    // MakeRelativePathTo above; the same value is used here as the base to restore
                    // it. The output-directory helpers instead use its parent directory.
                    var basePath = context.Items["SaveLocation"] as string;
                    // The model is created by the injected factory from the absolute path, so Path
                    // is already set before any other member is copied.
                    return onDiskInstallerProductFactory(PathExtensions.GetAbsolutePathFor(basePath, dto.Path));
                })
                .AfterMap((dto, model) => { // AfterMap would be called after constructing
                    // After construction, each public DTO property except Path is copied onto the
                    // model property of the same name by reflection. The model's runtime type must
                    // therefore have a settable property for every other DTO property name. Path
                    // is skipped so the relative DTO value does not overwrite the absolute one
                    // from the factory.
                    dto.GetType().GetProperties().Where(prop => prop.Name != nameof(OnDiskInstallerProductDto.Path)).ToList().ForEach(prop =>
                        model.GetType().GetProperty(prop.Name).SetValue(model, prop.GetValue(dto))
                    );
                })
            ;
            // The product's runtime type would otherwise find the abstract IProduct map first.
            CreateMap<OnDiskInstallerProduct, OnDiskInstallerProductDto>()
                .IncludeBase<IOnDiskInstallerProduct, OnDiskInstallerProductDto>();

            //  e.g. CustomExecute
            //
            CreateMap<ICustomExecute, CustomExecuteDto>()
                .ReverseMap()
            ;

            // e.g. SourceDistribution
            //
            CreateMap<ISourceDistribution, SourceDistributionDto>()
                .ReverseMap()
                    .ForMember(sd => sd.DistributionItems, m => m.Ignore())
                    .ForMember(sd => sd.PluginConfigurationOptions, m => m.Ignore())
                    .ForMember(model => model.OutputDirectory,
                        m => m.MapFrom((dto, model, destMember, context) =>
                        {
                            // Source distributions resolve their DTO OutputDirectory back to an
                            // absolute path when it uses a known logical root; their items and
                            // plugin options are left to other code.
                            return ResolveDtoOutputDirectoryRootDirectory(sourceRootDirectoryMapper, dto.OutputDirectory, context);
                        })
                    )
            ;

            // e.g. Distribution
            //
            CreateMap<IDistribution, DistributionDto>()
                .ForMember(dto => dto.OutputDirectory, 
                    m =>  m.MapFrom((model, dto, destMember, context) =>
                    {
                        // This forward conversion applies to every distribution kind; packages and
                        // source distributions inherit it through the Include calls below.
                        return ResolveModelOutputDirectoryRootDirectory(sourceRootDirectoryMapper, model.OutputDirectory, context);
                    })
                )
                .Include<IPackage, PackageDto>()
                .Include<ISourceDistribution, SourceDistributionDto>()
            ;

            // e.g. Package
            //
            CreateMap<IPackage, PackageDto>()
                .ForMember(dto => dto.DisplayVersion,
                    m => m.MapFrom((model, dto, destMember, context) => model.GetActualDisplayVersion())
                )
                .ReverseMap()
                .ForMember(p => p.CustomExecutes, m => m.Ignore())
                .ForMember(p => p.DistributionItems, m => m.Ignore())
                .ForMember(p => p.PluginConfigurationOptions, m => m.Ignore())
                .ForMember(p => p.PackageRelationships, m => m.Ignore())
                .ForMember(p => p.IsUtility, m => m.Ignore())
                .ForMember(p => p.Section,
                    m => m.MapFrom((dto, model, destMember, context) => dto.Section ?? Package.DefaultSectionValue)
                )
                .ForMember(model => model.OutputDirectory,
                    m => m.MapFrom((dto, model, destMember, context) =>
                    {
                        // On load, a package's OutputDirectory is expanded the same way as other
                        // distributions. A missing Section falls back to
                        // Package.DefaultSectionValue on the line above, so a null Section in the
                        // DTO never reaches the model.
                        return ResolveDtoOutputDirectoryRootDirectory(sourceRootDirectoryMapper, dto.OutputDirectory, context);
                    })
                )
            ;

            // e.g. IBuildStatus
            //
            CreateMap<IBuildStatus, BuildStatusDto>()
                .ReverseMap()
                .ForMember(bs => bs.MostRecentBuildSuccessful, m => m.MapFrom(pm => pm.BuildEverSuccessful))
                .ConstructUsingServiceLocator()
                ;
        }
        

        /// <summary>
        /// Prepares a model output directory for saving. Only rooted paths are rewritten, relative
        /// to a source root found from the directory that holds the saved file.
        /// </summary>
        private static string ResolveModelOutputDirectoryRootDirectory(ISourceRootDirectoryMapper sourceRootDirectoryMapper, string outputDirectory, ResolutionContext context)
        {
            // Only absolute paths are rewritten, so SaveLocation is read from the context only in
            // that case; a relative value never needs it.
            if (NiLongPath.IsPathRooted(outputDirectory))
            {
                // The indexer is read directly, so mapping a rooted output directory requires the
                // caller to have placed "SaveLocation" in the context Items.
                var saveLocationFullPath = context.Items["SaveLocation"] as string;
                // The base for source roots is the directory containing the saved file, not the
                // file path itself.
                var saveLocationParentDirectory = NiLongPath.GetDirectoryName(saveLocationFullPath);
                // The mapper chooses how the absolute path is expressed relative to a source root
                // of that directory.
                return sourceRootDirectoryMapper.GetRelativeSourceRootPath(saveLocationParentDirectory, outputDirectory);
            }
            // Non-rooted values are written unchanged, so a value that is already relative
            // round-trips without change.
            return outputDirectory;
        }

        /// <summary>
        /// Reverses the model-side helper for loading. A value is expanded to an absolute path only
        /// when its root is a logical name the source-root mapper recognises.
        /// </summary>
        private static string ResolveDtoOutputDirectoryRootDirectory(ISourceRootDirectoryMapper sourceRootDirectoryMapper, string outputDirectory, ResolutionContext context)
        {
            // Values without a recognised logical root, such as plain absolute or relative paths,
            // skip expansion and never touch SaveLocation.
            if (sourceRootDirectoryMapper.GetRootDirectoryOfLogicalName(outputDirectory) != null)
            {
                var saveLocationFullPath = context.Items["SaveLocation"] as string;
                // The same parent directory as the saving helper is used, so a value written and
                // then read against one save location resolves to the same source root.
                var saveLocationParentDirectory = NiLongPath.GetDirectoryName(saveLocationFullPath);
                // GetAbsolutePath also reports something through its out parameter, which is
                // discarded here; only the returned path is used.
                return sourceRootDirectoryMapper.GetAbsolutePath(saveLocationParentDirectory, outputDirectory, out var _);
            }
            // The value is returned exactly as the DTO held it when no known logical root applies.
            return outputDirectory;
        }
    }
}
