namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A <see cref="TargetRootDirectory"/> that overrides its default visibility target on architecture
    /// </summary>
    public class Arch64TargetRootDirectory : ArchitectureSensitiveTarget
    {
        /// <inheritdoc />
        public override bool IsVisibleOn64Bit { get; } = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Arch64TargetRootDirectory"/> class.
        /// </summary>
        /// <param name="logicalName">         The logical name. </param>
        /// <param name="niPathName">          The National Instruments image path variable. </param>
        /// <param name="physicalPath">        The physical path. </param>
        /// <param name="tooltipHintPath">     The expected native path. </param>
        public Arch64TargetRootDirectory(string logicalName, string niPathName, string physicalPath, string tooltipHintPath) :
            base(logicalName, niPathName, physicalPath, tooltipHintPath)
        {
        }

        /// <inheritdoc />
        public override bool IsVisibleOnAnyCpu { get; }
    }
}
