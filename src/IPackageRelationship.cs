using System;
using System.ComponentModel;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A package relationship.
    /// </summary>
    public interface IPackageRelationship : IModelBase
    {
        /// <summary>
        /// The package being referenced by the relationship.
        /// </summary>
        IPackage Package { get; set; }

        /// <summary>
        /// The type of version, auto-update or custom.
        /// </summary>
        VersionType VersionType { get; set; }

        /// <summary>
        /// The custom version.
        /// </summary>
        string Version { get; set; }

        /// <summary>
        /// Display name for this package relationship.
        /// </summary>
        string DisplayName { get; set; }

        /// <summary>
        /// Name of the package relationship.
        /// </summary>
        string PackageName { get; set; }

        /// <summary>
        /// The relation of the other package by this one.
        /// </summary>
        Relation Relation { get; set; }

        /// <summary>
        /// Version constraint of the other package.
        /// </summary>
        Constraint Constraint { get; set; }

        /// <summary>
        /// The owner of this relationship.
        /// </summary>
        IPackage Owner { get; set; }

        /// <summary>
        /// Determines if the relationship is a custom relationship, and whether or not its version is synced. Used to warn the user about the package version changing.
        /// </summary>
        /// <value/>
        bool IsVersionSyncedToPackage { get; }

        /// <summary>
        /// Determines if this relationship is satisfied by the passed in package.
        /// </summary>
        /// <param name="package">The package that is referenced by this relationship.</param>
        /// <returns></returns>
        bool PackageSatisfiesRelationship(IPackage package);

        /// <summary>
        /// Sets the version of the custom package to match the package it is being synced to.
        /// </summary>
        void SetPackageVersionIfSyncedToPackage();
    }
}
