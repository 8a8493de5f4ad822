using System.Linq;
using NationalInstruments.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
  /// <summary>
  /// Static class containing methods to be leveraged by <see cref="IPlugin"/> objects.
  /// </summary>
  public static class PluginExtensions
  {
    /// <summary>
    /// Queries a plugin for its services.
    /// </summary>
    /// <param name="plugin">Plugin to be queried for its services.</param>
    /// <returns>The instance (new/existing) of type <see cref="ICustomConfigurationOptionValueProvider"/>.</returns>
    public static ICustomConfigurationOptionValueProvider GetCustomConfigurationOptionValueProvider(this IPlugin plugin)
    {
      // FirstOrDefault returns null when the plugin offers no provider, so callers must check the
      // result.
      return plugin.QueryService<ICustomConfigurationOptionValueProvider>().FirstOrDefault();
    }
  }
}
