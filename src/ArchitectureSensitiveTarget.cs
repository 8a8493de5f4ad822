using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A <see cref="TargetRootDirectory"/> that overrides its target visibility on architecture
    /// </summary>
    public abstract class ArchitectureSensitiveTarget : TargetRootDirectory, IArchitectureSensitive
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ArchitectureSensitiveTarget" /> class.
        /// </summary>
        /// <param name="logicalName">The logical name.</param>
        /// <param name="niPathName">The National Instruments image path variable.</param>
        /// <param name="physicalPath">The physical path.</param>
        /// <param name="tooltipHintPath">The expected native path.</param>
        protected ArchitectureSensitiveTarget(string logicalName, string niPathName, string physicalPath, string tooltipHintPath) :
            base(logicalName, niPathName, physicalPath, tooltipHintPath)
        {

        }

        /// <inheritdoc />
        public override bool IsVisibleOn(string architecture)
        {
            // Only the two exact lowercase strings are accepted; any other value, including null,
            // throws instead of defaulting to visible.
            switch (architecture)
            {
                case PackageArchitectureValue.All:
                    return IsVisibleOnAnyCpu;
                case PackageArchitectureValue.X64:
                    return IsVisibleOn64Bit;
                default:
                    throw new ArgumentException("Unexpected package architecture value");
            }
        }

        /// <inheritdoc />
        public override bool IsVisibleOn(PackageArchitecture architecture)
        {
            // An enum value outside the two handled members throws rather than being treated as
            // visible.
            switch (architecture)
            {
                case PackageArchitecture.windows_all:
                    return IsVisibleOnAnyCpu;
                case PackageArchitecture.windows_x64:
                    return IsVisibleOn64Bit;
                default:
                    throw new ArgumentException("Unexpected package architecture value");
            }
        }
    }
}
