using System.Diagnostics;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A root directory that contains a logical name and physical path.
    /// </summary>
    [DebuggerDisplay("{LogicalName} - {PhysicalPath}")]
    public class RootDirectory : NotifyPropertyChanged
    {
        private string _physicalPath;

        /// <summary>
        /// Store an path like [PackageBuilderResources] or [TargetSystemDrive]
        /// </summary>
        public string LogicalName { get; }

        /// <summary>
        /// Store a fully resolved physical path.
        /// </summary>
        public string PhysicalPath
        {
            get => _physicalPath;

            set
            {
                _physicalPath = value;
                OnPropertyChanged(nameof(PhysicalPath));
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="RootDirectory"/>.
        /// </summary>
        /// <param name="logicalName">The logical name of the path.</param>
        /// <param name="physicalPath">The physical path of the path.</param>
        public RootDirectory(string logicalName, string physicalPath)
        {
            LogicalName = logicalName;
            // Trailing separators are stripped so that prefix matching and replacement line up.
            // For example, "C:\X\" becomes "C:\X", so "C:\X\a" maps to "[L]\a".
            PhysicalPath = physicalPath?.TrimEnd(NiLongPath.DirectorySeparatorChar);
        }
    }
}
