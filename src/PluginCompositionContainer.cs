using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Linq;
using System.Reflection;
using NationalInstruments.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
  /// <summary>
  /// Provides access to the MEF composition container which has been updated to hook up
  /// all the plugin dependencies.
  /// </summary>
  public sealed class PluginCompositionContainer : IPluginCompositionContainer
  {
    private CompositionContainer _compositionContainer;
    private List<IPlugin> _plugins;
    private List<IPluginModule> _pluginModules;
    private bool _disposed;

    /// <summary>
    /// Gets an enumeration of all the plugins added to MEF.
    /// This value is set once in the constructor.
    /// </summary>
    public IEnumerable<IPlugin> Plugins => _plugins;

    /// <summary>
    /// Gets an enumeration of all the plugin modules added to MEF.
    /// This value is set once in the constructor.
    /// </summary>
    public IEnumerable<IPluginModule> PluginModules => _pluginModules;

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginCompositionContainer"/> class.
    /// </summary>
    public PluginCompositionContainer()
    {
      BuildPluginCatalog();
    }

    /// <summary>
    /// Replaces the plugin.
    /// </summary>
    /// <param name="pluginToReplace">The plugin to replace.</param>
    /// <param name="replacementPlugin">The plugin that will be used instead of pluginToReplace.</param>
    /// <returns>
    /// <c>true</c> indicates that pluginToReplace was found and replaced with replacementPlugin; <c>false</c> otherwise.
    /// </returns>
    public bool ReplacePlugin(IPlugin pluginToReplace, IPlugin replacementPlugin)
    {
      // Plugins are matched by Name using an ordinal comparison, not by reference, and only the
      // first match is replaced.
      int i = _plugins.FindIndex(p => string.Equals(p.Name, pluginToReplace.Name, StringComparison.Ordinal));
      if (i >= 0)
      {
        _plugins[i] = replacementPlugin;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Releases <see cref="CompositionContainer"/> and all resources
    /// used by the current instance of the <see cref="PluginCompositionContainer"/> class.
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
    }

    private void BuildPluginCatalog()
    {
      var pluginDirectory = GetPluginDirectory();
      var aggregateCatalog = new AggregateCatalog();

      try
      {
        // Only assemblies in the program's own folder whose names match *.Plugins.*.dll are
        // scanned, and subfolders are not searched.
        aggregateCatalog.Catalogs.Add(new DirectoryCatalog(pluginDirectory, "*.Plugins.*.dll"));
      }
      catch (System.IO.DirectoryNotFoundException)
      {
        // if Plugins directory does not exist, assume there are no Plugins to load.
      }

      _compositionContainer = new CompositionContainer(aggregateCatalog);
      // Both lists are filled once here, so plugins added to the folder afterwards are not seen,
      // and only ReplacePlugin changes the plugin list.
      _plugins = _compositionContainer.GetExports<IPlugin>().Select(e => e.Value).ToList();
      _pluginModules = _compositionContainer.GetExports<IPluginModule>().Select(e => e.Value).ToList();
    }

    private static string GetPluginDirectory()
    {
      // CodeBase is a file URI, so the path is unescaped to turn sequences such as %20 back into
      // the characters of the real path.
      var executingAssemblyUri = new Uri(Assembly.GetExecutingAssembly().CodeBase);
      return NiLongPath.GetDirectoryName(Uri.UnescapeDataString(executingAssemblyUri.AbsolutePath));
    }

    private void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        _compositionContainer?.Dispose();
      }

      _disposed = true;
    }
  }
}
