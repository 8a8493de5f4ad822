/*
 * Feed that also carries a description and whether certificates are included.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IPackageInstaller : IFeed
    {
        string Description { get; set; }
        bool IncludeCertificates { get; set; }
    }
}
