/*
 * Architecture-sensitive target root that names another target root to adopt children from.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public interface ICanAdoptTargetChildren : IArchitectureSensitive, ITargetRootDirectory
    {
        ITargetRootDirectory TargetAdoptionSource { get; }
    }
}
