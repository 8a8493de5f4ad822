/*
 * Describes an installer that sits on disk at a folder path, with Preselect on by default. Its
 * only validation rule requires an Install.exe file inside that folder, and Feed accepts it only
 * on feeds that implement IPackageInstaller.
 */
using System.IO;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
	internal class OnDiskInstallerProduct : Product, IOnDiskInstallerProduct
	{
		private const string InstallExe = "Install.exe";

		private readonly IFileSystemAccessor _fileSystemAccessor;

		public bool Preselect { get; set; } = true;

		public OnDiskInstallerProduct(string path, IFileSystemAccessor fileSystemAccessor, IPropertyValidator propertyValidator) : base(propertyValidator)
		{
			_fileSystemAccessor = fileSystemAccessor;
			Path = path;
			RegisterValidationRules();
		}

		public string Path { get; }
		public string ShortDescription { get; private set; }
		public string MajorVersion { get; private set; }
		public string Section { get; private set; }

		public bool CheckBoxDisabled { get; set; }

		public bool ForceVersion { get; set; }

		private void RegisterValidationRules()
		{
			// Install.exe is appended to Path before the existence check, so Path is expected to
			// name the containing folder rather than the executable.
			RegisterValidationRule(nameof(Path),
				value => Validators.ValidateWindowsFileExistsOnDisk(_fileSystemAccessor, NiLongPath.Combine((string) value, InstallExe)));
		}
	}
}
