// Stands in for the package manager's NationalInstruments.PackageManagement.Deployment types,
// which the engine names in IPackageManagerWrapper but never reads.
namespace NationalInstruments.PackageManagement.Deployment
{
    public class DeployableProduct
    {
    }

    public class MediaSuiteDefinition
    {
    }
}
