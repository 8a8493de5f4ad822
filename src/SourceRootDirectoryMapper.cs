using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// The source root directory mapper.
    /// </summary>
    public class SourceRootDirectoryMapper : RootDirectoryMapper<RootDirectory>, ISourceRootDirectoryMapper
    {
        /// <summary>
        /// Kept so the source-only roots below can be resolved through the same accessor the target
        /// mapper uses, which keeps both mappers consistent on one machine.
        /// </summary>
        private readonly IEnvironmentAccessor _environmentAccessor;
        private bool _sourceRootDirectoriesCreated;

        /// <summary>
        /// Initializes a new instance of the <see cref="SourceRootDirectoryMapper"/> class.
        /// </summary>
        /// <param name="targetRootDirectoryMapper">  The target root directory mapper. </param>
        /// <param name="environmentAccessor">        The environment accessor. </param>
        public SourceRootDirectoryMapper(ITargetRootDirectoryMapper targetRootDirectoryMapper, IEnvironmentAccessor environmentAccessor)
        {
            _environmentAccessor = environmentAccessor;
            // The target mapper must already hold its roots here, since they are copied in before
            // the source-only roots are added.
            InitializeRootDirectories(targetRootDirectoryMapper);
        }

        /// <summary>
        /// Gets the absolute path of the provided path.
        /// </summary>
        /// <param name="solutionDirectory">The directory of the package definition.</param>
        /// <param name="logicalPath">The logical path.</param>
        /// <param name="sourceRootFound">A flag indicating where the source root is found. </param>
        /// <returns></returns>
        public string GetAbsolutePath(string solutionDirectory, string logicalPath, out bool sourceRootFound)
        {
            // The alias path converter does the work; this mapper only supplies the root
            // directories it searches.
            return SourceItemAliasPathConverter.GetAbsolutePath(this, solutionDirectory, logicalPath, out sourceRootFound);
        }

        /// <summary>
        /// Gets the relative apth of the provided absolute path.
        /// </summary>
        /// <param name="solutionDirectory">The directory of the package definition.</param>
        /// <param name="absolutePath">The absolute path.</param>
        /// <returns></returns>
        public string GetRelativeSourceRootPath(string solutionDirectory, string absolutePath)
        {
            return SourceItemAliasPathConverter.GetRelativeAliasPath(this, solutionDirectory, absolutePath);
        }

        private void InitializeRootDirectories(ITargetRootDirectoryMapper targetRootDirectoryMapper)
        {
            // The flag makes a second call a no-op, so the target and source-only roots are never
            // added twice.
            if (_sourceRootDirectoriesCreated)
            {
                return;
            }

            _sourceRootDirectoriesCreated = true;

            // The target root directories are also available as source root directories.
            // All valid target root directories e.g. [BootVolume], [Desktop], etc are recognized as qualified source locations by default.
            AddRootDirectories(targetRootDirectoryMapper.RootDirectories);

            // Add the root directories that are only visible as source roots.
            // These root directories are only in the mapping that decodes source file names to physical file system paths.
            var sourceRootDirectories = new[]
            {
                new RootDirectory("[User Desktop]", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.DesktopDirectory)),
                new RootDirectory("[My Documents]", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.Personal)),
                new RootDirectory("[User Profile]", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.UserProfile)),
                new RootDirectory("[Windows]", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.Windows)),
                new RootDirectory("[SysWOW64]", _environmentAccessor.GetFolderPath(Environment.SpecialFolder.SystemX86))
            };

            // Added after the target roots, so those are always registered first in the
            // collection.
            AddRootDirectories(sourceRootDirectories);
        }
    }
}
