using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Distribution item backed by one source file, with install-time flags for that file.
    /// </summary>
    public interface IDistributionFileItem : IDistributionItem
    {
        string SourceAbsolutePath { get; }

        bool CreateProgramItem { get; set; }

        bool ActiveXServer { get; set; }

        bool InstallToGac { get; set; }

        /// <summary>
        /// When false there is no staging occurring outside of the source file being copied.
        /// Do not set this to true ever.
        /// </summary>
        bool ProcessDuringStaging { get; set; }

        ICollection<IConfigurationOption> PluginConfigurationOptions { get; }
    }
}
