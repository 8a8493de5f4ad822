using System.Collections.Generic;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Converts paths between physical locations and logical names within one kind of root
    /// directory.
    /// </summary>
    public interface IRootDirectoryMapper<T> where T : RootDirectory
    {
        /// <summary>
        /// Roots known to this mapper.
        /// </summary>
        IEnumerable<T> RootDirectories { get; }

        /// <summary>
        /// Finds the root that contains absolutePath, skipping directoriesToIgnore.
        /// </summary>
        T GetRootDirectoryOfPhysicalPath(string absolutePath, params T[] directoriesToIgnore);

        /// <summary>
        /// Finds a root by its logical name.
        /// </summary>
        T GetRootDirectoryOfLogicalName(string logicalName);

        /// <summary>
        /// This method should be used to determine the logical name corresponding to the physical path
        /// (only within the bounds of this method's root directory type).
        /// </summary>
        string ConvertPhysicalPathToLogicalName(string physicalRelativePath);

        /// <summary>
        /// Converts a logical relative path back to a physical relative path.
        /// </summary>
        string ConvertLogicalNameToPhysicalPath(string logicalRelativePath);
                
        /// <summary>
        /// Adds roots to the mapper.
        /// </summary>
        void AddRootDirectories(IEnumerable<T> directories);
    }
}
