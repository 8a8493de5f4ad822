using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Text.RegularExpressions;
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Validation rules for model properties and paths. Each rule returns an error text, or null
    /// when the value is valid. Only ValidateNonEmptyString rejects an empty value; the other rules
    /// let it pass.
    /// </summary>
    public static class Validators
    {
        private const int MaxDirectoryPath = 248;
        private static readonly char[] InvalidFileNameChars = "\"<>|:*?\\/".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();
        private static readonly char[] InvalidPathChars = "\"<>|:*?".Concat(Enumerable.Range(0, 32).Select(i => (char)i)).ToArray();
        private static readonly string[] ReservedWindowsNames = new[] { "CON", "PRN", "AUX", "NUL" }
            .Concat(Enumerable.Range(1, 9).SelectMany(i => new[] { "COM" + i, "LPT" + i })).ToArray();

        /// <summary>
        /// The characters a Windows file or directory name cannot hold.
        /// </summary>
        public static IEnumerable<char> InvalidFileNameCharacters => InvalidFileNameChars;

        public static string ValidateNonEmptyString(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return PublicStrings.ValidationErrorEmptyProperty;
            }

            return string.IsNullOrWhiteSpace(value) ? PublicStrings.ValidationErrorOnlyWhitespaceCharacters : null;
        }

        public static string ValidateNoUpperCase(this string value) =>
            value != null && value.Any(char.IsUpper) ? PublicStrings.ValidationErrorUpperCaseLettersAreInvalid : null;

        public static string ValidateMinLength(this string value, int minLength) =>
            !string.IsNullOrEmpty(value) && value.Length < minLength ? PublicStrings.ValidationErrorMinLength.FormatUserText(minLength, value.Length) : null;

        public static string ValidateMaxLength(this string value, int maxLength) =>
            value != null && value.Length > maxLength ? PublicStrings.ValidationErrorMaxLength.FormatUserText(maxLength, value.Length) : null;

        public static string ValidateStartWithAlphaNumeric(this string value) =>
            !string.IsNullOrEmpty(value) && !char.IsAsciiLetterOrDigit(value[0]) ? PublicStrings.ValidationErrorMustStartWithAlphanumeric : null;

        /// <summary>
        /// Reports the first character that <paramref name="invalidCharactersRegex"/> matches.
        /// </summary>
        public static string ValidateInvalidCharacters(this string value, string invalidCharactersRegex)
        {
            var match = Regex.Match(value ?? string.Empty, invalidCharactersRegex);
            return match.Success ? PublicStrings.ValidationErrorInvalidCharacter.FormatUserText(match.Value) : null;
        }

        public static string ValidateSingleLine(this string value) =>
            value != null && value.IndexOfAny(new[] { '\r', '\n' }) >= 0 ? PublicStrings.ValidationErrorMustBeSingleLine : null;

        /// <summary>
        /// A version that can be deployed has four numeric parts, W.X.Y.Z.
        /// </summary>
        public static string ValidateDeployableVersion(this string value) =>
            string.IsNullOrEmpty(value) || (Regex.IsMatch(value, @"^\d+\.\d+\.\d+\.\d+$") && Version.TryParse(value, out _))
                ? null
                : PublicStrings.ValidationErrorInvalidVersion;

        /// <summary>
        /// A package version may hold only the characters of a Debian version: letters, digits and
        /// . + - ~ :
        /// </summary>
        public static string ValidatePackageManagerVersion(this string value)
        {
            for (var i = 0; i < (value?.Length ?? 0); i++)
            {
                if (!char.IsAsciiLetterOrDigit(value[i]) && ".+-~:".IndexOf(value[i]) < 0)
                {
                    return PublicStrings.ValidationErrorInvalidPackageManagerVersion.FormatUserText(value[i], i);
                }
            }

            return null;
        }

        public static string ValidateUri(this string value) =>
            string.IsNullOrEmpty(value) || Uri.IsWellFormedUriString(value, UriKind.Absolute) ? null : PublicStrings.ValidationErrorInvalidUri;

        public static string ValidateEmail(this string value) =>
            string.IsNullOrEmpty(value) || (MailAddress.TryCreate(value, out var address) && address.Address == value)
                ? null
                : PublicStrings.ValidationErrorInvalidEmail;

        /// <summary>
        /// The maintainer is written as "Name &lt;email&gt;", so the name cannot hold angle brackets.
        /// </summary>
        public static string ValidatePackageMaintainer(this string value) =>
            value != null && value.IndexOfAny(new[] { '<', '>' }) >= 0 ? PublicStrings.ValidationErrorInvalidMaintainer : null;

        /// <summary>
        /// Names are compared case-insensitively; with no other names any name is unique.
        /// </summary>
        public static string ValidateUniqueName(this string value, IEnumerable<string> otherNames) =>
            otherNames != null && otherNames.Contains(value, StringComparer.OrdinalIgnoreCase) ? PublicStrings.ValidationErrorDuplicateNameProperty : null;

        public static string ValidateAsWindowsFileName(this string value)
        {
            var error = FileNameError(value);
            return error == null ? null : PublicStrings.ValidationErrorNameInvalidFileName.FormatUserText(error);
        }

        /// <summary>
        /// Checks the syntax of a local path, absolute or relative; an empty path is valid.
        /// </summary>
        public static string ValidateWindowsPath(this string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            var hasDrive = value.Length >= 2 && value[1] == ':' && char.IsAsciiLetter(value[0]);
            var rest = hasDrive ? value.Substring(2) : value;
            var invalid = rest.IndexOfAny(InvalidPathChars);
            if (invalid >= 0)
            {
                return PublicStrings.ValidationErrorPathInvalidCharacter.FormatUserText(rest[invalid]);
            }

            var rooted = hasDrive || rest.StartsWith("\\") || rest.StartsWith("/");
            var depth = 0;
            foreach (var segment in rest.Split('\\', '/').Where(s => s.Length > 0 && s != "."))
            {
                if (segment == "..")
                {
                    if (--depth < 0 && rooted)
                    {
                        return PublicStrings.ValidationErrorPathNavigatesBeyondRoot;
                    }

                    continue;
                }

                var error = FileNameError(segment);
                if (error != null)
                {
                    return PublicStrings.ValidationErrorPathInvalidFilename.FormatUserText(segment, error);
                }

                depth++;
            }

            return null;
        }

        /// <summary>
        /// A network path must be of the form \\host-name\share-name[\…].
        /// </summary>
        public static string ValidateUncPath(this string value)
        {
            var parts = value != null && value.StartsWith(@"\\") ? value.Substring(2).Split('\\') : null;
            if (parts == null || parts.Length < 2 || parts[0].Length == 0 || parts[1].Length == 0)
            {
                return PublicStrings.ValidationErrorInvalidUncPath;
            }

            return value.Substring(2).ValidateWindowsPath();
        }

        public static string ValidateOutputDirectory(this string value) =>
            value.ValidateNonEmptyString() ?? (value.StartsWith(@"\\") ? value.ValidateUncPath() : value.ValidateWindowsPath());

        /// <summary>
        /// Checks the length of <paramref name="name"/> placed in <paramref name="directory"/>.
        /// </summary>
        public static string ValidatePathLength(this string directory, string name) =>
            PathLengthError(directory, NiLongPath.Combine(directory, name ?? string.Empty));

        public static string ValidateWindowsFileExistsOnDisk(IFileSystemAccessor fileSystemAccessor, string path) =>
            path.ValidateWindowsPath()
            ?? (fileSystemAccessor.FileExists(path) ? null : PublicStrings.ValidationErrorFilenameDoesNotExist.FormatUserText(path));

        /// <summary>
        /// Throws <see cref="PathTooLongException"/> when the path exceeds the classic Windows
        /// limits.
        /// </summary>
        public static void CheckForMaxPath(this string path, bool isWrite)
        {
            var error = PathLengthError(NiLongPath.GetDirectoryName(path) ?? string.Empty, path);
            if (error != null)
            {
                throw new PathTooLongException(error);
            }
        }

        /// <summary>
        /// The limits do not apply when long path support is enabled.
        /// </summary>
        private static string PathLengthError(string directory, string fullPath) =>
            !PackageBuilderFeatureToggles.IsLongPathSupportEnabled && (fullPath.Length >= FileSystemAccessor.MaxPath || directory.Length >= MaxDirectoryPath)
                ? PublicStrings.ValidationErrorPathTooLong.FormatUserText(fullPath.Length)
                : null;

        private static string FileNameError(string name)
        {
            var error = name.ValidateNonEmptyString();
            if (error != null)
            {
                return error;
            }

            var invalid = name.IndexOfAny(InvalidFileNameChars);
            if (invalid >= 0)
            {
                return PublicStrings.ValidationErrorFilenameInvalidCharacter.FormatUserText(name[invalid]);
            }

            if (name.StartsWith(" "))
            {
                return PublicStrings.ValidationErrorFilenameStartsWithSpace;
            }

            if (name.EndsWith(".") || name.EndsWith(" "))
            {
                return PublicStrings.ValidationErrorFilenameEndsWithPeriodOrSpace;
            }

            // A reserved device name is reserved with any extension too, e.g. "NUL.txt".
            var stem = name.Split('.')[0];
            return ReservedWindowsNames.Contains(stem, StringComparer.OrdinalIgnoreCase)
                ? PublicStrings.ValidationErrorFilenameReservedWindowsName.FormatUserText(stem)
                : null;
        }
    }
}
