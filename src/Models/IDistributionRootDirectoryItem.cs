namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Top directory of a distribution, mapped to a target root directory.
    /// </summary>
    public interface IDistributionRootDirectoryItem : IDistributionDirectoryItem
    {
        /// <summary>
        /// <para>
        /// ITargetRootDirectory for the Target Directory selected in the UI.
        /// </para>
        /// <para>
        /// Can be null.
        /// </para>
        /// </summary>
        TargetRootDirectory TargetRootDirectory { get; }

        /// <summary>
        /// Path section of TargetPath.
        /// </summary>
        string PhysicalPath { get; set; }

        /// <summary>
        /// Suggests a default location for a subdirectory of TargetPath
        /// </summary>
        string TooltipHintPath { get; }

        /// <summary>
        /// Default path offered for this root.
        /// </summary>
        string SuggestedPath { get; }
    }
}
