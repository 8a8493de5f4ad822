using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Target install root, addressed in packages by NiPathName and shown to the user through
    /// LogicalName.
    /// </summary>
    public interface ITargetRootDirectory
    {
        /// <summary>
        /// <para>
        /// Suggests a default location for a subdirectory of TargetPath
        /// </para>
        /// </summary>
        string TooltipHintPath { get; set; }

        /// <summary>
        /// Represents the "S" value that begins the uses a FilePath in an NI Package.
        /// </summary>
        /// <remarks>
        /// <para>
        /// In NI Packages a FilePath may begin with a path-substitution token.  For example a FilePath may be "[" + NiPathName + "]/NI/NiceLibrary/Patches/Foo.txt"
        /// </para>
        /// <para>
        /// An example NiPathName would be "DebugLibrary_Editor" as used by [DebugLibrary_Editor]/NI/DbgLibrary/
        /// </para>
        /// </remarks>
        string NiPathName { get; set; }
        /// <summary>
        /// Legacy name exposed to the user prior to the feature referred to as path-substitution being available in NI Packages.
        /// </summary>
        string LogicalName { get; }

        /// <summary>
        /// Default physical path offered for this root.
        /// </summary>
        string SuggestedPath { get; set; }

        /// <summary>
        /// Visibility flags that decide which package architectures may use this root.
        /// </summary>
        bool IsVisibleOnAnyCpu { get; }

        bool IsVisibleOn64Bit { get; }

        /// <summary>
        /// Takes a PackageArchitectureValue string.
        /// </summary>
        bool IsVisibleOn(string architecture);

        bool IsVisibleOn(PackageArchitecture architecture);
    }

    public interface IArchitectureSensitive : ITargetRootDirectory
    {
    }
}
