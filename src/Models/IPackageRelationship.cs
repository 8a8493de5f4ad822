namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Relationship from the Owner package to another package, with a version and a constraint.
    /// </summary>
    public interface IPackageRelationship : IModelBase
    {
        IPackage Package { get; set; }

        /// <summary>
        /// AutoUpdate follows the last built version, while Custom keeps the version the user
        /// entered.
        /// </summary>
        VersionType VersionType { get; set; }

        string Version { get; set; }

        string DisplayName { get; set; }

        string PackageName { get; set; }

        Relation Relation { get; set; }

        /// <summary>
        /// With NotSet, any version of the package is accepted.
        /// </summary>
        Constraint Constraint { get; set; }

        IPackage Owner { get; set; }

        /// <summary>
        /// When TRUE, the version of the package relationship is retrieved directly from its associated package.
        /// This means that the version of the package relationship will always be assigned with the version of its associated package.
        /// </summary>
        bool IsVersionSyncedToPackage { get; }

        /// <summary>
        /// Checks the package's name and version against this relationship.
        /// </summary>
        bool PackageSatisfiesRelationship(IPackage package);

        /// <summary>
        /// Sets the version of the package relationship with the version of its associated package providing that property <see cref="IsVersionSyncedToPackage"/> is set to true.
        /// </summary>
        void SetPackageVersionIfSyncedToPackage();
    }
}
