using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Converts between logical names, NI path names and physical paths for target roots.
    /// </summary>
    public interface ITargetRootDirectoryMapper : IRootDirectoryMapper<TargetRootDirectory>
    {
        /// <summary>
        /// Architecture of the machine the tool runs on.
        /// </summary>
        PackageArchitecture SystemArchitecture { get; }

        /// <summary>
        /// Returns the TargetRootDirectory used for default items.
        /// </summary>
        TargetRootDirectory DefaultRootDirectory { get; }

        string GetNiPathNameFromLogicalName(string logicalName);

        string GetLogicalNameFromNiPath(string niPath);

        /// <summary>
        /// Roots listed in directoriesToIgnore are skipped when matching a physical path.
        /// </summary>
        string ConvertPhysicalPathToNiPathNamePath(string physicalPath, params TargetRootDirectory[] directoriesToIgnore);

        string GetTargetStagePath(string distributionTargetDirectory, string destinationLogicalName);

        ITargetRootDirectory FindTargetRoot(string logicalName);

        /// <summary>
        /// Reports whether a target root with this logical name exists.
        /// </summary>
        bool TargetRootExists(string destinationLogicalName);

        /// <summary>
        /// Converts a logical relative path into an NI Path Name relative path.
        /// </summary>
        string ConvertLogicalToNiPathNamePath(string logicalRelativePath);
    }
}
