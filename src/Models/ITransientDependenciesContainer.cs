using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <remarks>
    /// When a Solution Explorer item is opened in the user's editor, that editor may cause additional files to be opened.
    /// For example, when a LVPROJ is opened in LabVIEW, many additional files are loaded; including VIs, MODs, etc.
    /// When storing relationships between LVPROJ as the dependency and other files, those files are considered TRANSIENT because they are not directly
    /// linked together by the traditional SeekDependencies method performed by LabVIEW on saving the LVPROJ. We need to store these files as dependencies
    /// of LVPROJ, but cannot delete them because they were not discovered via traditional means, and would otherwise be deleted.
    /// </remarks>
    public interface ITransientDependenciesContainer
    {
        /// <summary>
        /// Dependencies kept outside normal discovery. Cleanup must not delete them.
        /// </summary>
        ISet<ITransientDependency> TransientDependencies { get; }
    }
}
