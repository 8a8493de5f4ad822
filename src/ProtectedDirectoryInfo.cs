using System.Collections.Generic;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Protection rules for the directories the plugins protect by default.
    /// </summary>
    public class ProtectedDirectoryInfo : IProtectedDirectoryInfo
    {
        private readonly IPluginManager _pluginManager;

        public ProtectedDirectoryInfo(IPluginManager pluginManager)
        {
            _pluginManager = pluginManager;
        }

        /// <summary>
        /// Asked of the plugins on each read, so plugins loaded after this instance are included.
        /// </summary>
        public IEnumerable<ProtectedDirectory> ProtectedDirectories =>
            _pluginManager.GetDefaultProtectedDirectories().Select(path => new ProtectedDirectory(path));

        public bool IsProtectedDirectory(string distributionEditorPath)
        {
            return ProtectedDirectories.Any(directory => directory.IsPathProtected(distributionEditorPath));
        }
    }
}
