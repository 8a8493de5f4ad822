using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Possible operations performed by Engine.
    /// </summary>
    public enum Operation
    {
        /// <summary>
        /// The Engine is performing discovery by scanning the solution's file system.
        /// </summary>
        Discover,

        /// <summary>
        /// The Engine is cleaning the solution's Migration folder.
        /// </summary>
        Clean,

        /// <summary>
        /// The Engine is analyzing a distribution for missing dependencies and conflicting or evolving files.
        /// </summary>
        Analyze,

        /// <summary>
        /// The Engine is staging a distribution, moving and reporting conflicting or evolving files.
        /// </summary>
        Stage,

        /// <summary>
        /// The Engine is packing a staged distribution into NI Packages.
        /// </summary>
        Pack,

        /// <summary>
        /// The Engine is performing a sequence of stage-pack-build-deploy operations, based on the current distribution(s), and the build specification.
        /// </summary>
        Build,

        /// <summary>
        /// The Engine is deploying the total products from all distribution(s) into a deployable NI feed.
        /// </summary>
        Deploy,

        /// <summary>
        /// Indicates that an operation is not in progress or an exception occurred during the last operation.
        /// </summary>
        None
    }
}
