/*
 * Models a relationship from an owner package to another package, given by name, with a version
 * constraint and a version. When tied to a Package object, it copies that package's display name
 * and package name. It also keeps its own version equal to the package's whenever
 * IsVersionSyncedToPackage holds, and follows later changes through the package's PropertyChanged
 * event. Setting VersionType or Constraint runs the sync again. ToString writes the name followed
 * by a parenthesized operator and version, and a public regex parses that shape back apart.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;
using PackageManager;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class PackageRelationship : ModelBase, IPackageRelationship
    {
        private IPackage package;
        private VersionType versionType;
        private string version;
        /// <summary>
        /// A delegate with the same first three parameters as the constructor.
        /// </summary>
        public delegate IPackageRelationship Factory(string packageName, Constraint constraint, string version);
        private readonly IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper;
        private Constraint constraint;
        private string displayName;
        private string packageName;
        /// <summary>
        /// Captures a name with no spaces, then an optional parenthesized part holding a one- or
        /// two-character operator and a version that starts with three dotted numbers. For example,
        /// "pkg (&gt;=1.2.3)" gives PackageName "pkg", Constraint "&gt;=" and Version "1.2.3".
        /// </summary>
        public static readonly Regex PackageRelationshipRegex = new Regex(@"(?<PackageName>[^ ]+)\s*(\((?<Constraint>[>,=,<]{1,2})?\s*(?<Version>\d+\.\d+\.\d+.*)?\))?");

        public PackageRelationship(string packageName, Constraint constraint, string version, IPackageManagerWrapper<IPackage, IFeed> packageManagerWrapper, IPropertyValidator propertyValidator) : base(propertyValidator)
        {
            // The fields are set directly, so no change notification or version sync runs during
            // construction.
            this.packageName = packageName;
            this.constraint = constraint;
            this.version = version;
            this.packageManagerWrapper = packageManagerWrapper;
            RegisterValidationRules();
        }

        public IPackage Package
        {
            get { return package; }
            set
            {
                // The old package is unsubscribed before it is replaced, so it stops pushing
                // changes here; the new one is subscribed only after its values have been copied.
                if (package != value)
                {
                    if (package != null)
                    {
                        package.PropertyChanged -= PackageOnPropertyChanged;
                    }

                    package = value;

                    // Assigning null clears the display name and package name, but the version is
                    // left as it is, because the sync does nothing without a package.
                    DisplayName = package?.DisplayName;
                    PackageName = package?.PackageName;
                    SetPackageVersionIfSyncedToPackage();

                    if (package != null)
                    {
                        package.PropertyChanged += PackageOnPropertyChanged;
                    }
                }
            }
        }

        public VersionType VersionType
        {
            get { return versionType; }
            set
            {
                SetProperty(ref versionType, value);
                // The new VersionType is stored first, so the sync check sees it.
                SetPackageVersionIfSyncedToPackage();
            }
        }

        public sealed override string Name
        {
            // Name is an alias for DisplayName.
            get { return DisplayName; }
            set { DisplayName = value; }
        }

        public string DisplayName
        {
            get { return displayName; }
            set
            {
                SetProperty(ref displayName, value);
            }
        }

        public string PackageName
        {
            get { return packageName; }
            set
            {
                SetProperty(ref packageName, value);
            }
        }

        public string Version
        {
            get { return version; }
            set
            {
                SetProperty(ref version, value);
            }
        }

        public Relation Relation { get; set; }

        public Constraint Constraint
        {
            get { return constraint; }
            set
            {
                SetProperty(ref constraint, value);
                SetPackageVersionIfSyncedToPackage();
            }
        }

        public IPackage Owner { get; set; }

        /// <summary>
        /// Determines whether this relationship's version should be synced to <see cref="Package"/>.
        /// The version is synced when <see cref="VersionType"/> is LatestInFeed or
        /// <see cref="Constraint"/> is NotSet.
        /// </summary>
        public bool IsVersionSyncedToPackage => VersionType == VersionType.LatestInFeed || Constraint == Constraint.NotSet;

        /// <summary>
        /// Returns true at once for the same Package object. Otherwise the names must match
        /// exactly, case included, and unless the constraint is NotSet, the wrapper must confirm
        /// the candidate's version against Version using the constraint's operator.
        /// </summary>
        public bool PackageSatisfiesRelationship(IPackage package)
        {
            if (package == null) return false;

            if (this.Package != package)
            {
                return PackageName.Equals(package.PackageName)
                       && (Constraint.Equals(Constraint.NotSet) || packageManagerWrapper.CompareVersions(package.Version, Constraint.ToNIPkgCompareOperatorType(), Version));
            }
            return true;
        }

        /// <summary>
        /// If this relationship is synced to the package, set its version to match the version of the package
        /// </summary>
        public void SetPackageVersionIfSyncedToPackage()
        {
            // For example, with Constraint NotSet and a package at 2.0.1, Version becomes 2.0.1.
            // With Constraint LaterOrEqual and a VersionType other than LatestInFeed, Version
            // stays as entered.
            if (IsVersionSyncedToPackage)
            {
                if (package != null)
                    SetProperty(ref version, package.Version, nameof(Version));
            }
        }

        public override string ToString()
        {
            // The strict constraints are written as >> and <<; the other three take their operator
            // text from the Display attribute name on the enum member.
            switch (Constraint)
            {
                case Constraint.NotSet:
                    return $"{PackageName}";
                case Constraint.StrictlyLater:
                    return $"{PackageName} (>>{Version})";
                case Constraint.StrictlyEarlier:
                    return $"{PackageName} (<<{Version})";
                case Constraint.LaterOrEqual:
                case Constraint.Equal:
                case Constraint.EarlierOrEqual:
                    return $"{PackageName} ({constraint.GetAttribute<DisplayAttribute>().Name}{Version})";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void PackageOnPropertyChanged(object s, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                // Matched on the property name "Name", so the display name is refreshed when the
                // package reports a Name change.
                case nameof(Name):
                    SetProperty(ref displayName, package.DisplayName, nameof(DisplayName));
                    break;
                case nameof(PackageName):
                    SetProperty(ref packageName, package.PackageName, nameof(PackageName));
                    break;
                // A package version change updates this version only while the relationship is
                // synced.
                case nameof(IPackage.Version):
                    SetPackageVersionIfSyncedToPackage();
                    break;
            }
        }

        private void RegisterValidationRules()
        {
            // Version must be a non-empty string and a valid package-manager version.
            RegisterValidationRule(nameof(Version), value => Validators.ValidateNonEmptyString((string)value, false));
            RegisterValidationRule(nameof(Version), value => Validators.ValidatePackageManagerVersion((string)value));
        }
    }
}
