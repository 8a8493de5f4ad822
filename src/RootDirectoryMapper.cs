using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A class than maps absolute physical paths to absolute logical names.
    /// </summary>
    /// <typeparam name="T">The <see cref="RootDirectory"/>.</typeparam>
    public class RootDirectoryMapper<T> : IRootDirectoryMapper<T>
        where T : RootDirectory
    {
        private readonly IList<T> _rootDirectories = new List<T>();

        /// <inheritdoc />
        public IEnumerable<T> RootDirectories => _rootDirectories;

        /// <inheritdoc />
        public T GetRootDirectoryOfPhysicalPath(string absolutePath, params T[] directoriesToIgnore)
        {
            // The longest physical path is tried first, so nested roots win. For example, with
            // "C:\A" and "C:\A\B", the path "C:\A\B\f" maps to "C:\A\B". The match ignores
            // case and takes the root itself or a path below it, so "C:\AB" does not match "C:\A".
            // A root with no physical path on this machine matches nothing.
            var orderedRootDirs = RootDirectories.Where(x => !string.IsNullOrEmpty(x.PhysicalPath)).OrderByDescending(x => x.PhysicalPath.Length);
            foreach (var rootDir in orderedRootDirs)
            {
                var canIgnore = directoriesToIgnore != null && directoriesToIgnore.Contains(rootDir);
                if (!canIgnore && absolutePath.PathIsAtOrBelow(rootDir.PhysicalPath))
                {
                    return rootDir;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public T GetRootDirectoryOfLogicalName(string logicalName)
        {
            // The first logical name that matches, in insertion order, wins; unlike the physical
            // lookup, nothing is sorted by length.
            foreach (var rootDir in RootDirectories)
            {
                if (logicalName.StartsWith(rootDir.LogicalName, true, CultureInfo.InvariantCulture))
                {
                    return rootDir;
                }
            }

            return null;
        }

        /// <inheritdoc />
        public string ConvertPhysicalPathToLogicalName(string physicalRelativePath)
        {
            var rootDir = GetRootDirectoryOfPhysicalPath(physicalRelativePath);
            return rootDir == null
                ? null
                : physicalRelativePath.ReplaceFirstOccurrenceIgnoreCase(rootDir.PhysicalPath, rootDir.LogicalName);
        }

        /// <inheritdoc />
        public string ConvertLogicalNameToPhysicalPath(string logicalRelativePath)
        {
            var rootDir = GetRootDirectoryOfLogicalName(logicalRelativePath);
            return rootDir == null
                ? null
                : logicalRelativePath.ReplaceFirstOccurrenceIgnoreCase(rootDir.LogicalName, rootDir.PhysicalPath);
        }

        /// <inheritdoc />
        public void AddRootDirectories(IEnumerable<T> directories)
        {
            foreach (var directory in directories)
            {
                // Entries are appended without checking for duplicates, so the same root added
                // twice appears twice.
                _rootDirectories.Add(directory);
            }
        }
    }
}
