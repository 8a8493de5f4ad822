/*
 * Describes a package distribution: its control-file metadata such as name, version, section and
 * architecture, its relationships to other packages, custom install actions, target feeds and
 * build state. Relationships are exposed read-only, so they change only through the add and remove
 * methods. Text destined for the control file is produced by dedicated getter methods rather than
 * read straight from the Description and ReleaseNotes properties.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public interface IPackage : IDistribution
    {
        bool UserVisible { get; set; }

        string PackageName { get; set; }

        string Source { get; set; }

        string Version { get; set; }

        string Section { get; set; }

        string Architecture { get; set; }

        /// <summary>
        /// Read-only view; change it through AddPackageRelationship and RemovePackageRelationship.
        /// </summary>
        ReadOnlyObservableCollection<IPackageRelationship> PackageRelationships { get; }

        NIPkgPlugin Plugin { get; set; }

        string FileName { get; }

        string Tags { get; set; }

        bool RequiresImmediateReboot { get; set; }

        bool StoreProduct { get; set; }

        bool LegacyProduct { get; set; }

        bool IsUtility { get; }

        bool Runtime { get; set; }

        IList<ICustomExecute> CustomExecutes { get; set; }

        string DisplayName { get; }

        /// <summary>
        /// Gets and sets the user defined displayed package version.
        /// </summary>
        /// <remarks>
        /// The value given is not validated.
        /// </remarks>
        string DisplayVersion { get; set; }

        /// <summary>
        /// Lets callers tell a user-set DisplayVersion apart from an unset one.
        /// </summary>
        bool IsDisplayVersionSet { get; }

        string Homepage { get; set; }

        string Maintainer { get; set; }

        IEnumerable<string> Messages { get; set; }

        string ReleaseNotes { get; set; }

        string ProductName { get; set; }

        string CompanyName { get; set; }

        string ComputedPackageName { get; }

        string LicenseFile { get; set; }

        string Synopsis { get; set; }

        string Description { get; set; }

        string MaintainerEmail { get; set; }

        string MaintainerName { get; set; }

        string ReadMeTextFile { get; set; }
        IBuildStatus BuildStatus { get; set; }

        AutoIncrementVersionNumber AutoIncrementVersion { get; set; }

        /// <summary>
        /// Merges and gets all missing package relationships from owned distributions and missing package relationships from plugins.
        /// </summary>
        IEnumerable<IPackageRelationship> MissingPackageRelationships { get; }

        IList<IFeed> Feeds { get; }
        bool IsSolutionPackage { get; }

        /// <summary>
        /// Called with the outcome of a build of this package.
        /// </summary>
        void BuildComplete(bool success);

        void IncrementVersion();

        void AddPackageRelationship(IPackageRelationship packageRelationship);

        void RemovePackageRelationship(IPackageRelationship packageRelationship);

        /// <summary>
        /// Returns the description text to write into the package control file.
        /// </summary>
        string GetDescriptionForControlFile();

        /// <summary>
        /// Returns the release notes text to write into the package control file.
        /// </summary>
        string GetReleaseNotesForControlFile();
    }
}
