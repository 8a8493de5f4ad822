/*
 * Package models one buildable package distribution. It keeps the control-file metadata in
 * change-notifying properties, registers validation rules for them and tracks its relationships to
 * other packages. Its own PropertyChanged handler re-raises the derived display properties and
 * tells BuildStatus the build is invalidated when PackageName, Architecture or OutputDirectory
 * changes. After a build, BuildComplete reports the result and, on success, bumps Version as
 * AutoIncrementVersion selects. Changing Architecture from x64 to all moves custom executes onto
 * other roots found through the target root directory mapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.PackageBuilder.Engine.Utilities;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class Package : Distribution, IPackage
    {
        private string packageName;
        private readonly ITargetRootDirectoryMapper targetRootDirectoryMapper;
        private string version = PublicStrings.PackageDefaultVersion;

        /// <summary>
        /// Lazily built set of every file-name-invalid character plus space. ComputedPackageName
        /// removes these characters, so the set is built on the first read of that property.
        /// </summary>
        private readonly Lazy<HashSet<char>> invalidPackageNameCharacters = new Lazy<HashSet<char>>(
            () =>
            {
                return new HashSet<char>(Validators.InvalidFileNameCharacters.Union(new[] { ' ' }));
            });

        private string readMeTextFile;
        private string licenseFile;
        private string releaseNotes;
        private string maintainer;
        private string maintainerEmail = PublicStrings.PackageDefaultMaintainerEmail;
        private string maintainerName = "MyCompany";
        private string companyName = PublicStrings.PackageDefaultCompanyName;
        private string productName = PublicStrings.PackageDefaultProductName;
        private string homepage;
        private string synopsis;
        private string description;
        private string architecture = PackageArchitectureValue.ALL;
        private bool runtime;
        private bool legacyProduct;
        private bool storeProduct;
        private bool requiresImmediateReboot;
        private string section = PackageSectionValue.APPLICATION_SOFTWARE;
        private string tags;
        /// <summary>
        /// Private, mutable backing list for PackageRelationships. Outside code sees it only
        /// through the read-only wrapper, and AddPackageRelationship and RemovePackageRelationship
        /// are the only members that change it.
        /// </summary>
        private readonly ObservableCollection<IPackageRelationship> packageRelationships =
            new ObservableCollection<IPackageRelationship>();
        private string source;
        private bool userVisible;

        public IEnumerable<string> Messages { get; set; } = new List<string>();

        /// <summary>
        /// With the default of Build, each successful build raises the build field of Version
        /// unless the caller picks another mode.
        /// </summary>
        public AutoIncrementVersionNumber AutoIncrementVersion { get; set; } =
            AutoIncrementVersionNumber.Build;

        public IList<IFeed> Feeds { get; set; } =
            new List<IFeed>();

        public IList<ICustomExecute> CustomExecutes { get; set; } =
            new List<ICustomExecute>();

        public Package(
            string name,
            ISolution solution,
            IFileSystemAccessor fileSystemAccessor,
            IPluginService pluginService,
            IBuildStatus buildStatus,
            IPropertyValidator propertyValidator,
            ITargetRootDirectoryMapper targetRootDirectoryMapper)
            : base(name, solution, fileSystemAccessor, pluginService, propertyValidator)
        {
            // OutputDirectory is set before the handler is attached, and BuildStatus is only
            // assigned after it. The handler calls BuildStatus for PackageName, Architecture and
            // OutputDirectory changes, so those properties must not change between the
            // subscription and the BuildStatus assignment.
            OutputDirectory = "Packages";
            RegisterValidationRules();

            PropertyChanged += OnPropertyChanged;

            BuildStatus = buildStatus;
            this.targetRootDirectoryMapper = targetRootDirectoryMapper;

            // The wrapper reads through to the private list, so later adds and removes show in
            // PackageRelationships without a new wrapper.
            PackageRelationships = new ReadOnlyObservableCollection<IPackageRelationship>(packageRelationships);
        }

        public string FileName => $"{PackageName}_{Version}_{Architecture}.nipkg";

        /// <summary>
        /// The section comparison ignores case.
        /// </summary>
        public bool IsUtility => Section.EqualsIgnoreCase(PackageSectionValue.UTILITIES);

        public IBuildStatus BuildStatus { get; set; }

        public bool UserVisible
        {
            get { return userVisible; }
            set { SetProperty(ref userVisible, value); }
        }

        public string Source
        {
            get { return source; }
            set { SetProperty(ref source, value); }
        }

        public string Section
        {
            get { return section; }
            set { SetProperty(ref section, value); }
        }

        public string Architecture
        {
            get { return architecture; }
            set
            {
                // This runs before SetProperty, so Architecture still holds the old value. Only
                // the move from x64 to all remaps the custom-execute roots; every other transition
                // leaves them alone.
                if (Architecture == PackageArchitectureValue.X64 && value == PackageArchitectureValue.ALL)
                {
                    UpdateCustomExecutesToAnyBit();
                }

                SetProperty(ref architecture, value);
            }
        }

        public ReadOnlyObservableCollection<IPackageRelationship> PackageRelationships { get; }

        public NIPkgPlugin Plugin { get; set; }

        public string Tags
        {
            get { return tags; }
            set { SetProperty(ref tags, value); }
        }

        public bool RequiresImmediateReboot
        {
            get { return requiresImmediateReboot; }
            set { SetProperty(ref requiresImmediateReboot, value); }
        }

        public bool StoreProduct
        {
            get { return storeProduct; }
            set { SetProperty(ref storeProduct, value); }
        }

        public bool LegacyProduct
        {
            get { return legacyProduct; }
            set { SetProperty(ref legacyProduct, value); }
        }

        public bool Runtime
        {
            get { return runtime; }
            set { SetProperty(ref runtime, value); }
        }

        public string Homepage
        {
            get { return homepage; }
            set { SetProperty(ref homepage, value); }
        }

        public string Maintainer
        {
            get { return maintainer; }
            set { SetProperty(ref maintainer, value); }
        }

        public string ReleaseNotes
        {
            get { return releaseNotes; }
            set { SetProperty(ref releaseNotes, value); }
        }

        public string ProductName
        {
            get { return productName; }
            set { SetProperty(ref productName, value); }
        }

        public string CompanyName
        {
            get { return companyName; }
            set { SetProperty(ref companyName, value); }
        }

        public string MaintainerName
        {
            get { return maintainerName; }
            set { SetProperty(ref maintainerName, value); }
        }

        public string MaintainerEmail
        {
            get { return maintainerEmail; }
            set { SetProperty(ref maintainerEmail, value); }
        }

        public string ReadMeTextFile
        {
            get { return readMeTextFile; }
            set { SetProperty(ref readMeTextFile, value); }
        }

        public string LicenseFile
        {
            get { return licenseFile; }
            set { SetProperty(ref licenseFile, value); }
        }

        public string Synopsis
        {
            get { return synopsis; }
            set { SetProperty(ref synopsis, value); }
        }

        public string Description
        {
            get { return description; }
            set { SetProperty(ref description, value); }
        }

        /// <summary>
        /// Invalid characters are dropped, not replaced, and the result is lower-cased. For
        /// example, CompanyName "My Company" and ProductName "Tool" give "My Company-Tool", then
        /// "MyCompany-Tool", then "mycompany-tool".
        /// </summary>
        public string ComputedPackageName =>
            new string($"{CompanyName}-{ProductName}".Where(x => !invalidPackageNameCharacters.Value.Contains(x)).ToArray()).ToLower();

        public string Version
        {
            get { return version; }
            set { SetProperty(ref version, value); }
        }

        /// <summary>
        /// Derived from Version. The PropertyChanged handler raises it whenever Version changes.
        /// </summary>
        public string DisplayVersion => VersionExtensions.MakeDisplayVersion(version);

        public string DisplayName => Name;

        public string PackageName
        {
            get { return packageName; }
            set { SetProperty(ref packageName, value); }
        }

        public void BuildComplete(bool success)
        {
            // FileName and Version are reported before the increment, so BuildStatus receives the
            // values the build actually used. The increment then changes both of them.
            if (success)
            {
                BuildStatus.BuildSuccess(FileName, Version);

                IncrementVersion();
            }
            else
            {
                BuildStatus.BuildFailure();
            }
        }

        /// <summary>
        /// The result is the synopsis on a single line, followed by the indented description lines.
        /// Because the description is only added once the synopsis has produced text, a Description
        /// with no Synopsis yields an empty string.
        /// </summary>
        public string GetDescriptionForControlFile()
        {
            var descriptionBuilder = new StringBuilder();

            // If the Synopsis is set, then use the Synopsis for the user visible/required control file line
            // It was difficult to set the "empty" line for non-set Synopsis within the control file template
            // So instead we just do this here
            if (!string.IsNullOrEmpty(Synopsis))
            {
                // Only Environment.NewLine sequences become spaces. For example, a synopsis of
                // "Tool" + NewLine + "for X" becomes "Tool for X".
                descriptionBuilder.Append($"{Synopsis.Replace(Environment.NewLine, " ").Trim()}");
            }

            // Append the description using the specified format
            if (!string.IsNullOrEmpty(Description) && descriptionBuilder.Length > 0)
            {
                descriptionBuilder.Append(FormatMultiLineStringForControlFile(Description));
            }

            return descriptionBuilder.ToString();
        }


        public bool DependsOn(IPackage package)
        {
            // The == between interface-typed values compares references, so only this exact
            // package instance counts. Relationships of any kind other than Depends are ignored.
            return packageRelationships.Where(pr => pr.Relation.Equals(Relation.Depends)).Any(pr => pr.Package == package);
        }

        public void AddPackageRelationship(IPackageRelationship packageRelationship)
        {
            // The collection allows duplicates, so adding the same relationship twice stores it
            // twice. Owner is set after the add either way.
            packageRelationships.Add(packageRelationship);
            packageRelationship.Owner = this;
        }

        public void RemovePackageRelationship(IPackageRelationship packageRelationship)
        {
            // Only the first matching entry is removed. Owner is cleared even when the
            // relationship was not found in the list.
            packageRelationships.Remove(packageRelationship);
            packageRelationship.Owner = null;
        }

        private void IncrementVersion()
        {
            // None, and any enum value not listed here, leaves Version unchanged.
            switch (AutoIncrementVersion)
            {
                case AutoIncrementVersionNumber.Update:
                    IncrementVersionUpdateField();
                    break;

                case AutoIncrementVersionNumber.Build:
                    IncrementVersionBuildField();
                    break;

                case AutoIncrementVersionNumber.None:
                    break;
            }
        }

        private void IncrementVersionBuildField()
        {
            // Going through the Version setter means the change notification and validation rules
            // apply, and the handler raises DisplayVersion.
            var packageVersion = PackageVersion.FromString(Version);
            packageVersion.Build += 1;
            Version = packageVersion.ToString();
        }

        private void IncrementVersionUpdateField()
        {
            var packageVersion = PackageVersion.FromString(Version);
            packageVersion.Update += 1;
            // The build field restarts when the update field rises. For example, update 3 with
            // build 7 becomes update 4 with build 0.
            packageVersion.Build = 0;
            Version = packageVersion.ToString();
        }

        private void UpdateCustomExecutesToAnyBit()
        {
            // Only roots that are architecture-sensitive and not visible on any CPU are replaced.
            // The rest already work under the all architecture.
            foreach (var customExecute in CustomExecutes.Where(x =>
                                x.Root is IArchitectureSensitive sensitive && !sensitive.IsVisibleOnAnyCpu))
            {
                customExecute.Root = FindNewTargetRootDirectorySupportingArchitecture(customExecute.Root);
            }
        }

        private ITargetRootDirectory FindNewTargetRootDirectorySupportingArchitecture(ITargetRootDirectory originalTarget)
        {
            // Picks the first mapped root that adopts children from the original. If no root
            // matches, or the match is not a TargetRootDirectory, the cast yields null and the
            // custom execute's Root becomes null.
            return targetRootDirectoryMapper.RootDirectories
                .OfType<ICanAdoptTargetChildren>()
                .FirstOrDefault(x => x.TargetAdoptionSource == originalTarget) as TargetRootDirectory;
        }

        /// <summary>
        /// Each non-blank line is written on a new line after two leading spaces, and lines that
        /// are empty or whitespace-only are dropped. For example, "a", "", "b" becomes NewLine + "
        /// a" + NewLine + "  b". The output therefore begins with a line break, which separates it
        /// from the synopsis.
        /// </summary>
        private string FormatMultiLineStringForControlFile(string rawString)
        {
            var multiLineStringBuilder = new StringBuilder();
            using (var reader = new StringReader(rawString))
            {
                var line = string.Empty;
                do
                {
                    line = reader.ReadLine();
                    // A null line means the reader has reached the end of the string. The do-while
                    // loop exits on that null after skipping it.
                    if ((line != null) && (line.Trim() != string.Empty))
                    {
                        multiLineStringBuilder.AppendLine();
                        multiLineStringBuilder.Append($"  {line}");
                    }
                }
                while (line != null);
            }

            return multiLineStringBuilder.ToString();
        }
        private void OnPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(Version):
                    {
                        OnPropertyChanged(nameof(DisplayVersion));
                    }
                    break;
                case nameof(Name):
                    {
                        OnPropertyChanged(nameof(DisplayName));
                    }
                    break;

                // These three properties feed the output file name or its location, so a finished
                // build no longer matches them.
                case nameof(PackageName):
                case nameof(Architecture):
                case nameof(OutputDirectory):
                    {
                        BuildStatus.BuildInvalidated();
                        break;
                    }

            }
        }

        /// <summary>
        /// Several rules are registered for one property, such as PackageName and Version, so each
        /// is checked separately. Together they require a PackageName that is non-empty, unique,
        /// lower-case, 2 to 58 characters long, starts alphanumeric and contains only a-z, 0-9,
        /// '.', '+' and '-'. Synopsis is required because the control-file description starts from
        /// it.
        /// </summary>
        private void RegisterValidationRules()
        {
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateNonEmptyString(value as string));
            RegisterValidationRule(nameof(PackageName), value => ValidateUniquePackageName(value as string));
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateNoUpperCase(value as string));
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateMinLength(value as string, 2));
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateMaxLength(value as string, 58));
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateStartWithAlphaNumeric(value as string));
            RegisterValidationRule(nameof(PackageName), value => Validators.ValidateInvalidCharacters(value as string, "[^a-z0-9.+-]"));

            RegisterValidationRule(nameof(Version), value => Validators.ValidateNonEmptyString(value as string));
            RegisterValidationRule(nameof(Version), value => Validators.ValidateDeployableVersion(value as string));

            RegisterValidationRule(nameof(Homepage), value => Validators.ValidateUri(value as string));

            RegisterValidationRule(nameof(MaintainerName), value => Validators.ValidateNonEmptyString(value as string));

            RegisterValidationRule(nameof(MaintainerEmail), value => Validators.ValidateNonEmptyString(value as string));
            RegisterValidationRule(nameof(MaintainerEmail), value => Validators.ValidateEmail(value as string));

            RegisterValidationRule(nameof(Synopsis), value => Validators.ValidateNonEmptyString(value as string));
        }

        private string ValidateUniquePackageName(string newName)
        {
            // Names are taken from the other packages in the same solution, with this instance
            // excluded so a package does not clash with itself. If Solution or Distributions is
            // null, null is passed on as the list of names.
            IEnumerable<string> otherPackageNames =
                                Solution?.Distributions?.OfType<IPackage>().Except(new[] { this }).Select(x => x.PackageName);

            return Validators.ValidateUniqueName(newName, otherPackageNames);
        }
    }
}
