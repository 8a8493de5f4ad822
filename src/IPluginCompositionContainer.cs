using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Container type that manages loading, initializing, collating plugins and their results for us.
    /// </summary>
    public interface IPluginCompositionContainer : IDisposable
    {
        /// <summary>
        /// Gets the plugins that are currently loaded into the container.
        /// </summary>
        IEnumerable<IPlugin> Plugins { get; }

        /// <summary>
        /// Gets the plugin modules that are currently loaded into the container.
        /// </summary>
        IEnumerable<IPluginModule> PluginModules { get; }

        /// <summary>
        /// Replaces a plugin in the container with another plugin.
        /// </summary>
        /// <param name="pluginToReplace">The plugin to replace.</param>
        /// <param name="replacementPlugin">The plugin to replace <paramref name="pluginToReplace"/> with.</param>
        /// <returns><see langword="true"/> if replacement was successful, otherwise <see langword="false"/>.</returns>
        bool ReplacePlugin(IPlugin pluginToReplace, IPlugin replacementPlugin);
    }

    /// <summary>
    /// An Autofac module a plugin exports beside its IPlugin, for the host to register.
    /// </summary>
    public interface IPluginModule : Autofac.Core.IModule
    {
    }
}
