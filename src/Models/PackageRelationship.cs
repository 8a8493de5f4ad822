using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Text.RegularExpressions;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
	/// <summary>
	/// A dependency from one package to another, given by a package name, a constraint and a
	/// version, and optionally bound to a Package model.
	/// </summary>
	public class PackageRelationship : ModelBase, IPackageRelationship
	{
		private IPackage _package;
		private VersionType _versionType;
		private string _version;
		private readonly IPackageManagerWrapper<IPackage, IFeed> _packageManagerWrapper;
		private Constraint _constraint;
		private string _displayName;
		private string _packageName;

		public delegate IPackageRelationship Factory(string packageName, Constraint constraint, string version);
		
		public IPackage Package
		{
			get { return _package; }
			set
			{
				// The old package is unsubscribed before the new one is subscribed, so a package
				// is never listened to twice.
				if (_package == value)
					return;

				if (_package != null)
				{
					_package.PropertyChanged -= PackageOnPropertyChanged;
				}
				_package = value;
				// Name and version are copied from the newly bound package; a null package clears
				// the names.
				DisplayName = _package?.DisplayName;
				PackageName = _package?.PackageName;
				SetPackageVersionIfSyncedToPackage();
				if (_package != null)
				{
					_package.PropertyChanged += PackageOnPropertyChanged;
				}
			}
		}

		/// <summary>
		/// VersionType != VersionType.UserSpecified means that the version is set to the version of the package defined in <see cref="Package"/>
		/// </summary>
		public VersionType VersionType
		{
			get => _versionType;
			set
			{
				SetProperty(ref _versionType, value);
				SetPackageVersionIfSyncedToPackage();
			} 
		}

		public sealed override string Name
		{
			get => DisplayName;
			set => DisplayName = value;
		}

		public string DisplayName
		{
			get => _displayName;
			set => SetProperty(ref _displayName, value);
		}

		public string PackageName
		{
			get => _packageName;
			set => SetProperty(ref _packageName, value);
		}

		/// <summary>
		/// When VersionType is set to VersionType.SyncWithPackage this value is ignored. Instead we set it to the version of the package defined in <see cref="Package"/> 
		/// </summary>
		public string Version
		{
			get => _version;
			set => SetProperty(ref _version, value);
		}
		public Relation Relation { get; set; }
		public Constraint Constraint
		{
			get => _constraint;
			set
			{
				SetProperty(ref _constraint, value);
				SetPackageVersionIfSyncedToPackage();
			} 
		}
		public IPackage Owner { get; set; }

		public PackageRelationship(string packageName, Constraint constraint, string version, IPackageManagerWrapper<IPackage,IFeed> packageManagerWrapper, IPropertyValidator propertyValidator) : base(propertyValidator)
		{
			_packageName = packageName;
			_constraint = constraint;
			_version = version;
			_packageManagerWrapper = packageManagerWrapper;
			RegisterValidationRules();
		}

		/// <summary>
		/// A NotSet constraint also counts as synced, so its version follows the bound package
		/// whatever the VersionType.
		/// </summary>
		public bool IsVersionSyncedToPackage => VersionType == VersionType.SyncWithPackage || Constraint == Constraint.NotSet;

		/// <summary>
		/// <see cref="Package"/>
		/// it must also fulfill the <see cref="Version"/> and <see cref="Constraint"/> conditions
		/// </summary>
		public bool PackageSatisfiesRelationship(IPackage package)
		{
			// A relationship check compares names without case and then versions through the
			// package manager, unless the constraint is NotSet.
			if (package == null)
			{
				return false;
			}

			// if the assigned package references the current package, then we're good
			if (Package == package)
			{
				return true;
			}

			//if the package names don't match, then we're not good
			if (!PackageName.OrdinalEquals(package.PackageName, true))
				return false;

			//if the related package is "Not Set" then we're good
			//otherwise, for any non asterisk constraints, we need to ensure that the versions work as well
			return Constraint.Equals(Constraint.NotSet) || _packageManagerWrapper.CompareVersions(
					package.Version,
					_constraint.ToNIPkgCompareOperatorType(),
					Version);
		}


		/// <summary>
		/// Reads strings such as "pkg (&gt;=1.2.3)" into PackageName, an optional one- or
		/// two-character Constraint, and any package Version, such as "2.0" or "1:2.0.0".
		/// </summary>
		public static readonly Regex PackageRelationshipRegex = new Regex(@"(?<PackageName>[^ ]+)\s*(\((?<Constraint>[>,=,<]{1,2})?\s*(?<Version>[^\s)]+)?\))?");

		public void SetPackageVersionIfSyncedToPackage()
		{
			if (IsVersionSyncedToPackage && _package != null)
			{
				// Use the version of the selected package. Even if the VersionType is set to VersionType.SyncWithPackage
				// this value could be ignored. Instead we set it to the version of the package defined in the property <see cref="Package"/>  
				SetProperty(ref _version, _package.Version, nameof(Version));
			}
		}

		public override string ToString()
		{
			switch (Constraint)
			{
				case Constraint.NotSet:
					return PackageName ?? "";
				case Constraint.StrictlyLater:
					//string formatting wouldn't work with >> and <<
					return PackageName + " (>>" + Version + ")";
				case Constraint.StrictlyEarlier:
					return PackageName + " (<<" + Version + ")";
				case Constraint.LaterOrEqual:
				case Constraint.Equal:
				case Constraint.EarlierOrEqual:
					//there's no collision between this string format and >> or <<, so we can feel good about it
					return PackageName + " (" + _constraint.GetAttribute<DisplayAttribute>().Name + Version + ")";
				default:
					return PackageName ?? "";
			}
		}

		/// <summary>
		/// Keeps the copied names and the synced version in step with the bound package.
		/// </summary>
		private void PackageOnPropertyChanged(object s, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(IPackage.Name):
					SetProperty(ref _displayName, _package.DisplayName, nameof(DisplayName));
					break;
				case nameof(IPackage.PackageName):
					SetProperty(ref _packageName, _package.PackageName,  nameof(PackageName));
					break;
				case nameof(IPackage.Version):
					SetPackageVersionIfSyncedToPackage();
					break;
			}
		}

		private void RegisterValidationRules()
		{
			RegisterValidationRule(nameof(Version), value => ((string) value).ValidateNonEmptyString());
			RegisterValidationRule(nameof(Version), value => ((string) value).ValidatePackageManagerVersion());
		}
	}
}
