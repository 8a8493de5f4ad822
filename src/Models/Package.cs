/*
 * Describes one buildable package: its control-file metadata, version, architecture, relationships
 * to other packages, the feeds that list it and its custom executes. FileName and
 * ComputedPackageName are derived rather than stored, and so is DisplayVersion when none is given.
 * The package listens to its own PropertyChanged event. That listener reports DisplayVersion and
 * DisplayName after Version and Name change, and tells BuildStatus the last build is invalid after
 * PackageName, Architecture or OutputDirectory change. BuildComplete and IncrementVersion report
 * and advance builds, and the control-file helpers turn Synopsis, Description and ReleaseNotes
 * into indented continuation text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Globalization;
using System.IO;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
	public class Package : Distribution, IPackage
	{
		private string _packageName;
		private string _displayVersion;
		private string _readMeTextFile;
		private string _licenseFile;
		private string _releaseNotes;
		private string _maintainer;
		private string _homepage;
		private string _synopsis;
		private string _description;
		private bool _runtime;
		private bool _legacyProduct;
		private bool _storeProduct;
		private bool _requiresImmediateReboot;
		private string _tags;
		private string _source;
		private bool _userVisible;
		private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;
		private string _version = PublicStrings.PackageDefaultVersion;
		/// <summary>
		/// Characters that may not appear in a file name, plus the space; the set is built on the
		/// first read of ComputedPackageName and reused afterwards.
		/// </summary>
		private readonly Lazy<HashSet<char>> _invalidPackageNameCharacters =
			new Lazy<HashSet<char>>(() => new HashSet<char>(Validators.InvalidFileNameCharacters.Union(new[] {' '})));
		private string _maintainerEmail = PublicStrings.PackageDefaultMaintainerEmail;
		private string _maintainerName = "MyCompany";
		private string _companyName = PublicStrings.PackageDefaultCompanyName;
		private string _productName = PublicStrings.PackageDefaultProductName;
		private string _architecture = PackageArchitectureValue.All;
		private string _section = DefaultSectionValue;
		private readonly ObservableCollection<IPackageRelationship> _packageRelationships = new ObservableCollection<IPackageRelationship>();

		
		/// <summary>
		/// Joins package name, version and architecture with underscores. For example, PackageName
		/// "acme-tool" and Version "1.0.0" give "acme-tool_1.0.0_" followed by the architecture
		/// value and ".nipkg". A null part contributes an empty string through C# concatenation.
		/// </summary>
		public string FileName => PackageName + "_" + Version + "_" + Architecture + ".nipkg";
		public IEnumerable<string> Messages { get; set; } = new List<string>();
		
		public bool IsUtility => this.HasSection(PackageSectionValue.Utilities);
		public IBuildStatus BuildStatus { get; set; }

		/// <summary>
		/// Build by default, so IncrementVersion raises the build field unless this is changed to
		/// Update.
		/// </summary>
		public AutoIncrementVersionNumber AutoIncrementVersion { get; set; } = AutoIncrementVersionNumber.Build;

		public bool UserVisible
		{
			get => _userVisible;
			set => SetProperty(ref _userVisible, value);
		}

		public string Source
		{
			get => _source;
			set => SetProperty(ref _source, value);
		}

		public string Section
		{
			get => _section;
			set => SetProperty(ref _section, value?.Trim());
		}

		public string Architecture
		{
			get => _architecture;
			set
			{
				// This runs before SetProperty, so Architecture still holds the old value here.
				// Only a change from X64 to All remaps custom executes; every other transition
				// leaves them untouched.
				if (Architecture == PackageArchitectureValue.X64 && value == PackageArchitectureValue.All)
				{
					UpdateCustomExecutesToAnyBit();
				}
				SetProperty(ref _architecture, value);
			}
		}

		public ReadOnlyObservableCollection<IPackageRelationship> PackageRelationships { get; }

		public NIPkgPlugin Plugin { get; set; }

		public string Tags
		{
			get => _tags;
			set => SetProperty(ref _tags, value);
		}

		public bool RequiresImmediateReboot
		{
			get => _requiresImmediateReboot;
			set => SetProperty(ref _requiresImmediateReboot, value);
		}

		public bool StoreProduct
		{
			get => _storeProduct;
			set => SetProperty(ref _storeProduct, value);
		}

		public bool LegacyProduct
		{
			get => _legacyProduct;
			set => SetProperty(ref _legacyProduct, value);
		}

		public bool Runtime
		{
			get => _runtime;
			set => SetProperty(ref _runtime, value);
		}

		public string Homepage
		{
			get => _homepage;
			set => SetProperty(ref _homepage, value?.Trim());
		}

		public string Maintainer
		{
			get => _maintainer;
			set => SetProperty(ref _maintainer, value);
		}

		public string ReleaseNotes
		{
			get => _releaseNotes;
			set => SetProperty(ref _releaseNotes, value);
		}

		public string ProductName
		{
			get => _productName;
			set => SetProperty(ref _productName, value);
		}

		public string CompanyName
		{
			get => _companyName;
			set => SetProperty(ref _companyName, value);
		}

		public string MaintainerName
		{
			get => _maintainerName;
			set => SetProperty(ref _maintainerName, value);
		}

		public string MaintainerEmail
		{
			get => _maintainerEmail;
			set => SetProperty(ref _maintainerEmail, value?.Trim());
		}

		public string ReadMeTextFile
		{
			get => _readMeTextFile;
			set => SetProperty(ref _readMeTextFile, value);
		}

		public string LicenseFile
		{
			get => _licenseFile;
			set => SetProperty(ref _licenseFile, value);
		}

		public string Synopsis
		{
			get => _synopsis;
			set => SetProperty(ref _synopsis, value);
		}

		public string Description
		{
			get => _description;
			set => SetProperty(ref _description, value);
		}

		/// <summary>
		/// Filled and emptied by Feed.AddProduct and Feed.RemoveProduct when this package is
		/// wrapped in a package-backed product.
		/// </summary>
		public IList<IFeed> Feeds { get; } = new List<IFeed>();

		public IList<ICustomExecute> CustomExecutes { get; set; } = new List<ICustomExecute>();

		public bool IsSolutionPackage => (Solution != null);

		/// <summary>
		/// Relationships whose target package has not been resolved to an IPackage instance.
		/// </summary>
		public IEnumerable<IPackageRelationship> MissingPackageRelationships => PackageRelationships.Where(x => x.Package == null);

		/// <summary>
		/// Joins CompanyName and ProductName with a hyphen, drops file-name-invalid characters and
		/// spaces, then lowercases with the invariant culture. For example, "My Company" and "Tool
		/// v2" become "mycompany-toolv2".
		/// </summary>
		public string ComputedPackageName =>
			new string((CompanyName + '-' + ProductName)
					.Where(x => !_invalidPackageNameCharacters.Value.Contains(x))
					.ToArray())
				.ToLower(CultureInfo.InvariantCulture);

		public new string Version
		{
			get => _version;
			set => SetProperty(ref _version, value?.Trim());
		}

		public new string DisplayVersion
		{
			// A null or whitespace display version counts as unset, so assigning a blank value
			// switches back to the value derived from Version.
			get => IsDisplayVersionSet ? _displayVersion : _version.MakeDisplayVersion();
			set => SetProperty(ref _displayVersion, value);
		}

		public bool IsDisplayVersionSet => !string.IsNullOrWhiteSpace(_displayVersion);

		public string DisplayName => Name;
		public string PackageName
		{
			get => _packageName;
			set => SetProperty(ref _packageName, value?.Trim());
		}

		public Package(string name, ISolution solution, IFileSystemAccessor fileSystemAccessor, IPluginManager pluginManager, IBuildStatus buildStatus, IPropertyValidator propertyValidator, ITargetRootDirectoryMapper targetRootDirectoryMapper) : 
			base(name, solution, fileSystemAccessor, pluginManager, propertyValidator)
		{
			// Assigned before the handler below is attached and before BuildStatus is stored, so
			// this first value cannot reach BuildStatus.BuildInvalidated.
			OutputDirectory = "Packages";
			RegisterValidationRules();
			PropertyChanged += OnPropertyChanged;
			BuildStatus = buildStatus;
			_targetRootDirectoryMapper = targetRootDirectoryMapper;
			PackageRelationships = new ReadOnlyObservableCollection<IPackageRelationship>(_packageRelationships);
		}

		public void BuildComplete(bool success)
		{
			if (success)
			{
				// Reports the file name and version as they stand when the build finishes, so the
				// version should not be incremented before this call.
				BuildStatus.BuildSuccess(FileName, Version);
			}
			else
			{
				BuildStatus.BuildFailure();
			}
		}

		public static readonly string DefaultSectionValue = PackageSectionValue.ApplicationSoftware;

		public void IncrementVersion()
		{
			// The Update case raises the update field by one and resets build to 0. The Build case
			// raises only the build field, so a build field of 4 becomes 5. Any other setting
			// leaves Version unchanged.
			switch (AutoIncrementVersion)
			{
				case AutoIncrementVersionNumber.Update:
					IncrementVersionUpdateField();
					break;
				case AutoIncrementVersionNumber.Build:
					IncrementVersionBuildField();
					break;
			}
		}

		public void AddPackageRelationship(IPackageRelationship packageRelationship)
		{
			_packageRelationships.Add(packageRelationship);
			// Owner is set after the relationship joins the collection; removal below clears Owner
			// even if the relationship was not in the collection.
			packageRelationship.Owner = this;
		}
		
		public void RemovePackageRelationship(IPackageRelationship packageRelationship)
		{
			_packageRelationships.Remove(packageRelationship);
			packageRelationship.Owner = null;
		}

		public string GetDescriptionForControlFile()
		{
			var controlDescription = new StringBuilder();
			// Line breaks in Synopsis become spaces so the synopsis stays a single line. A
			// synopsis that trims to empty adds nothing.
			if (!string.IsNullOrEmpty(Synopsis))
			{
				controlDescription.Append(Synopsis
					.Replace(Environment.NewLine, " ")
					.Trim());
			}
			// Description is appended only after a non-empty synopsis. With an empty synopsis, the
			// result is an empty string even when Description has text.
			if (!string.IsNullOrEmpty(Description) && controlDescription.Length > 0)
			{
				controlDescription.Append(FormatContinuationLinesForControlFile(Description));
			}
			return controlDescription.ToString();
		}

		public string GetReleaseNotesForControlFile()
		{
			// Null release notes give null rather than an empty string; an empty string gives an
			// empty result.
			if (ReleaseNotes == null)
			{
				return null;
			}
			return FormatContinuationLinesForControlFile(ReleaseNotes);
		}

		private void IncrementVersionBuildField()
		{
			var version = PackageVersion.FromString(Version);
			version.Build++;
			// Assigning through the property trims the value and raises the DisplayVersion
			// notification via OnPropertyChanged.
			Version = version.ToString();
		}
		
		private void IncrementVersionUpdateField()
		{
			var version = PackageVersion.FromString(Version);
			version.Update++;
			version.Build = 0;
			Version = version.ToString();
		}

		private void UpdateCustomExecutesToAnyBit()
		{
			// Only executes whose root is architecture-sensitive and hidden on any-CPU builds are
			// remapped; other roots already fit the All architecture.
			foreach (var command in CustomExecutes
				.Where(x => x.Root is IArchitectureSensitive sensitive 
				            && !sensitive.IsVisibleOnAnyCpu))
			{
				// If no adopting root matches, Root becomes null.
				command.Root = FindNewTargetRootDirectorySupportingArchitecture(command.Root);
			}
		}
		
		private ITargetRootDirectory FindNewTargetRootDirectorySupportingArchitecture(ITargetRootDirectory originalTarget)
		{
			// Picks the first root directory that can adopt children and whose adoption source is
			// the original root. The cast gives null when no such root exists or when the match is
			// not a TargetRootDirectory.
			return _targetRootDirectoryMapper.RootDirectories
					.OfType<ICanAdoptTargetChildren>()
					.FirstOrDefault(x =>
						x.TargetAdoptionSource == originalTarget)
				as TargetRootDirectory;
		}

		/// <summary>
		/// Puts each non-blank line of the input on its own line, indented by two spaces. Blank
		/// lines are dropped. The result begins with a line break so it continues the preceding
		/// field. For example, "a", an empty line and "b" become a newline, "  a", a newline and "
		/// b".
		/// </summary>
		private static string FormatContinuationLinesForControlFile(string rawString)
		{
			var stringbuilder = new StringBuilder();

			using (var reader = new StringReader(rawString))
			{
				string nextLine;
				do
				{
					nextLine = reader.ReadLine();
					if (nextLine != null && !string.IsNullOrWhiteSpace(nextLine))
					{
						stringbuilder.AppendLine();
						stringbuilder.Append("  " + nextLine);
					}
				} while (nextLine != null);
			}

			return stringbuilder.ToString();
		}

		private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			switch (e.PropertyName)
			{
				case nameof(Version):
					OnPropertyChanged(nameof(DisplayVersion));
					break;
				case nameof(Name):
					OnPropertyChanged(nameof(DisplayName));
					break;
				case nameof(PackageName):
				case nameof(Architecture):
				case nameof(OutputDirectory):
					// PackageName and Architecture are parts of FileName and OutputDirectory is
					// where it is written, so a completed build no longer matches after any of
					// them change.
					BuildStatus.BuildInvalidated();
					break;
			}
		}

		private void RegisterValidationRules()
		{
				// PackageName must be non-empty and unique among the solution's packages. It must
				// also be lowercase, 2 to 58 characters long, and start with a letter or digit.
				// Only a-z, 0-9, '.', '+' and '-' may appear, so "my_pkg" fails on the underscore.
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(PackageName), value => ValidateUniquePackageName((string)value));
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateNoUpperCase());
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateMinLength(2));
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateMaxLength(58));
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateStartWithAlphaNumeric());
				RegisterValidationRule(nameof(PackageName), value => ((string) value).ValidateInvalidCharacters("[^a-z0-9.+-]"));
				RegisterValidationRule(nameof(Version), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(Version), value => ((string) value).ValidateDeployableVersion());
				RegisterValidationRule(nameof(Homepage), value => ((string) value).ValidateUri());
				RegisterValidationRule(nameof(MaintainerName), value => ((string) value).ValidatePackageMaintainer());
				RegisterValidationRule(nameof(MaintainerName), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(MaintainerEmail), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(MaintainerEmail), value => ((string) value).ValidateEmail());
				RegisterValidationRule(nameof(Synopsis), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(Section), value => ((string) value).ValidateNonEmptyString());
				RegisterValidationRule(nameof(Section), value => ((string) value).ValidateMaxLength(50));
				RegisterValidationRule(nameof(Section), value => ((string) value).ValidateSingleLine());
		}

		private string ValidateUniquePackageName(string newName)
		{
			// Only IPackage distributions are compared. This package is excluded so it may keep
			// its own name, and without a solution the list of other names is null.
			var otherNames = Solution?.Distributions?.OfType<IPackage>().Except(new[] {this}).Select(x => x.PackageName);
			return Validators.ValidateUniqueName(newName, otherNames);
		}
	}
}
