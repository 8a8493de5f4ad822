namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A required target move
    /// </summary>
    public class RequiredTargetMove : IRequiredTargetMove
    {
        /// <summary>
        /// Constructs a required target move
        /// </summary>
        public RequiredTargetMove(ITargetRootDirectory source, ITargetRootDirectory destination)
        {
            // A move carries directory contents from the source root into the destination root.
            Source = source;
            Destination = destination;
        }

        /// <inheritdoc />
        public ITargetRootDirectory Source { get; }

        /// <inheritdoc />
        public ITargetRootDirectory Destination { get; }
    }
}
