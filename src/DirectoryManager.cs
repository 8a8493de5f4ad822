/*
 * Resolves the full paths used when building a solution: a default solution folder under the
 * user's Personal folder, the stage, data and control directories of each distribution, and the
 * output directories of distributions and feeds. Relative output and stage settings are resolved
 * against the solution by the injected path resolver, and stage paths append names to those
 * results. GetOrCreateDirectoryPath validates a path the user entered, makes it absolute against a
 * base path and creates the directory if it is missing, reporting validation and IO failures as
 * DetailedException.
 */
using System;
using System.IO;
using System.Linq;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class DirectoryManager : IDirectoryManager
    {
        public const string StageDataDirectoryName = "data";
        public const string StageControlDirectoryName = "control";
        private const string PackageBuilderDirectory = "Package Builder";
        private readonly IFileSystemAccessor _fileSystemAccessor;
        private readonly IEnvironmentAccessor _environmentAccessor;
        private readonly ISolutionProvider _solutionProvider;
        private readonly ISolutionPathResolver _solutionPathResolver;

        public DirectoryManager(
            IFileSystemAccessor fileSystemAccessor,
            IEnvironmentAccessor environmentAccessor,
             ISolutionProvider solutionProvider,
             ISolutionPathResolver solutionPathResolver)
        {
            _fileSystemAccessor = fileSystemAccessor;
            _solutionPathResolver = solutionPathResolver;
            _environmentAccessor = environmentAccessor;
            _solutionProvider = solutionProvider;
        }

        /// <summary>
        /// Returns null rather than creating the folder when it does not exist, so callers must
        /// handle a missing default.
        /// </summary>
        public string GetDefaultSolutionDirectory()
        {
            var defaultSolutionDirectory =
                NiLongPath.Combine(_environmentAccessor.GetFolderPath(Environment.SpecialFolder.Personal), PackageBuilderDirectory);
            
            return _fileSystemAccessor.DirectoryExists(defaultSolutionDirectory) ? defaultSolutionDirectory : null;
        }

        /// <summary>
        /// The stage directory is the resolved output directory plus the distribution name, e.g. an
        /// output that resolves to C:\Sol\Out with name Pkg gives C:\Sol\Out\Pkg; the data and
        /// control paths below are subfolders of it.
        /// </summary>
        public string GetStageDirectoryFullPath(IDistribution distribution)
        {
            return NiLongPath.Combine(_solutionPathResolver.ResolveRelativeToSolution(distribution.OutputDirectory),
                distribution.Name);
        }

        public string GetStageDataDirectoryFullPath(IDistribution distribution)
        {
            return NiLongPath.Combine(GetStageDirectoryFullPath(distribution),
                StageDataDirectoryName);
        }

        public string GetStageControlDirectoryFullPath(IDistribution distribution)
        {
            return NiLongPath.Combine(GetStageDirectoryFullPath(distribution),  StageControlDirectoryName);
        }
        
        /// <summary>
        /// A group with exactly one distribution stages straight into that distribution's data
        /// folder unless the solution is in TestStand mode; any other count, including an empty
        /// group, resolves the group's own StageDirectory against the solution.
        /// </summary>
        public string GetStageDirectoryFullPath(IDistributionGroup distributionGroup)
        {
            if (distributionGroup.Distributions.Count == 1 && !_solutionProvider.Solution.TestStandMode)
            {
                return GetStageDataDirectoryFullPath(distributionGroup.Distributions.First());
            }

            return _solutionPathResolver.ResolveRelativeToSolution(distributionGroup.StageDirectory);
        }

        /// <summary>
        /// A feed's stage folder is its resolved output directory with the feed name appended.
        /// </summary>
        public string GetStageDirectoryFullPath(IFeed feed)
        {
            return NiLongPath.Combine(GetOutputDirectoryFullPath(feed), feed.Name);
        }

        public string GetOutputDirectoryFullPath(IDistribution distribution)
        {
            return _solutionPathResolver.ResolveRelativeToSolution(distribution.OutputDirectory);
        }

        public string GetOutputDirectoryFullPath(IFeed feed)
        {
            return _solutionPathResolver.ResolveRelativeToSolution(feed.OutputDirectory);
        }

        /// <summary>
        /// The length and browsability checks run on the raw input before FromRelativePathFormat
        /// converts it; a relative path is joined to basePath only when basePath is non-empty, and
        /// a blank path returns an empty string without creating anything.
        /// </summary>
        public string GetOrCreateDirectoryPath(string path, string basePath)
        {
            try
            {
                // PathTooLongException is rethrown as DetailedException, so callers deal with one
                // exception type for bad input.
                Validators.CheckForMaxPath(path, false);
            }
            catch (PathTooLongException)
            {
                throw new DetailedException("Path too long.");
            }
            
            if (!IsBrowsablePath(path))
            {
                throw new DetailedException("The directory path is not accessible, valid, or could not be created.");
            }

            path = path.FromRelativePathFormat();

            string absolutePath;
            if (!NiLongPath.IsPathRooted(path) && !string.IsNullOrEmpty(basePath))
            {
                absolutePath = NiLongPath.Combine(basePath, path);
            }
            else if (!string.IsNullOrWhiteSpace(path))
            {
                absolutePath = path;
            }
            else
            {
                return string.Empty;
            }

            try
            {
                // IO-class exceptions raised while normalizing, checking or creating the
                // directory, as judged by ExceptionFilter.IO, get the same message as an
                // unbrowsable path; other exceptions propagate unchanged.
                absolutePath = NiLongPath.GetFullPath(absolutePath);
                if (!_fileSystemAccessor.DirectoryExists(absolutePath))
                {
                    _fileSystemAccessor.CreateDirectory(absolutePath);
                }

                return absolutePath;
            }
            catch (Exception e) when (ExceptionFilter.IO(e))
            {
                throw new DetailedException("The directory path is not accessible, valid, or could not be created.");
            }
        }

        /// <summary>
        /// A UNC path (leading \\) must already exist and pass UNC validation, while any other path
        /// only has to pass Windows path validation, so a local directory need not exist yet; a
        /// null result from a validator means the path passed.
        /// </summary>
        private bool IsBrowsablePath(string path)
        {
            if (path.PathStartsWith(@"\\"))
            {
                return _fileSystemAccessor.DirectoryExists(path) && Validators.ValidateUncPath(path) == null;
            }

            return Validators.ValidateWindowsPath(path) == null;
        }
    }
}
