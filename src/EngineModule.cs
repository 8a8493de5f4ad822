/*
 * Builds the Autofac registrations for the package builder engine: RegisterServices adds the
 * shared services first, and Load then adds the model types together with keyed factories that let
 * callers pick a concrete feed, distribution or product by a type key. Most services are
 * container-wide singletons, while models are created fresh on each resolve. Plugins are
 * discovered while this module loads, and their modules are registered beside the engine's
 * services. Hand-written factories capture an IComponentContext resolved from the registration
 * context, so they can still resolve later, when they are invoked. The internal log path provider
 * reads an optional override path from an "args" parameter supplied at resolve time.
 */
using Autofac;
using Autofac.Core;
using Autofac.Core.Activators.Reflection;
using AutoMapper;
using NationalInstruments.PackageBuilder.Engine.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Module = Autofac.Module;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Autofac module that the container builder registers to bring in every engine service and
    /// model.
    /// </summary>
    public class EngineModule : Module
    {
        /// <summary>
        /// Registers services before models; the model types have no lifetime set, so each resolve
        /// creates a new instance.
        /// </summary>
        protected override void Load(ContainerBuilder builder)
        {
            RegisterServices(builder);

            // Register models
            builder.RegisterType<Solution>().As<ISolution>();
            builder.RegisterType<LocalFeed>().As<ILocalFeed>();
            builder.RegisterType<PackageInstaller>().As<IPackageInstaller>();
            builder.RegisterType<SystemLinkFeed>().As<ISystemLinkFeed>();
            // Model factories
            builder.Register(c => c.Resolve<Func<string, ISolution, ILocalFeed>>()).Keyed<Func<string, ISolution, IFeed>>(typeof(ILocalFeed));
            builder.Register(c => c.Resolve<Func<string, ISolution, IPackageInstaller>>()).Keyed<Func<string, ISolution, IFeed>>(typeof(IPackageInstaller));
            builder.Register(c => c.Resolve<Func<string, ISolution, ISystemLinkFeed>>()).Keyed<Func<string, ISolution, IFeed>>(typeof(ISystemLinkFeed));
            
            builder.RegisterType<PackageRelationship>().As<IPackageRelationship>();
            builder.RegisterType<Package>().As<IPackage>();
            builder.RegisterType<LocalFeedProduct>().As<ILocalFeedProduct>();            
            builder.RegisterType<BuildStatus>().As<IBuildStatus>();
            builder.RegisterType<InstructionsFile>().As<IInstructionsFile>();

            // This product factory is keyed by the concrete feed type LocalFeed, not an interface,
            // so lookups must use the concrete class as the key.
            builder.Register(c => c.Resolve<Func<IPackage, ILocalFeedProduct>>()).Keyed<Func<IPackage, IProduct>>(typeof(LocalFeed));
            
            builder.RegisterType<PackageInstallerPackageProduct>().As<IPackageInstallerPackageProduct>();
            // Keyed by PackageInstaller in the same way, so an installer's products come from this
            // factory and a local feed's from the one above.
            builder.Register(c => c.Resolve<Func<IPackage, IPackageInstallerPackageProduct>>()).Keyed<Func<IPackage, IProduct>>(typeof(PackageInstaller));

            builder.RegisterType<OnDiskInstallerProduct>().As<IOnDiskInstallerProduct>();
            // Unkeyed, so resolving Func<string, IProduct> always yields on-disk installer
            // products.
            builder.Register<Func<string, IProduct>>(c => c.Resolve<Func<string, IOnDiskInstallerProduct>>());

            builder.RegisterType<SourceDistribution>().As<ISourceDistribution>();
            // Model factories
            builder.Register(c => c.Resolve<Func<string, ISolution, IPackage>>()).Keyed<Func<string, ISolution, IDistribution>>(typeof(IPackage));
            builder.Register(c => c.Resolve<Func<string, ISolution, ISourceDistribution>>()).Keyed<Func<string, ISolution, IDistribution>>(typeof(ISourceDistribution));

            builder.RegisterType<DistributionFileItem>().As<IDistributionFileItem>();
            builder.RegisterType<DistributionDirectoryItem>().As<IDistributionDirectoryItem>();
            builder.RegisterType<DistributionShortcutItem>().As<IDistributionShortcutItem>();
            builder.RegisterType<DistributionRootDirectoryItem>().As<IDistributionRootDirectoryItem>();
            builder.RegisterType<DistributionGroup>().As<IDistributionGroup>();
            // Model factories
            builder.Register(c =>
            {
                // The context passed as c is only valid while this registration resolves; the
                // resolved IComponentContext can still be used later when the returned delegate
                // runs.
                var threadSpecificContext = c.Resolve<IComponentContext>();
                return new Func<string, string, IDistributionDirectoryItem>((name, destinationRelativePath) =>
                {
                    // NamedParameter values bind to constructor parameters by name, so renaming
                    // "name" or "destinationRelativePath" in the item's constructor makes this
                    // resolve fail at run time.
                    return threadSpecificContext.Resolve<IDistributionDirectoryItem>(new NamedParameter("name", name), new NamedParameter("destinationRelativePath", destinationRelativePath));
                });
            });
            builder.Register(c =>
            {
                var threadSpecificContext = c.Resolve<IComponentContext>();
                return new Func<string, string, IDistributionShortcutItem>((name, destinationRelativePath) =>
                {
                    return threadSpecificContext.Resolve<IDistributionShortcutItem>(new NamedParameter("name", name), new NamedParameter("destinationRelativePath", destinationRelativePath));
                });
            });            
            builder.Register(c =>
            {
                var threadSpecificContext = c.Resolve<IComponentContext>();
                // Builds the PackageRelationship.Factory delegate type explicitly; its three
                // arguments must match the constructor parameter names packageName, constraint and
                // version.
                return new PackageRelationship.Factory((packageName, constraint, version) =>
                {
                    return threadSpecificContext.Resolve<IPackageRelationship>(new NamedParameter("packageName", packageName), new NamedParameter("constraint", constraint), new NamedParameter("version", version));
                });
            });
            builder.Register(c =>
            {
                var threadSpecificContext = c.Resolve<IComponentContext>();
                return new Func<ITargetRootDirectory, IDistribution, IDistributionRootDirectoryItem>((targetRootDirectory, ownerDistribution) =>
                {
                    // Root directory items receive both the target root and the owning
                    // distribution through named constructor arguments.
                    return threadSpecificContext.Resolve<IDistributionRootDirectoryItem>(new NamedParameter("targetRootDirectory", targetRootDirectory), new NamedParameter("ownerDistribution", ownerDistribution));
                });
            });

            builder.Register(c =>
            {
                var threadSpecificContext = c.Resolve<IComponentContext>();
                return new Func<string, string, bool, ISourceItem>((relativePath, absolutePath, isDiscoverable) =>
                {
                    // isDiscoverable is passed as a named bool parameter together with the two
                    // paths.
                    return threadSpecificContext.Resolve<ISourceItem>(new NamedParameter("relativePath", relativePath), new NamedParameter("absolutePath", absolutePath), new NamedParameter("isDiscoverable", isDiscoverable));
                });
            });
            builder.RegisterType<SourceItem>().As<ISourceItem>();
            builder.RegisterType<SourceItemsSet>().As<ISourceItemsSet>();

            builder.RegisterType<SourceItemCreator>().As<ISourceItemCreator>();
            builder.RegisterType<SourceItemBuilder>().As<ISourceItemBuilder>();

            builder.RegisterType<ConfigurationOption>().As<IConfigurationOption>();
            builder.RegisterType<ConfigurationOptionDefinition>().As<IConfigurationOptionDefinition>();
            builder.RegisterType<BooleanConfigurationOptionValue>().As<IBooleanConfigurationOptionValue>();
            builder.RegisterType<StringConfigurationOptionValue>().As<IStringConfigurationOptionValue>();
            builder.RegisterType<PathConfigurationOptionValue>().As<IPathConfigurationOptionValue>();
            builder.RegisterType<DialogConfigurationOptionValues>().As<IDialogConfigurationOptionValues>();
            // UsingConstructor with no types selects the parameterless constructor of
            // CustomExecute, whatever other constructors it has.
            builder.RegisterType<CustomExecute>().As<ICustomExecute>().UsingConstructor();
        }

        private static void RegisterServices(ContainerBuilder builder)
        {            
            // SingleInstance makes one shared accessor per container, reused by every component
            // that depends on it.
            builder.RegisterType<FileSystemAccessor>().As<IFileSystemAccessor>().SingleInstance();
            builder.RegisterType<EnvironmentAccessor>().As<IEnvironmentAccessor>().SingleInstance();
            builder.RegisterType<Logger>().As<ILogger>().SingleInstance();

            builder.Register(c => {
                // Known types come from the plugin manager, so data types contributed by plugins
                // can be serialized; this runs every time the factory itself is resolved, because
                // the registration has no lifetime set.
                var providedTypes = c.Resolve<IPluginManager>().GetDtoTypes();

                var settings = new DataContractSerializerSettings
                {
                    KnownTypes = providedTypes,
                    DataContractResolver = new SubstituteOnFailureDataContractResolver()
                };

                // Each call creates a new serializer for the given type, and all of them share one
                // settings object and known-type list.
                return new Func<Type, XmlObjectSerializer>(t => new DataContractSerializer(t, settings));
            });

            // Open generic singleton: one XmlSerializationService per closed type argument, for
            // example one for each T resolved as ISerializationService<T>.
            builder.RegisterGeneric(typeof(XmlSerializationService<>))
                .As(typeof(ISerializationService<>))
                .SingleInstance();

            builder.RegisterType<SolutionProvider>().As<ISolutionProvider>().SingleInstance();

            // Property injection with circular dependencies allowed lets the plugin manager
            // reference services that themselves depend on it. Those properties are only filled in
            // after construction, so they are not available inside its constructor.
            // Plugins are found once, as the container is built, so the modules they export are
            // registered beside the engine's own services.
            var pluginCompositionContainer = new PluginCompositionContainer();
            // Registers the already created container as the instance, so every resolve returns
            // this same object.
            builder.RegisterInstance(pluginCompositionContainer).As<IPluginCompositionContainer>();
            foreach (var pluginModule in pluginCompositionContainer.PluginModules)
            {
                builder.RegisterModule(pluginModule);
            }
            // Only properties are autowired with circular dependencies allowed; constructor cycles
            // would still fail.
            builder.RegisterType<PluginManager>().As<IPluginManager>().SingleInstance().PropertiesAutowired(PropertyWiringOptions.AllowCircularDependencies);

            builder.RegisterType<ProcessingStager>().As<IProcessingStager>().SingleInstance();

            builder.RegisterType<ProcessingAnalyzer>().As<IProcessingAnalyzer>().SingleInstance();

            builder.RegisterType<DistributionStager>().As<IDistributionStager>().SingleInstance();

            builder.RegisterType<TargetRootDirectoryMapper>().As<ITargetRootDirectoryMapper>().SingleInstance();
            // The architecture swapper and both strategies have no lifetime set, so each resolve
            // creates a new one.
            builder.RegisterType<ArchitectureSwapper>().As<IArchitectureSwapper>();
            builder.RegisterType<Swap64ToAnyStrategy>().As<ISwap64ToAnyStrategy>();
            builder.RegisterType<SwapAnyTo64Strategy>().As<ISwapAnyTo64Strategy>();

            builder.RegisterType<SourceRootDirectoryMapper>().As<ISourceRootDirectoryMapper>().SingleInstance();

            builder.RegisterType<DirectoryManager>().As<IDirectoryManager>().SingleInstance();

            builder.RegisterType<SolutionPathResolver>().As<ISolutionPathResolver>().SingleInstance();

            builder.RegisterType<Builder>().As<IBuilder>().SingleInstance();

            builder.RegisterType<OperationDispatcher>().As<IOperationDispatcher>().SingleInstance();

            builder.RegisterType<BuildState>().As<IBuildState>().SingleInstance();

            builder.RegisterType<DiscoveryExclusion>().As<IDiscoveryExclusion>().SingleInstance();
            builder.RegisterType<ExclusionInfo>().As<IExclusionInfo>().SingleInstance();

            builder.RegisterType<DropBehaviorOverrides>().As<IDropBehaviorOverrides>().SingleInstance();
            builder.RegisterType<ProtectedDirectoryInfo>().As<IProtectedDirectoryInfo>().SingleInstance();

            builder.RegisterType<BuildStrategySelector>().As<IBuildStrategySelector>().SingleInstance();
            builder.RegisterType<PackageBuildStrategy>().As<IPackageBuildStrategy>().SingleInstance();
            builder.RegisterType<DistributionGroupBuildStrategy>().As<IDistributionGroupBuildStrategy>().SingleInstance();
            builder.RegisterType<SourceDistributionBuildStrategy>().As<ISourceDistributionBuildStrategy>().SingleInstance();
            builder.RegisterType<PackageInstallerBuildStrategy>().As<IPackageInstallerBuildStrategy>().SingleInstance();
            builder.RegisterType<LocalFeedBuildStrategy>().As<ILocalFeedBuildStrategy>().SingleInstance();

            builder.RegisterType<PackageManagerSession>().As<IPackageManagerSession>().SingleInstance();
            // Registered only as its concrete type, so consumers must depend on
            // PackageRelationshipsResolver directly.
            builder.RegisterType<PackageRelationshipsResolver>().SingleInstance();
            builder.RegisterType<SolutionMappingService>().As<ISolutionMappingService>().SingleInstance();
            // One analyzer per closed IAnalyzer<T>, each shared for the life of the container.
            builder.RegisterGeneric(typeof(Analyzer<>))
                .As(typeof(IAnalyzer<>))
                .SingleInstance();

            // Both profiles are registered as Profile, so resolving IEnumerable<Profile> below
            // returns each of them.
            builder.RegisterType<DtoMappingProfile>().As<Profile>().SingleInstance();
            builder.RegisterType<PackageManagerProfile>().As<Profile>().SingleInstance();
            builder.Register(c =>
            {
                // Every registered Profile is added, so a new mapping profile takes effect once it
                // is registered as Profile.
                var profiles = c.Resolve<IEnumerable<Profile>>();

                // The configuration is built once and kept, because the registration is
                // SingleInstance.
                return new MapperConfiguration(cfg =>
                {
                    foreach (var profile in profiles)
                    {
                        cfg.AddProfile(profile);
                    }
                });
            }).AsSelf().SingleInstance();

            builder.Register(c =>
            {
                var mapperConfiguration = c.Resolve<MapperConfiguration>();
                var threadSpecificContext = c.Resolve<IComponentContext>();
                // The service constructor resolves through the captured context, so types the
                // mapper creates can take their dependencies from the container; the mapper itself
                // is new on each resolve.
                return mapperConfiguration.CreateMapper((t) => threadSpecificContext.Resolve(t));
            }).As<IMapper>();

            builder.RegisterType<SolutionXmlSerializationService>().As<ISolutionXmlSerializationService>().SingleInstance();

            builder.RegisterType<PackageManagerWrapper<IPackage, IFeed>>().As<IPackageManagerWrapper<IPackage, IFeed>>().SingleInstance();

            builder.RegisterType<PackagesCache>().As<IPackagesCache>().SingleInstance();
            // The cache calls this only after it is cleared, so the wrapper's installed list is
            // read again from the package manager.
            builder.Register<PackagesCache.GetInstalledPackages>(c =>
            {
                // The wrapper is a singleton, so the delegate resets and queries the same instance
                // every time.
                var wrapper = c.Resolve<IPackageManagerWrapper<IPackage, IFeed>>();
                return token =>
                {
                    // Clears the wrapper's cached state before the query so the installed list
                    // reflects the current system.
                    wrapper.ResetState();
                    return wrapper.GetInstalledPackagesAsync(token);
                };
            });
            // A method group converted to the delegate type; unlike the installed list, available
            // packages are fetched without a reset.
            builder.Register<PackagesCache.GetAvailablePackages>(c => c.Resolve<IPackageManagerWrapper<IPackage, IFeed>>().GetAvailablePackagesAsync);
            builder.RegisterType<DiscoveryService>().As<IDiscoveryService>();
            builder.RegisterType<PropertyValidator>().As<IPropertyValidator>();
            builder.RegisterType<SolutionAggregateService>().As<ISolutionAggregateService>();
            builder.RegisterType<StagePaths>().As<IStagePaths>();
            builder.RegisterType<Reconnector>().As<IReconnector>();
            builder.Register(c =>
            {
                var threadSpecificContext = c.Resolve<IComponentContext>();
                return new Func<ISourceItem, ISourceItem, IReconnector>((oldItem, newItem) =>
                {
                    // The old and new source items bind by name to the reconnector constructor's
                    // oldItem and newItem parameters.
                    return threadSpecificContext.Resolve<IReconnector>(new NamedParameter("oldItem", oldItem), new NamedParameter("newItem", newItem));
                });
            });

            builder.RegisterType<DiscoverableDirectoryService>().As<IDiscoverableDirectoryService>();
            // Registered as itself and shared, so every consumer sees one set of enabled features.
            builder.RegisterType<EnabledFeatures>().SingleInstance();

            builder.RegisterType<ProductComparer>().As<IEqualityComparer<IProduct>>();

            // p holds the parameters passed to Resolve; with no usable override the default
            // provider is returned.
            builder.Register<IInternalLogPathProvider>((c, p) =>
                {
                    var logFilePath = GetInternalLogFilePathArg(p);
                    if (string.IsNullOrEmpty(logFilePath))
                    {
                        return new DefaultInternalLogPathProvider();
                    }
                    return new CustomInternalLogPathProvider(logFilePath);
                });
        }

        /// <summary>
        /// Returns the path given with the override switch in the "args" parameter, or null when
        /// there are no parameters or no matching argument.
        /// </summary>
        private static string? GetInternalLogFilePathArg(IEnumerable<Autofac.Core.Parameter> p)
        {
            // Without any resolve parameters there are no arguments to search.
            if (p.Any())
            {
                string[]? args = p.Named<string[]>("args");
                var overrideInternalLogFilePathArg = args.FirstOrDefault(x =>
                    x.OrdinalStartsWith("--overrideInternalLogFilePath", true));

                // The switch text is 29 characters, so Substring(30) also skips one separator;
                // Length above 30 requires at least one character after it, and a bare switch plus
                // separator yields null.
                if (overrideInternalLogFilePathArg is { Length: > 30 })
                {
                    // Example: "--overrideInternalLogFilePath='C:\logs\a.log'" gives
                    // "'C:\logs\a.log'" after Substring(30), then C:\logs\a.log once whitespace
                    // and quotes are trimmed from both ends.
                    return (overrideInternalLogFilePathArg.Substring(30).Trim()).Trim('\'', '\"');
                }
            }
            return null;
        }
    }
}
