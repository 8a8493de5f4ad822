using Autofac;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine.Tests;

/// <summary>
/// A container built from EngineModule as the example builds it, with internal logging started
/// into a temp folder that is removed on dispose, and the default exclusions loaded as the example
/// loads them.
/// </summary>
public sealed class EngineFixture : IDisposable
{
    public EngineFixture(bool loadDefaultMatches = true)
    {
        Folder = Directory.CreateTempSubdirectory("engine-test-").FullName;
        var containerBuilder = new ContainerBuilder();
        containerBuilder.RegisterModule<EngineModule>();
        Container = containerBuilder.Build();
        // The logger posts to the context it was made on; a console start has none, so the
        // tests make it without xunit's, and every entry is written before the call returns.
        var context = SynchronizationContext.Current;
        SynchronizationContext.SetSynchronizationContext(null);
        Logger = Container.Resolve<ILogger>();
        SynchronizationContext.SetSynchronizationContext(context);
        StartInternalLogging(Path.Combine(Folder, "internal.log"));
        Container.Resolve<IPluginManager>();
        if (loadDefaultMatches)
        {
            Container.Resolve<IExclusionInfo>().LoadDefaultMatches();
        }
    }

    public void StartInternalLogging(string path) =>
        Logger.StartInternalLogging(
            Container.Resolve<IFileSystemAccessor>(),
            Container.Resolve<IDirectoryManager>(),
            Container.Resolve<IPackageManagerWrapper<IPackage, IFeed>>(),
            Container.Resolve<IInternalLogPathProvider>(new NamedParameter("args", new[] { "--overrideInternalLogFilePath=" + path })));

    public IContainer Container { get; }

    public ILogger Logger { get; }

    public string Folder { get; }

    public T Resolve<T>() => Container.Resolve<T>();

    /// <summary>Writes a file under the temp folder and returns its full path.</summary>
    public string WriteFile(string relativePath, string text = "content")
    {
        var path = Path.Combine(Folder, relativePath);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    public string LogText => string.Join("\n", Logger.LogEntries.Select(e => e.ToString()));

    public void Dispose()
    {
        Logger.StopSolutionLogging();
        Logger.StopInternalLogging();
        Container.Dispose();
        Directory.Delete(Folder, true);
    }
}
