/*
 * Holds the messages shown when a value fails validation, covering emptiness, file and path names,
 * lengths, URLs, email, maintainer, versions and network paths. Entries with {0} or {1} are format
 * strings: the caller supplies the offending character, name, length or limit in that order.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region Validation
        public const string ValidationErrorEmptyProperty = "Value cannot be empty.";
        public const string ValidationErrorOnlyWhitespaceCharacters = "Value cannot have only whitespace characters.";
        /// <summary>
        /// {0} takes the single offending character; ValidationErrorPathInvalidCharacter works the
        /// same way for whole paths.
        /// </summary>
        public const string ValidationErrorFilenameInvalidCharacter = "The file or directory name contains invalid character '{0}'.";
        public const string ValidationErrorFilenameStartsWithSpace = "The file or directory name cannot start with a space.";
        public const string ValidationErrorFilenameEndsWithPeriodOrSpace = "The file or directory name cannot end with a period or space.";
        public const string ValidationErrorPathInvalidCharacter = "The path contains invalid character '{0}'.";
        /// <summary>
        /// {0} is the offending name. {1} follows after a period and a space, so whatever is passed
        /// reads as a second sentence.
        /// </summary>
        public const string ValidationErrorPathInvalidFilename = "The path contains invalid file or directory name '{0}'. {1}";
        /// <summary>
        /// The 260 and 248 limits are fixed text; only {0}, the current length, changes. Passing
        /// 300 makes the message end with "The path is currently 300."
        /// </summary>
        public const string ValidationErrorPathTooLong = "The specified path, file name, or both are too long. The fully qualified file name must be less than 260 characters, and the directory name must be less than 248 characters. The path is currently {0}.";
        public const string ValidationErrorPathNavigatesBeyondRoot = "The absolute path navigates beyond the root with double dots.";
        public const string ValidationErrorFilenameReservedWindowsName = "The file or directory name matches a Windows reserved name '{0}'.";
        public const string ValidationErrorFilenameDoesNotExist = "The file does not exist on disk '{0}'.";
        public const string ValidationErrorDuplicateNameProperty = "This name is already in use.";
        public const string ValidationErrorInvalidShortcutFilenameExtension = "The filename must end in '.lnk'";
        public const string ValidationErrorInvalidCharacter = "Value contains invalid character '{0}'.";
        public const string ValidationErrorMustBeSingleLine = "Value cannot have multiple lines.";
        public const string ValidationErrorInvalidUri = "Value is not a well-formed URL.";
        public const string ValidationErrorInvalidMaintainer = "Maintainer cannot contain angle brackets.";
        public const string ValidationErrorInvalidEmail = "Value is not in the form of a valid email address.";
        /// <summary>
        /// The format is shown in escaped double quotes, so users see "W.X.Y.Z" with its quotes.
        /// </summary>
        public const string ValidationErrorInvalidVersion = "The version must be in the format: \"W.X.Y.Z\"";
        /// <summary>
        /// {0} takes the bad character and {1} its position. For example, '#' and 3 give "invalid
        /// character '#' at index 3."
        /// </summary>
        public const string ValidationErrorInvalidPackageManagerVersion = "The version have invalid character '{0}' at index {1}.";
        /// <summary>
        /// {0} is the limit and {1} the current length. With 50 and 62 the message reads "cannot
        /// exceed 50 characters in length. It is currently 62 characters long.";
        /// ValidationErrorMinLength takes the same pair.
        /// </summary>
        public const string ValidationErrorMaxLength = "The value cannot exceed {0} characters in length. It is currently {1} characters long.";
        public const string ValidationErrorMinLength = "The value must be at least {0} characters in length. It is currently {1} characters long.";
        public const string ValidationErrorMustStartWithAlphanumeric = "The value must start with an alphanumeric character.";
        public const string ValidationErrorUpperCaseLettersAreInvalid = "Upper case letters are invalid.";
        /// <summary>
        /// As in ValidationErrorPathInvalidFilename, {0} follows the first sentence after a space.
        /// </summary>
        public const string ValidationErrorNameInvalidFileName = "The name must be a valid windows filename. {0}";
        /// <summary>
        /// In this regular string each pair of backslashes is one escaped backslash, so users see
        /// two leading backslashes, host-name, one backslash and share-name.
        /// </summary>
        public const string ValidationErrorInvalidUncPath = "For network locations, the path must be of the form \\\\host-name\\share-name";

        #endregion
    }
}
