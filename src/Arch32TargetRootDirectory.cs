using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A <see cref="TargetRootDirectory"/> that overrides its visibility target on architecture and sets a <see cref="TargetAdoptionSource"/> for targets that are supposedly outside it
    /// </summary>
    public class Arch32TargetRootDirectory : ArchitectureSensitiveTarget, ICanAdoptTargetChildren
    {
        /// <inheritdoc />
        public override bool IsVisibleOnAnyCpu { get; } = true;

        /// <inheritdoc />
        public override bool IsVisibleOn64Bit { get; } = true;

        /// <summary>
        /// The target that adopts possible children targets
        /// </summary>
        public ITargetRootDirectory TargetAdoptionSource { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Arch32TargetRootDirectory"/> class.
        /// </summary>
        /// <param name="logicalName">         The logical name. </param>
        /// <param name="niPathName">          The National Instruments image path variable. </param>
        /// <param name="physicalPath">        The physical path. </param>
        /// <param name="tooltipHintPath">     The expected native path. </param>
        /// <param name="targetAdoptionSource">The target that adopts possible children targets</param>
        public Arch32TargetRootDirectory(string logicalName, string niPathName, string physicalPath, string tooltipHintPath, ITargetRootDirectory targetAdoptionSource):
            base(logicalName, niPathName, physicalPath, tooltipHintPath)
        {
            // Points to the 64-bit counterpart of this root, for example [Program Files (32-bit)]
            // pointing to [Program Files (64-bit)].
            TargetAdoptionSource = targetAdoptionSource;
        }
    }
}
