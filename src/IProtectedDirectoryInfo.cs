/*
 * Lists the protected directories and checks whether a distribution editor path is one of them.
 */
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IProtectedDirectoryInfo
    {
        IEnumerable<ProtectedDirectory> ProtectedDirectories { get; }
        bool IsProtectedDirectory(string distributionEditorPath);
    }
}
