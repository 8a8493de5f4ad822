using System;
using System.IO;
using System.Linq;
using System.Text;
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Path Extensions Core class. Uses .Net Core PathInternal class as reference: https://referencesource.microsoft.com/#System.Runtime.Extensions/system/io/pathinternal.cs#069f307e47c184e4
    /// </summary>
    public static class PathExtensionsCore
    {
        /// <summary>
        /// Compared ordinally against the first eight characters of a device path, so only the
        /// all-backslash, question-mark form matches here. Its length equals
        /// UncExtendedPrefixLength.
        /// </summary>
        private const string UncExtendedPathPrefix = @"\\?\UNC\";

        /// <summary>
            /// Length of the ordinary UNC prefix.
            /// </summary>
        private const int UncPrefixLength = 2;

        /// <summary>
        /// Length of the prefix for a UNC path using the extended syntax.
        /// E.g., \\?\UNC\LOCALHOST\UserShare\foobar
        /// </summary>
        private const int UncExtendedPrefixLength = 8;
        /// <summary>
        /// Length of the device path prefix, e.g. "\\?\" or "\\.\".
        /// </summary>
        private const int DevicePrefixLength = 4;

        /// <summary>
        /// Determines if a path is fully qualified.
        /// </summary>
        /// <param name="path">Path to test for. Cannot be null.</param>
        /// <returns>True if <paramref name="path"/> is fully qualified/full.</returns>
        /// <exception cref="ArgumentNullException">The exception that is thrown when <paramref name="path"/>.</exception>
        public static bool IsPathFullyQualified(this string path)
        {
            // This check has to come first because IsPartiallyQualified reads path.Length and
            // would throw NullReferenceException on null.
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            // Fully qualified means the "C:\" form with an ASCII drive letter, or a start of two
            // separators, or a separator followed by '?'. "C:foo", "\foo" and "foo" all count as
            // partial.
            return !IsPartiallyQualified(path);
        }

        /// <summary>
        /// <para>Gets relative path between two paths.</para> 
        /// <para>The Strings path argument contains all information required to describe a directory that may or may not exist on the computer.
        /// It can describe a relative or an absolute path.</para>
        /// </summary>
        /// <param name="relativeTo">The directory to create the relative path to. Can be relative/partial or full.</param>
        /// <param name="path">The path to return the relative path to. Can be relative/partial or full.</param>
        /// <returns>Relative path are created to <paramref name="relativeTo"/> directory.</returns>
        /// 
        /// <exception cref="ArgumentNullException">Exception that is thrown when <paramref name="relativeTo"/> or <paramref name="path"/> is null.</exception>
        /// <exception cref="ArgumentException">Exception that is thrown when <paramref name="relativeTo"/> or <paramref name="path"/> is empty or constains only whitespace.</exception>
        /// <exception cref="ArgumentNullException">Exception that is thrown when <paramref name="relativeTo"/> or <paramref name="path"/> is null.</exception>
        public static string GetRelativePath(string relativeTo, string path)
        {
            // Null is tested before IsNullOrWhiteSpace so that a null argument raises
            // ArgumentNullException, not ArgumentException.
            if (relativeTo == null)
            {
                throw new ArgumentNullException(nameof(relativeTo));
            }

            if (string.IsNullOrWhiteSpace(relativeTo))
            {
                throw new ArgumentException("Path cannot be empty", nameof(relativeTo));
            }

            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (string.IsNullOrWhiteSpace(path))
            {
                throw new ArgumentException("Path cannot be empty", nameof(path));
            }

            // relativeTo is resolved against the process working directory. path is then resolved
            // against relativeTo, so a relative path argument is read as relative to relativeTo,
            // not to the working directory.
            relativeTo = NiLongPath.GetFullPath(relativeTo);
            path = GetFullPath(path, relativeTo);

            // If the paths are different drives just return the original path.
            if (!AreRootsEqual(relativeTo, path))
            {
                // The value returned is path after full resolution, so a relative input comes back
                // absolute.
                return path;
            }

            // Case is ignored, and the count is cut back to a separator boundary, so "C:\Foo" and
            // "C:\Foobar" share only "C:\".
            int commonLength = GetCommonPathLength(relativeTo, path, ignoreCase: true);

            if (commonLength == 0)
            {
                // Zero means not even the root matched under the separator rule, so the absolute
                // path is the only usable answer.
                return path;
            }

            // Trailing separators are left out of both lengths so "C:\Foo\" and "C:\Foo" compare
            // as the same directory.
            int relativeToLength = relativeTo.Length;

            if (EndsInDirectorySeparator(relativeTo))
            {
                relativeToLength--;
            }

            bool pathEndsInSeparator = EndsInDirectorySeparator(path);

            int pathLength = path.Length;

            if (pathEndsInSeparator)
            {
                pathLength--;
            }

            // Both sides name the same directory, e.g. "C:\Foo\" against "C:\Foo", which gives
            // ".".
            if (relativeToLength == pathLength && commonLength >= relativeToLength)
            {
                return ".";
            }

            // 260 is only the starting capacity; EnsureCapacity grows it to the longer input so
            // long paths are not rebuilt repeatedly.
            var sb = new StringBuilder(260);
            sb.EnsureCapacity(Math.Max(relativeTo.Length, path.Length));

            // Add parent segments for segments past the common on the "to" path.
            if (commonLength < relativeToLength)
            {
                // Worked example: relativeTo "C:\A\B\C" and path "C:\A\X" give commonLength 5 and
                // relativeToLength 8. This first ".." stands for segment "B". The loop adds "\.."
                // for the separator at index 6 (segment "C"), and the tail then adds "\X", giving
                // "..\..\X".
                sb.Append("..");

                // Starting one past commonLength skips a separator sitting right at commonLength.
                // For "C:\A\B" against "C:\A" (commonLength 4) this yields one "..", not two.
                for (int i = commonLength + 1; i < relativeToLength; i++)
                {
                    if (IsDirectorySeparator(relativeTo[i]))
                    {
                        sb.Append(Path.DirectorySeparatorChar);
                        sb.Append("..");
                    }
                }
            }
            else if (IsDirectorySeparator(path[commonLength]))
            {
                // No parent segments and we need to eat the initial separator
                //  (C:\Foo C:\Foo\Bar case)
                commonLength++;
            }

            // Now add the rest of the "to" path, adding back the trailing separator.
            int differenceLength = pathLength - commonLength;
            // The trailing separator was subtracted from pathLength above. Adding it back makes
            // "C:\A" against "C:\A\B\" give "B\".
            if (pathEndsInSeparator)
            {
                differenceLength++;
            }

            if (differenceLength > 0)
            {
                // No separator is written before the tail when nothing has been written yet, so
                // the result never starts with one.
                if (sb.Length > 0)
                {
                    sb.Append(Path.DirectorySeparatorChar);
                }

                sb.Append(path.Substring(commonLength, differenceLength));
            }

            return sb.ToString();
        }

        /// <summary>
        /// Gets the fully qualified path based on <paramref name="basePath"/>.
        /// </summary>
        /// <param name="path">Path to get the full qualified path for.</param>
        /// <param name="basePath">Base path for <paramref name="path"/>.</param>
        /// <returns><paramref name="path"/> Fully qualified.</returns>
        /// 
        /// <exception cref="ArgumentNullException">Exception thtat is thrown when <paramref name="path"/> or <paramref name="basePath"/> is null.</exception>
        /// <exception cref="ArgumentException">Exception that is thrown when <paramref name="basePath"/> is not fully qualified or constains invalid characters.</exception>
        public static string GetFullPath(string path, string basePath)
        {
            // basePath must be fully qualified and neither argument may contain NUL. These checks
            // run before any resolution.
            if (path == null)
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (basePath == null)
            {
                throw new ArgumentNullException(nameof(basePath));
            }

            if (!IsPathFullyQualified(basePath))
            {
                throw new ArgumentException("path is not fully qualified", nameof(basePath));
            }

            if (basePath.Contains('\0') || path.Contains('\0'))
            {
                throw new ArgumentException("invalid path characters");
            }

            // A fully qualified path ignores basePath entirely.
            if (IsPathFullyQualified(path))
            {
                return NiLongPath.GetFullPath(path);
            }

            // An empty or whitespace path returns basePath exactly as passed, without
            // normalization.
            if (string.IsNullOrWhiteSpace(path))
            {
                return basePath;
            }

            int pathLength = path.Length;
            string newPath = null;

            if (pathLength >= 1 && IsDirectorySeparator(path[0]))
            {
                // Path is current drive rooted i.e. starts with \:
                // "\Foo" and "C:\Bar" -> "C:\Foo"
                // "\Foo" and "\\?\C:\Bar" -> "\\?\C:\Foo"
                newPath = NiLongPath.Combine(NiLongPath.GetPathRoot(basePath), path.Substring(1));
            }
            else if (pathLength >= 2
                  && IsValidDriveChar(path[0])
                  && path[1] == Path.VolumeSeparatorChar)
            {
                // Path is drive relative: C:Foo, D:Bar
                if (GetVolumeName(path).Equals(GetVolumeName(basePath), StringComparison.Ordinal))
                {
                    // Same volume as the base path
                    // "C:Foo" and "C:\Bar" -> "C:\Bar\Foo"
                    newPath = NiLongPath.Combine(basePath, path.Substring(2));
                }
                else
                {
                    // Other volume, root the path on its own drive
                    // "D:Foo" and "C:\Bar" -> "D:\Foo"
                    // "D:Foo" and "\\?\C:\Bar" -> "\\?\D:\Foo"
                    newPath = !IsDevice(basePath)
                        ? path.Insert(2, @"\")
                        : pathLength == 2
                            ? basePath.Substring(0, DevicePrefixLength) + path + @"\"
                            : basePath.Substring(0, DevicePrefixLength) + path.Substring(0, 2) + @"\" + path.Substring(2);
                }
            }
            else
            {
                // Path is relative, add the base directory and return
                // "Foo" and "C:\" -> "C:\Foo"
                // "Foo" and "\\?\C:\" -> "\\?\C:\Foo"
                newPath = NiLongPath.Combine(basePath, path);
            }

            // Only device-syntax results skip NiLongPath.GetFullPath. For them, just '.', '..' and
            // repeated separators are removed after the root, so the device prefix stays as it is.
            if (!IsDevice(newPath))
                return NiLongPath.GetFullPath(newPath);

            // GetRootLength marks where removal may start, so '..' can never climb above that
            // point.
            return RemoveRelativeSegments(newPath, GetRootLength(newPath));
        }

        /// <summary>
        /// Removes relative segments (D:\..\..\..\E:) from a fully qualified device path.
        /// Using StringBuilder.
        /// </summary>
        /// <param name="path">Path to remove segments from.</param>
        /// <param name="rootLength">Length of root of device path.</param>
        /// <returns>Path without relative segments, or <paramref name="path"/> if nothing was removed.</returns>
        private static string RemoveRelativeSegments(string path, int rootLength)
        {
            // 260 is only an initial capacity. When nothing changes, the original string instance
            // is returned rather than a rebuilt one.
            var sb = new StringBuilder(260);
            return RemoveRelativeSegments(path, rootLength, ref sb) ? sb.ToString() : path;
        }

        /// <summary>
        /// Removes relative segments (D:\..\..\..\E:) from a fully qualified device path.
        /// </summary>
        /// <param name="path">Path to remove segments from.</param>
        /// <param name="rootLength">Length of root of device path.</param>
        /// <param name="sb">StringBuilder to used for the operation.</param>
        /// <returns>True if segments were removed, false otherwise.</returns>
        private static bool RemoveRelativeSegments(string path, int rootLength, ref StringBuilder sb)
        {
            // Set when a '/' is rewritten to '\', so a result of unchanged length still counts as
            // changed.
            bool flippedSeparator = false;

            // Remove "//", "/./", and "/../" from the path by copying each character to the output, 
            // except the ones we're removing, such that the builder contains the normalized path 
            // at the end.
            int sbLength = rootLength;
            // rootLength must be at least 1, since the character before sbLength is read here.
            if (IsDirectorySeparator(path[sbLength - 1]))
            {
                // If we have one, we always want to ensure we preserve a trailing slash, e.g. for 
                // input like `C:/foo/../bar/`, the `..` removal logic will remove `/foo` and end up 
                // with `bar` as the result. If there was a trailing slash anywhere in the path, we 
                // should preserve it.  This is important not only when there's no other content in the 
                // path, e.g. input of `C:/` should yield `C:/` as the output, but also potentially for 
                // things like device paths, which get normalized to absolute paths when dot/dot-dot 
                // segments are removed. Without this, an input like `\\?\C:/foo/../` would lose the 
                // trailing separator, which would be wrong because that changes a path like `\\?\C:\` 
                // that refers to the root of the drive to `\\?\C:`, which is a drive-relative path into 
                // the current working directory on the C: drive.
                sbLength--;
            }

            if (sbLength > 0)
            {
                sb.Append(path.Substring(0, sbLength));
            }
            // The loop starts at sbLength, so a root separator trimmed above is read again and
            // handled like any other separator.
            for (int index = sbLength; index < path.Length; index++)
            {
                char c = path[index];

                // We've already ensured that we're forcing device paths to be normalized when 
                // we call GetFullPath.  As such, we can only see device paths here if we're 
                // operating recursively (e.g. we were called from Combine), and in such a case
                // we're ok with the behavior.
                if (IsDirectorySeparator(c) && index + 1 < path.Length)
                {
                    // Only the last separator of a run is processed, so "a\\\b" keeps a single
                    // separator.
                    if (IsDirectorySeparator(path[index + 1]))
                    {
                        // Skip multiple directory separators
                        continue;
                    }

                    // index++ moves onto the '.', and the loop increment lands on the following
                    // separator. That separator is then examined as the start of the next segment.
                    if ((index + 2 == path.Length || IsDirectorySeparator(path[index + 2])) && path[index + 1] == '.')
                    {
                        // Skip "/./" segments
                        index++;
                        continue;
                    }

                    if (index + 2 < path.Length
                        && (index + 3 == path.Length || IsDirectorySeparator(path[index + 3]))
                        && path[index + 1] == '.' && path[index + 2] == '.')
                    {
                        // Skip "/../" segments (going up one), but only if they aren't directly at the beginning
                        int i = sb.Length - 1;
                        // The search stops at sbLength, so '..' never removes any part of the
                        // root.
                        for (; i >= sbLength; i--)
                        {
                            if (IsDirectorySeparator(sb[i]))
                            {
                                // Found the previous directory separator, so this '..' segment
                                // results in the current working path removing the last directory
                                // component and everything after it, including the found separator.

                                // When we're at the end of the path, we want to 'eat' the separator. Otherwise, we
                                // want to preserve it.  For example, on Windows "C:\Foo\\..\\" should result in "C:\";
                                // “\\?\C:\Foo\\..\\” should result in “\\?\C:\”, not “\\?\C:”, prefix denotes special
                                // behavior that does not allow many normal normalization rules. If we stripped
                                // the last separator, a path like “\\?\C:\” would become “\\?\C:” which has an
                                // entirely different meaning.
                                sb.Length = index + 3 >= path.Length && i == sbLength ? i + 1 : i;
                                break;
                            }
                        }

                        // When no separator is found after the root, everything after the root
                        // goes; e.g. "C:\..\x" becomes "C:\x".
                        if (i < sbLength)
                        {
                            // The path is effectively empty if the current working root length is less
                            // than the minimum allowed.  In such a case, we clear out the builder.
                            sb.Length = sbLength;
                        }

                        // This skips both dots. The separator after them is processed next, so the
                        // segment boundary stays.
                        index += 2;
                        continue;
                    }
                }

                // '/' becomes '\'. The first test keeps a platform whose two separators are the
                // same character from flagging a change.
                if (c != Path.DirectorySeparatorChar &&
                    c == Path.AltDirectorySeparatorChar)
                {
                    c = Path.DirectorySeparatorChar;
                    flippedSeparator = true;
                }

                sb.Append(c);
            }

            // Removals only shorten the text, so equal length with no flipped separator means the
            // input was already normalized.
            if (!flippedSeparator && sb.Length == path.Length)
            {
                // We haven’t changed the source path, return the original
                return false;
            }

            // We may have eaten the trailing separator from the root when we began trimming it.
            // Add it back if it was at the beginning and nothing was done (e.g. \\somehost, which
            // can happen with Combine("path1", @"\\somehost").
            if (rootLength != sbLength && sb.Length < rootLength)
            {
                sb.Append(path[rootLength - 1]);
            }

            return true;

        }

        /// <summary>
        /// Gets the volume label, i.e. "C:".
        /// </summary>
        /// <param name="path">Path to get the volume label from.</param>
        /// <returns>Volume label.</returns>
        private static string GetVolumeName(string path)
        {
            // A path without a root has no volume, so empty is returned.
            string root = NiLongPath.GetPathRoot(path);

            if (root.Length == 0)
                return root;

            // This skips the UNC or device prefix so only the volume part is compared; e.g.
            // "C:\Bar" gives root "C:\" and volume "C:". The UNC test needs path to have at least
            // two characters.
            int startDevicePrefixLength = GetUncRootLength(path);

            if (startDevicePrefixLength == -1)
            {
                startDevicePrefixLength = IsDevice(path) ? DevicePrefixLength : 0;
            }

            root = root.Substring(startDevicePrefixLength);
            // Dropping the trailing separator lets roots "C:\" and "C:" yield the same label.
            if (!EndsInDirectorySeparator(root))
            {
                return root;
            }

            return root.Substring(0, root.Length - 1);
        }

        /// <summary>
        /// Length of the full UNC root prefix of <paramref name="path"/>; supports extended syntax.
        /// </summary>
        /// <param name="path">Fully qualified path to get the length from.</param>
        /// <returns>Length of the full UNC root prefix of <paramref name="path"/>; supports extended syntax.</returns>
        private static int GetUncRootLength(string path)
        {
            // -1 means not UNC. A plain "\\" prefix gives the ordinary UNC prefix length of 2.
            bool isDevice = IsDevice(path);

            if (!isDevice && path.Substring(0, UncPrefixLength).Equals(@"\\", StringComparison.Ordinal))
            {
                return UncPrefixLength;
            }

            if (isDevice && path.Length >= UncExtendedPrefixLength)
            {
                // The second test matches "UNC\" after any device prefix, e.g. "\\.\UNC\", not
                // only the exact question-mark form. Both give 8.
                if (path.Substring(0, UncExtendedPrefixLength).Equals(UncExtendedPathPrefix, StringComparison.Ordinal) ||
                    path.Substring(DevicePrefixLength, 4).Equals(@"UNC\", StringComparison.Ordinal))
                {
                    return UncExtendedPrefixLength;
                }
            }

            return -1;
        }

        /// <summary>
        /// Gets if path ends in <see cref="Path.DirectorySeparatorChar"/> or <see cref="Path.AltDirectorySeparatorChar"/>
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <returns>True if path ends in with a 
        /// <see cref="Path.DirectorySeparatorChar"/> or <see cref="Path.AltDirectorySeparatorChar"/>.</returns>
        private static bool EndsInDirectorySeparator(string path)
            => !string.IsNullOrEmpty(path) && IsDirectorySeparator(path[path.Length - 1]);

        /// <summary>
        /// Case-sensitive path common length. Will match root segments only if directory separators match
        /// and will not match if only one path is rooted.
        /// </summary>
        /// <param name="first">First path to compare.</param>
        /// <param name="second">Second path to compare.</param>
        /// <param name="ignoreCase">Ignore case in string comparison.</param>
        /// <returns>Number of common characters.</returns>
        private static int GetCommonPathLength(string first, string second, bool ignoreCase)
        {
            // Worked example: "C:\Foo" and "C:\Foobar" match 6 characters. Neither early return
            // applies, so the loop backs off to 3, just past "C:\".
            int commonChars = EqualStartingCharacterCount(first, second, ignoreCase: ignoreCase);

            // If nothing matches
            if (commonChars == 0)
                return commonChars;

            // Or we're a full string and equal length or match to a separator
            if (commonChars == first.Length
                && (commonChars == second.Length || IsDirectorySeparator(second[commonChars])))
            {
                // This is also hit for "C:\Foo" against "C:\Foo\Bar": all 6 characters match and
                // the other side continues with a separator.
                return commonChars;
            }

            // Mirror case with the roles of the two paths swapped.
            if (commonChars == second.Length && IsDirectorySeparator(first[commonChars]))
                return commonChars;

            // It’s possible we are matching segments beyond the separator ("C:\Foo" and "C:\Foobar"), check
            while (commonChars > 0 && !IsDirectorySeparator(first[commonChars - 1]))
                commonChars--;

            return commonChars;
        }

        /// <summary>
        /// <para>Gets the count of common characters from the left optionally ignoring case.</para>
        /// <para>This method will either return the index of the first character that is differnt
        /// or a value that is equal to the length of the shorter of the two strings</para>
        /// </summary>
        /// <param name="first">First string to compare.</param>
        /// <param name="second">Second string to compare.</param>
        /// <param name="ignoreCase">Ignore case in string comparison.</param>
        /// <returns>The first index at which difference in string was found or length 
        /// of the shorter of the strings.</returns>
        private static unsafe int EqualStartingCharacterCount(string first, string second, bool ignoreCase)
        {
            // Null or empty on either side shares nothing.
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return 0;
            }

            var count = 0;

            // fixed pins both strings so the pointers stay valid while the garbage collector runs.
            fixed (char* ap = first)
            fixed (char* bp = second)
            {
                char* a = ap;
                char* b = bp;
                char* aEnd = a + first.Length;
                char* bEnd = b + second.Length;

                // The exact match is tried first; the invariant upper-case compare only runs when
                // ignoreCase is set.
                while (NotAtEnd(a, aEnd) &&
                       NotAtEnd(b, bEnd) &&
                       (*a == *b || (ignoreCase && char.ToUpperInvariant(*a) == char.ToUpperInvariant(*b))))
                {
                    count++;
                    a++;
                    b++;
                }
            }

            return count;

            bool NotAtEnd(char* current, char* end) => current != end;
        }

        /// <summary>
        /// Returns true if the two paths have the same root
        /// </summary>
        /// <param name="first">first path</param>
        /// <param name="second">second path</param>
        /// <returns>true if the two paths have the same root</returns>
        private static bool AreRootsEqual(string first, string second)
        {
            // Roots of different lengths never match, e.g. "C:\" (3) and "\\server\share" (14).
            // Equal lengths are then compared ignoring case, so "c:\" equals "C:\".
            int firstRootLength = GetRootLength(first);
            int secondRootLength = GetRootLength(second);

            return firstRootLength == secondRootLength
                   && string.Compare(
                       strA: first,
                       indexA: 0,
                       strB: second,
                       indexB: 0,
                       length: firstRootLength,
                       comparisonType: StringComparison.OrdinalIgnoreCase) == 0;
        }

        /// <summary>
        /// <para>Returns the position of the last root character.</para>
        /// <para>On UNC, this may be the first character of the UNC Host Name, e.g. "\\?\UNC\LOCAL" or
        /// two characters before the UNC Host Name, e.g. "\\?\UNC\" or "\\LOCAL" based on <paramref name="path"/>.</para>
        /// </summary>
        /// <param name="path">Path to get the root length. Must be at least two characters.</param>
        /// <returns>Length of the root of <paramref name="path"/>.</returns>
        private static int GetRootLength(string path)
        {
            // Worked values: "C:\foo" gives 3, "C:foo" 2, "\foo" 1, "\\?\C:\foo" 7, "foo" 0, and
            // "\\server\share\x" 14, because the separator after the share is not part of the
            // root.
            int pathLength = path.Length;
            int i = 0;
            bool deviceSyntax = IsDevice(path);
            bool deviceUnc = deviceSyntax && IsDeviceUNC(path);

            if ((!deviceSyntax || deviceUnc) && pathLength > 0 && IsDirectorySeparator(path[0]))
            {
                // UNC or simple rooted path (e.g. "\foo", NOT "\\?\C:\foo")
                if (deviceUnc || (pathLength > 1 && IsDirectorySeparator(path[1])))
                {
                    // Device or UNC Path
                    // \\?\UNC\
                    // \\
                    i = deviceUnc ? UncExtendedPrefixLength : UncPrefixLength;

                    // Find the next directory separator, having two will indicate end of network share
                    // \\server\share
                    //        ^
                    // \\?\UNC\server\share
                    //              ^
                    int n = 2; // Maximum number of separators parsed before ending
                    // n counts down separators. The first one (after the server name) is passed;
                    // the second (after the share) ends the root.
                    while (i < pathLength && (!IsDirectorySeparator(path[i]) || --n > 0))
                        i++;
                }
                else
                {
                    // Current drive rooted (e.g. "\foo")
                    i = 1;
                }
            }
            else if (deviceSyntax)
            {
                // Device path (e.g. "\\?\.", "\\.\", "\\?\C:\")
                i = DevicePrefixLength;
                while (i < pathLength && !IsDirectorySeparator(path[i]))
                    i++;

                // If we have "\\?\" exactly, add the '\' and expect the Normalizer to fail
                if (i < pathLength && i > DevicePrefixLength && IsDirectorySeparator(path[i]))
                    i++;
            }
            else if (pathLength >= 2
                  && path[1] == Path.VolumeSeparatorChar
                  && IsValidDriveChar(path[0]))
            {
                // Valid drive specified path ("C:", "D:", etc.)
                i = 2;

                // If the colon is followed by a directory separator, move past it
                if (pathLength > 2 && IsDirectorySeparator(path[2]))
                    i++;
            }

            return i;
        }

        /// <summary>
        /// Gets if the path is Device with UNC syntax ("\\?\UNC\", "\\.\UNC") pattern match.
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <returns>True if path contains Device with UNC syntax ("\\?\UNC\", "\\.\UNC") pattern match.</returns>
        private static bool IsDeviceUNC(string path)
            => path.Length >= UncExtendedPrefixLength
               && IsDevice(path)
               && IsDirectorySeparator(path[7])
               && path[4] == 'U' && path[5] == 'N' && path[6] == 'C';

        /// <summary>
        /// Returns true if the path uses device syntax ("\\?\", "\\.\", "//?/", "//./").
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <returns>True if the path uses device syntax.</returns>
        private static bool IsDevice(string path)
        {
            // If the path begins with any two separators is will be recognized and normalized andprepped with "\??\"
            return IsExtended(path)
                   ||
                   (
                       path.Length >= DevicePrefixLength
                       && IsDirectorySeparator(path[0])
                       && IsDirectorySeparator(path[1])
                       && (path[2] == '.' || path[2] == '?')
                       && IsDirectorySeparator(path[3])
                   );
        }

        /// <summary>
        /// Returns true if the path uses extended syntax ("\\?\"..., "//?/...")
        /// </summary>
        /// <param name="path">Path to check.</param>
        /// <returns>True if path uses extended syntax ("\\?\"..., "//?/...")</returns>
        private static bool IsExtended(string path)
        {
            // While paths like "//?/C:/" will work, they're treated the same as "\\.\" paths.
            // Skipping of normalization will *only* occur if back slashes ('\') are used.
            return path.Length >= DevicePrefixLength
                   && path[0] == '\\'
                   && (path[1] == '\\' || path[1] == '?')
                   && path[2] == '?'
                   && path[3] == '\\';
        }

        /// <summary>
        /// Both separators come from NiLongPath, so they follow the long-path toggle at each call.
        /// </summary>
        private static bool IsDirectorySeparator(char c) => (c == NiLongPath.DirectorySeparatorChar) || (c == NiLongPath.AltDirectorySeparatorChar);
        /// <summary>
        /// ASCII letters only; any other character before a colon is not a drive.
        /// </summary>
        private static bool IsValidDriveChar(char value)
            => (value >= 'A' && value <= 'Z') || (value >= 'a' && value <= 'z');

        /// <summary>
        /// <para>Checks path for being partially qualified.</para>
        /// <para>Will not check segments ("C:foo")</para>
        /// </summary>
        /// <param name="path">Path to check for being partially qualified.</param>
        /// <returns>True if <paramref name="path"/> is partially qualified.</returns>
        private static bool IsPartiallyQualified(string path)
        {
            // Worked values: "C:\x", "\\x" and "\?x" are qualified, while "C:x", "\x", "x" and
            // "=:\" are partial.
            if (path.Length < 2)
            {
                // It isn't fixed, it must be relative. There is no way to specify a fixed
                // path with one character (or less).
                return true;
            }

            if (IsDirectorySeparator(path[0]))
            {
                // There is no valid way to specify a relative path with two initial slashes or
                // \? as ? isn't valid for drive relative paths. Where the separator is '/' there
                // are no drives, so a rooted path is fully qualified.
                return !(path[1] == '?' || IsDirectorySeparator(path[1]) || Path.DirectorySeparatorChar == '/');
            }

            // The only way to specify a fixed path that doesn't begin with two slashes
            // is the drive, colon, slash format- i.e. C:\
            return !((path.Length >= 3)
                 && (path[1] == Path.VolumeSeparatorChar)
                 && IsDirectorySeparator(path[2])
                 // To match old behavior we'll check the drive character for validity as the path is technically
                 // not qualified if you don't have a valid drive. "=:\" is the "=" file's default data stream.
                 && IsValidDriveChar(path[0]));
        }
    }
}
