/*
 * Item to stage: an absolute source path (the only settable property), a relative destination path
 * and a directory flag.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IItemToStage
    {
        string Name { get; }
        string SourceAbsolutePath { get; set; }
        string DestinationRelativePath { get; }
        bool SourceItemIsDirectory { get; }
    }
}
