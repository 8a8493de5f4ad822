/*
 * Decides which source items are left out of discovery, using two kinds of rule, each kept in
 * separate exclusion and inclusion lists. Path rules are case-insensitive regular expressions
 * tested against an item's absolute path. A path rule may begin with a logical root name, which is
 * replaced by that root's escaped physical folder. Company/product rules test the assembly
 * information of DLL files. ShouldExclude lets any inclusion override every exclusion.
 * LoadDefaultMatches resets the lists to the built-in and plugin-supplied rules, and
 * SaveMatchStrings writes the rules, as originally written, into four sections.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NationalInstruments.PackageBuilder.Engine.Models;
using System.Text.RegularExpressions;
using NationalInstruments.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class ExclusionInfo : IExclusionInfo
    {
        private readonly ILogger _logger;
        private readonly ISourceRootDirectoryMapper _sourceRootDirectoryMapper;
        private readonly IPluginManager _pluginManager;
        private readonly IFileSystemAccessor _fileSystemAccessor;

        /// <summary>
        /// Path rules keep their original string for export alongside the compiled pattern; the
        /// order of adding is the order of export and evaluation.
        /// </summary>
        private readonly List<PathMatch> _pathExclusions = new List<PathMatch>();
        private readonly List<PathMatch> _pathInclusions = new List<PathMatch>();
        private readonly List<CompanyProductMatch> _companyProductExclusions = new List<CompanyProductMatch>();
        private readonly List<CompanyProductMatch> _companyProductInclusions = new List<CompanyProductMatch>();

        /// <summary>
        /// Each entry is a regex pattern; the C# literal "\\\\" becomes "\\" in the pattern, which
        /// matches one literal backslash.
        /// </summary>
        private static readonly IEnumerable<string> DefaultPathExclusions = new[]
            {
                "[Windows]\\\\WinSxS",
            };

        private static readonly IEnumerable<string> DefaultPathInclusions = new[]
            {
                "[Documents]\\\\National Instruments",
                "[User Desktop]",
                "[My Documents]",
            };

        /// <summary>
        /// In the product patterns "." is any character, so the seven ".?" allow up to seven
        /// characters between "Microsoft" and "Windows" or "Visual".
        /// </summary>
        private static readonly IEnumerable<CompanyProduct> DefaultCompanyProductExclusions = new[]
            {
                new CompanyProduct("Microsoft", "Microsoft.?.?.?.?.?.?.?Windows"),
                new CompanyProduct("Microsoft", "NET Framework"),
                new CompanyProduct("Microsoft", "Office"),
                new CompanyProduct("Microsoft", "Microsoft.?.?.?.?.?.?.?Visual"),
            };

        /// <summary>
        /// Empty, so by default only path rules can override an exclusion.
        /// </summary>
        private static readonly IEnumerable<CompanyProduct> DefaultCompanyProductInclusions = Array.Empty<CompanyProduct>();

        /// <summary>
        /// List of current exclusions
        /// </summary>
        public IEnumerable<IMatch> Exclusions => (from e in _pathExclusions select (IMatch) e).Concat(_companyProductExclusions);

        /// <summary>
        /// List of current inclusions
        /// </summary>
        public IEnumerable<IMatch> Inclusions => (from e in _pathInclusions select (IMatch) e).Concat(_companyProductInclusions);

        public ExclusionInfo(
            ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            IFileSystemAccessor fileSystemAccessor,
            IPluginManager pluginManager,
            ILogger logger)
        {
            _sourceRootDirectoryMapper = sourceRootDirectoryMapper;
            _fileSystemAccessor = fileSystemAccessor;
            _pluginManager = pluginManager;
            _logger = logger;
        }

        /// <summary>
        /// Finds a root directory in the given exclusion string.
        /// </summary>
        private RootDirectory FindSourceRootDirectory(string exclusionString)
        {
            // The first root whose logical name is a case-insensitive prefix wins, so the order of
            // RootDirectories decides when one name is a prefix of another.
            foreach (var rootDirectory in _sourceRootDirectoryMapper.RootDirectories)
            {
                if (exclusionString.PathStartsWith(rootDirectory.LogicalName))
                {
                    return rootDirectory;
                }
            }

            return null;
        }

        public void AddPathMatch(string pathToMatch, bool exclude)
        {
            try
            {
                // If exclusion string has the notation '[Windows]', we need to find the
                // value of root directory Windows and then convert the exclusion string
                // to a path. 
                var rootDirectory = FindSourceRootDirectory(pathToMatch);

                PathMatch newPathMatch;

                // A root with no folder on this machine would leave a pattern that matches every
                // path, so its rule is left out.
                if (rootDirectory != null && string.IsNullOrEmpty(rootDirectory.PhysicalPath))
                {
                    // The rule is skipped silently, without a log entry.
                    return;
                }

                if (rootDirectory != null)
                {
                    // Escaping keeps the backslashes and dots of the physical folder literal; for
                    // example, physical "C:\Windows" with rule "[Windows]\\WinSxS" gives the
                    // pattern "C:\\Windows\\WinSxS". This matches that folder anywhere in an
                    // absolute path.
                    var fileSystemSafePath = Regex.Escape(rootDirectory.PhysicalPath);
                    var remainingRelativePath = pathToMatch.Remove(0, rootDirectory.LogicalName.Length);
                    var fileNameMatch = $"{fileSystemSafePath}{remainingRelativePath}";

                    newPathMatch = new PathMatch(pathToMatch, fileNameMatch);
                }
                else
                {
                    // With no known root the rule string is used as the pattern as written, so any
                    // square brackets in it act as a regex character class.
                    newPathMatch = new PathMatch(pathToMatch, pathToMatch);
                }

                if (exclude)
                {
                    _pathExclusions.Add(newPathMatch);
                }
                else
                {
                    _pathInclusions.Add(newPathMatch);
                }
            }
            catch (Exception e) when (ExceptionFilter.Regex(e))
            {
                // A rule whose pattern fails to compile is logged both internally and as a user
                // message, and is then dropped; the remaining rules are still added by the
                // caller's loop.
                var message = MessageMetadata.DiscoveryExclusionRegexFailed.Message.FormatUserText(pathToMatch);
                _logger.LogExceptionInternally(message, e, typeof(ExclusionInfo));
                _logger.LogMessage(MessageMetadata.DiscoveryExclusionRegexFailed, Operation.None, Duration.Transient, null, new object[] { pathToMatch });
            }
        }

        private void AddPathMatches(IEnumerable<string> pathsToClude, bool exclude)
        {
            foreach (var pathToClude in pathsToClude)
            {
                AddPathMatch(pathToClude, exclude);
            }
        }

        public void AddCompanyProductMatch(CompanyProduct companyProductToClude, bool exclude)
        {
            // Unlike path rules, there is no catch here, so an invalid company or product pattern
            // throws out to the caller and stops a batch part-way through.
            var companyProductMatch = new CompanyProductMatch(companyProductToClude);

            if (exclude)
            {
                _companyProductExclusions.Add(companyProductMatch);
            }
            else
            {
                _companyProductInclusions.Add(companyProductMatch);
            }
        }

        public void AddCompanyProductMatches(IEnumerable<CompanyProduct> companyProductsToClude, bool exclude)
        {
            foreach (var companyProductToClude in companyProductsToClude)
            {
                AddCompanyProductMatch(companyProductToClude, exclude);
            }
        }

        public void ClearMatches()
        {
            // All four lists are emptied; the default arrays are static and untouched, so defaults
            // can be reloaded afterwards.
            _pathExclusions.Clear();
            _pathInclusions.Clear();
            _companyProductExclusions.Clear();
            _companyProductInclusions.Clear();
        }

        public void LoadDefaultMatches()
        {
            // Clearing first means that calling this again replaces the rules instead of adding
            // duplicates.
            ClearMatches();

            // Exclusions
            AddPathMatches(DefaultPathExclusions, exclude: true);

            // Inclusions
            AddPathMatches(DefaultPathInclusions, exclude: false);

            // Default exclusions provided by plugins.
            AddPathMatches(_pluginManager.GetDefaultPathExclusions(), exclude: true);

            // Exclusions
            AddCompanyProductMatches(DefaultCompanyProductExclusions, exclude: true);

            // Inclusions
            AddCompanyProductMatches(DefaultCompanyProductInclusions, exclude: false);

            // Default exclusions provided by plugins.
            AddCompanyProductMatches(_pluginManager.GetDefaultCompanyProductExclusions(), exclude: true);
        }

        public bool ShouldExclude(ISourceItem sourceItem)
        {
            // Inclusions are tested first and win. For example, a Microsoft DLL under
            // "[Documents]\\National Instruments" is kept even though a company rule excludes it.
            // Within each list, path rules come before company rules, so the cheaper regex tests
            // run before any assembly information is read.
            var included = Inclusions.Any(e => e.IsMatch(sourceItem, _fileSystemAccessor));
            if (included)
            {
                return false;
            }

            // An item matched by no rule at all is not excluded.
            return Exclusions.Any(e => e.IsMatch(sourceItem, _fileSystemAccessor));
        }

        public void SaveMatchStrings(TextWriter writer)
        {
            // Sections are written in a fixed order with a blank line between them and none after
            // the last; path rules export their original string, not the resolved pattern.
            writer.WriteLine("[Exclude Paths]");

            foreach (var pathMatchExclusion in _pathExclusions)
            {
                writer.WriteLine(pathMatchExclusion.ExportString);
            }

            writer.WriteLine();

            writer.WriteLine("[Include Paths]");

            foreach (var pathMatchInclusion in _pathInclusions)
            {
                writer.WriteLine(pathMatchInclusion.ExportString);
            }

            writer.WriteLine();

            writer.WriteLine("[Exclude Company Products]");

            foreach (var companyProductMatchExclusion in _companyProductExclusions)
            {
                writer.WriteLine(companyProductMatchExclusion.ExportString);
            }

            writer.WriteLine();

            writer.WriteLine("[Include Company Products]");

            foreach (var companyProductMatchInclusion in _companyProductInclusions)
            {
                writer.WriteLine(companyProductMatchInclusion.ExportString);
            }
        }
    }
}
