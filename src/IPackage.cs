using NationalInstruments.PackageBuilder.Engine.Events;
using NationalInstruments.PackageManagement.Core;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IPackage : IDistribution, INameChangedSource
    {
     
        /// <summary>
        /// A flag that determines whether the package is visible to an installer that runs at the end of a regular add on process on a DSC distribution.
        /// </summary>
        /// <value>True if yes, false if no.</value>
        bool UserVisible { get; set; }

        /// <summary>
        /// The friendly name
        /// </summary>
        string PackageName { get; set; }
        
        /// <summary>
        /// The source of the distribution, which contains the package name, the minor version, and private key.
        /// </summary>
        /// <example>someName (= 13.5.3-1f99.1) private-key.asc</example>
        string Source { get; set; }

        /// <summary>
        /// The version of the package. It is in the form of major.minor.micro-build.
        /// </summary>
        string Version { get; set; }        

        /// <summary>
        /// The section that the package is in. 
        /// </summary>
        string Section { get; set; }

        /// <summary>
        /// The architecture of the distribution. Refer to the PackageArchitecture type for the possible values.
        /// </summary>
        string Architecture { get; set; }

        /// <summary>
        /// A read-only view over the package relationships.
        /// </summary>
        ReadOnlyObservableCollection<IPackageRelationship> PackageRelationships { get; }

        /// <summary>
        /// The plugin that handles this package.
        /// </summary>
        NIPkgPlugin Plugin { get; set; }

        /// <summary>
        /// The file name of the build package.  
        /// This is read-only and will return an empty string if the distribution has never been built.
        /// </summary>
        string FileName { get; }

        /// <summary>
        /// The tags associated with the distribution. This property is optional.
        /// </summary>
        string Tags { get; set; }

        /// <summary>
        /// Allows the package to trigger an immediate reboot if required.
        /// </summary>
        bool RequiresImmediateReboot { get; set; }

        /// <summary>
        /// A flag that determines whether a package is a store product.
        /// </summary>
        bool StoreProduct { get; set; }

        /// <summary>
        /// A flag that determines if a package belongs to legacy installers, and doesn't belong in the IPKG format.
        /// </summary>
        bool LegacyProduct { get; set; }

        /// <summary>
        /// A flag that determines if the package is a utility.
        /// </summary>
        bool IsUtility { get; }

        /// <summary>
        /// A flag that determines if this package is considered a runtime package.
        /// </summary>
        bool Runtime { get; set; }

        /// <summary>
        /// The custom executes of this package.
        /// </summary>
        IList<ICustomExecute> CustomExecutes { get; set; }

        /// <summary>
        /// Used in control file generation.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Return the display version for a package
        /// </summary>
        string DisplayVersion { get; }

        /// <summary>
        /// Homepage used in package
        /// </summary>
        string Homepage { get; set; }

        /// <summary>
        /// The maintainer of the distribution. This field is required. This should be a name followed by an e-mail address in angle brackets.
        /// </summary>
        string Maintainer { get; set; }

        /// <summary>
        /// The messages associated with this package, that get displayed during an install.
        /// </summary>
        IEnumerable<string> Messages { get; set; }

        /// <summary>
        /// Not required, but nice to have. Some notes about the release, and anything else we would want to tell a user.
        /// </summary>
        string ReleaseNotes { get; set; }

        /// <summary>
        /// The product name of the distribution. 
        /// </summary>
        string ProductName { get; set; }

        /// <summary>
        /// The company name of the distribution.
        /// </summary>
        string CompanyName { get; set; }

        /// <summary>
        /// Derived property that returns the current fully qualified name of the package
        /// </summary>
        string ComputedPackageName { get; }

        /// <summary>
        /// The relative path to the license file from the root of the source directory. Should be a plain text document.
        /// </summary>
        string LicenseFile { get; set; }

        /// <summary>
        /// The synopsis of the distribution. This field is required. It should describe the product in several words, and be marketing friendly. 
        /// </summary>
        string Synopsis { get; set; }

        /// <summary>
        /// The description of the distribution. This field is required. This should describe what the distribution is to a developer in more detail.
        /// </summary>
        string Description { get; set; }

        /// <summary>
        /// The maintainer email address
        /// </summary>
        string MaintainerEmail { get; set; }

        /// <summary>
        /// The maintainer name
        /// </summary>
        string MaintainerName { get; set; }

        /// <summary>
        /// The ReadMe file path
        /// </summary>
        string ReadMeTextFile { get; set; }

        /// <summary>
        /// The build status of this package.
        /// </summary>
        IBuildStatus BuildStatus { get; set; }

        /// <summary>
        /// Specifies how to handle increments.
        /// </summary>
        AutoIncrementVersionNumber AutoIncrementVersion { get; set; }

        /// <summary>
        /// The Feeds assigned to this package.
        /// </summary>
        IList<IFeed> Feeds { get; set; }

        /// <summary>
        /// This package has been built
        /// </summary>
        void BuildComplete(bool success);

        /// <summary>
        /// Returns the description field used in the package control file during the build process.
        /// </summary>
        /// <returns>The description string.</returns>
        string GetDescriptionForControlFile();

        /// <summary>
        /// Queries the relations of this distribution to see if it depends on another given distribution.
        /// </summary>
        /// <param name="package">The package to check if it has a relation to.</param>
        /// <returns>True if the distribution depends on the package, false if it does not.</returns>
        bool DependsOn(IPackage package);

        /// <summary>
        /// Adds a package relationship to this distribution.
        /// </summary>
        /// <param name="packageRelationship">The relationship to add.</param>
        void AddPackageRelationship(IPackageRelationship packageRelationship);

        /// <summary>
        /// Removes a package relationship from this distribution.
        /// </summary>
        /// <param name="packageRelationship">The relationship to remove.</param>
        void RemovePackageRelationship(IPackageRelationship packageRelationship);
    }
}
