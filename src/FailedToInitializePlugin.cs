/*
 * Implements IPlugin for a product whose plugin failed to initialize, and keeps that product's
 * name, file extensions and the exception. The lifecycle and build hooks do nothing, and every
 * query returns an empty list or sequence, so the program can keep running without that support.
 * Only DiscoverDependencies fails: it throws an exception that names the product and wraps the
 * stored one, so the original cause surfaces when dependency discovery reaches this plugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageBuilder.ErrorCodes;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class FailedToInitializePlugin : IPlugin
    {
        /// <summary>
        /// Every instance has this same name; instances are told apart by ProductName.
        /// </summary>
        public string Name { get; } = "Failed to Initialize Support";
        public string ProductName { get; }
        public IEnumerable<string> FileExtensions { get; }
        public IEnumerable<Tuple<string, string>> FileExtensionsThatAreNotDiscoverable { get; }

        public IEnumerable<TargetRootDirectory> TargetRootDirectories
        {
            get { return Enumerable.Empty<TargetRootDirectory>(); }
        }

        public IEnumerable<RootDirectory> SourceRootDirectories
        {
            get { return Enumerable.Empty<TargetRootDirectory>(); }
        }

        public List<IConfigurationOption> SolutionConfigurationOptions
        {
            // Each read builds a new empty list, so a caller that adds to it changes nothing here.
            get { return new List<IConfigurationOption>(); }
        }

        public List<IConfigurationOption> DistributionConfigurationOptions
        {
            get { return new List<IConfigurationOption>(); }
        }

        public List<IConfigurationOption> DistributionItemConfigurationOptions
        {
            get { return new List<IConfigurationOption>(); }
        }

        public List<IConfigurationOption> SourceItemConfigurationOptions
        {
            get { return new List<IConfigurationOption>(); }
        }

        public Exception Exception { get; }

        /// <summary>
        /// Stores the arguments as given; none of them is checked for null.
        /// </summary>
        public FailedToInitializePlugin(string productName, IEnumerable<string> fileExtensions, IEnumerable<Tuple<string, string>> fileExtensionsThatAreNotDiscoverable, Exception exception)
        {
            ProductName = productName;
            FileExtensions = fileExtensions;
            FileExtensionsThatAreNotDiscoverable = fileExtensionsThatAreNotDiscoverable;
            Exception = exception;
        }

        public void Initialize(ISourceRootDirectoryMapper sourceRootDirectoryMapper, ITargetRootDirectoryMapper targetRootDirectoryMapper, IFileSystemAccessor fileSystemAccessor, ISolutionProvider solutionProvider, ILogger logger, IPluginService pluginService)
        {
            // Do nothing.
        }

        public void PreDiscovery(CancellationToken token)
        {
            // Do nothing.
        }

        public void PostDiscovery(CancellationToken token)
        {
            // Do nothing.
        }

        /// <summary>
        /// ThrowException always throws, so the two lines after it never run; C# still requires the
        /// out parameter to be assigned on every path it can see.
        /// </summary>
        public bool DiscoverDependencies(string path, ISourceItemCreator sourceItemCreator, CancellationToken token, out ISourceItem dependencies)
        {
            ThrowException();
            dependencies = null;
            return false;
        }

        public IEnumerable<string> GetDefaultPathExclusions()
        {
            // These queries return empty arrays rather than null, so callers can enumerate the
            // results directly.
            return new string[0];
        }

        public IEnumerable<CompanyProduct> GetDefaultCompanyProductExclusions()
        {
            return new CompanyProduct[0];
        }

        public IEnumerable<LogEntryPayload> GetBuildSummary()
        {
            return new LogEntryPayload[0];
        }

        public IEnumerable<string> GetDefaultProtectedDirectories()
        {
            return new string[0];
        }

        public IEnumerable<IAnalysisRule<IDistributionGroup>> GetAnalysisRules()
        {
            return new IAnalysisRule<IDistributionGroup>[0];
        }

        public void BuildPreCopy(IDistributionGroup distributionGroup, CancellationToken token)
        {
            // Do nothing.
        }

        public void BuildPostCopy(IDistributionGroup distributionGroup, string stageDirectoryFullPath, CancellationToken token)
        {
            // Do nothing.
        }

        public void SolutionConfigurationOptionsChanged(IDialogConfigurationOptionValues dialogOptionValues)
        {
            // Do nothing.
        }

        public IEnumerable<CommandLineParameter> GetCommandLineParameters()
        {
            return Enumerable.Empty<CommandLineParameter>();
        }

        public void UpdateDistributionName(IList<IConfigurationOptionValue> optionValues, string oldDistributionName, string newDistributionName)
        {
            // Do nothing.
        }

        public void UpdateArchitecture(IList<IConfigurationOptionValue> optionValues, IPackage package, IEnumerable<IRequiredTargetMove> requiredMoves)
        {
            // Do nothing.
        }

        public void Dispose()
        {
            // Do nothing.
        }

        private void ThrowException()
        {
            // The stored exception becomes the inner exception, which keeps the original failure's
            // type and stack trace.
            throw new Exception($"The Package Builder support for {ProductName} failed to initialize", Exception);
        }
    }
}
