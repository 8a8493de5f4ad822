/*
 * Transient dependency: source path, on-disk flag and kind; it can itself hold further transient
 * dependencies.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface ITransientDependency : ITransientDependenciesContainer
    {
        string SourcePath { get; }

        bool ExistsOnDisk { get; }

        TransientDependencyType TransientDependencyType { get; }
    }
}
