// Stands in for the package manager's NationalInstruments.PackageManagement.Core value types:
// NIPkgException and its error codes, NIPkgCompareOperatorType, NIPkgPlugin, FeedConfiguration.
using System;

namespace NationalInstruments.PackageManagement.Core
{
    /// <summary>
    /// Error codes the stand-in reports.
    /// </summary>
    public enum NIPkgError
    {
        SessionAlreadyInitialized = -125706,
        PackageNotFound = -125750,
        InvalidPackage = -125751
    }

    public class NIPkgException : Exception
    {
        public NIPkgException(NIPkgError error, string message) : base(message)
        {
            Error = error;
        }

        public NIPkgError Error { get; }
    }

    /// <summary>
    /// How a version is compared with a relationship's version; NIPKG_EQUAL_CONDITION accepts any
    /// version.
    /// </summary>
    public enum NIPkgCompareOperatorType
    {
        NIPKG_EQUAL_CONDITION,
        NIPKG_STRICTLY_EQUAL,
        NIPKG_STRICTLY_LATER,
        NIPKG_LATER_OR_EQUAL,
        NIPKG_STRICTLY_EARLIER,
        NIPKG_EARLIER_OR_EQUAL
    }

    /// <summary>
    /// The control field XB-Plugin; "file" is the plugin that runs a package's instructions file.
    /// </summary>
    public enum NIPkgPlugin
    {
        None,
        File
    }

    /// <summary>
    /// A feed the package manager knows: a folder under its home's feeds folder.
    /// </summary>
    public class FeedConfiguration
    {
        internal FeedConfiguration(string name, string directory)
        {
            Name = name;
            Directory = directory;
        }

        public string Name { get; }

        internal string Directory { get; }
    }
}
