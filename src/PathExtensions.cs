using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class PathExtensions
    {
        /// <summary>
        /// Returns toPath unchanged when either path is not absolute, the schemes differ, or the
        /// paths share no root.
        /// </summary>
        public static string MakeRelativePathTo(this string fromAbsolutePath, string toPath)
        {
            // If either path is not an absolute path, keep them as given
            if (!PathExtensionsCore.IsPathFullyQualified(fromAbsolutePath))
            {
                return toPath;
            }

            // If the relative path is relative, keep it as-is
            if (string.IsNullOrEmpty(toPath))
            {
                return toPath;
            }
            if (!PathExtensionsCore.IsPathFullyQualified(toPath))
            {
                return toPath;
            }

            // The trailing separator makes Uri treat the base as a directory; otherwise its last
            // segment is dropped, producing wrong ".." steps.
            var fromUri = new Uri(AddDirectoryEndingSeparatorIfMissing(fromAbsolutePath));
            var toUri = new Uri(toPath);

            if (fromUri.Scheme != toUri.Scheme)
            {
                return toPath;
            }

            var relativeUri = fromUri.MakeRelativeUri(toUri);
            // Uri escapes spaces and other characters as percent codes, so they are unescaped to
            // get a filesystem path back.
            var relativePath = Uri.UnescapeDataString(relativeUri.ToString());

            try
            {
                // LocalPath throws InvalidOperationException for a relative Uri, which is caught
                // so that case falls through as relative.
                var relativeUriIsFullyQualified = PathExtensionsCore.IsPathFullyQualified(relativeUri.LocalPath);
                // If the target has no common path, or when the target is not file, return target.
                if (relativeUriIsFullyQualified)
                {
                    return toPath;
                }
            }
            catch (InvalidOperationException)
            {
                // When cross reference system path, it will trigger an exception here.
                // Catch the exception and keep the path as absolute path.
            }

            // some protocols do not support relative path, return path if relative path still starts with couple protocol.
            if (PathExtensionsCore.IsPathFullyQualified(relativePath))
            {
                return toPath;
            }

            if (toUri.Scheme.Equals("file", StringComparison.OrdinalIgnoreCase))
            {
                // relative path separator will always be /, convert it back to \ for file path.
                relativePath = relativePath.Replace(NiLongPath.AltDirectorySeparatorChar, NiLongPath.DirectorySeparatorChar);
            }

            return relativePath;
        }

        [SuppressMessage("Design", "CA1031:Do not catch general exception types", Justification = "Go on -- just return the path")]

        public static string TryGetRelativePath(this string relativeToDirectory, string path)
        {
            try
            {
                return PathExtensionsCore.GetRelativePath(relativeToDirectory, path);
            }
            catch (Exception)
            {
                // No other things are sensible here.  At least return something.
                return path;
            }

        }

        public static string GetPathTopDirectory(string path)
        {
            int start, end;
            if (!FindTopDirectoryIndices(path, out start, out end))
            {
                throw new ArgumentException("Invalid path");
            }

            return path.Substring(start, end - start);
        }

        public static string GetRelativePathToTopDirectory(string path)
        {
            int start, end;
            if (!FindTopDirectoryIndices(path, out start, out end))
            {
                throw new ArgumentException("Invalid path", nameof(path));
            }

            // For example "C:\\a\\b" gives separator index 4, and the result is "b".
            end++; // Path after top directory separator
            return path.Substring(end);
        }

        public static string GetAbsolutePathFor(this string baseDirectory, string path)
        {
            if (string.IsNullOrEmpty(baseDirectory))
            {
                return path;
            }

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            if (NiLongPath.IsPathRooted(path))
            {
                return path;
            }
            return NiLongPath.GetFullPath(NiLongPath.Combine(baseDirectory, path));
        }

        public static string ToRelativePathFormat(this string path)
        {
            if (string.IsNullOrEmpty(path) || PathExtensionsCore.IsPathFullyQualified(path))
            {
                return path;
            }

            if (path.PathStartsWith("." + NiLongPath.DirectorySeparatorChar))
            {
                return path;
            }

            return $".{NiLongPath.DirectorySeparatorChar}{path}";
        }

        public static string FromRelativePathFormat(this string path)
        {
            if (path == null)
            {
                return string.Empty;
            }

            // A null value was already handled, so this branch catches the empty string and
            // absolute paths.
            if (string.IsNullOrEmpty(path) || PathExtensionsCore.IsPathFullyQualified(path))
            {
                return path;
            }

            if (path.PathStartsWith("." + NiLongPath.DirectorySeparatorChar))
            {
                // Strips the two-character "." + separator prefix that ToRelativePathFormat adds.
                return path.Substring(2);
            }

            return path;
        }

        public static string NormalizePathSeparators(this string path)
        {
            return path.Replace(NiLongPath.AltDirectorySeparatorChar, NiLongPath.DirectorySeparatorChar);
        }

        public static bool PathEquals(this string path, string otherPath)
        {
            return string.Equals(path, otherPath, StringComparison.OrdinalIgnoreCase);
        }

        public static bool HasExtensionMatching(this string path, string extensionWithPeriod)
        {
            return string.Equals(NiLongPath.GetExtension(path), extensionWithPeriod, StringComparison.OrdinalIgnoreCase);
        }

        public static bool PathStartsWith(this string path, string match)
        {
            return path.StartsWith(match, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True when the path is the directory itself or lies below it, so "C:\\DirOther" is not
        /// below "C:\\Dir".
        /// </summary>
        public static bool PathIsAtOrBelow(this string path, string directory)
        {
            return path.PathStartsWith(directory)
                && (path.Length == directory.Length || path[directory.Length] is '\\' or '/');
        }

        public static bool PathEndsWith(this string path, string match)
        {
            return path.EndsWith(match, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// For "dir\\x" the result is [0,3); for a drive path like "C:\\dir\\x" the search restarts
        /// after "C:\\" and gives [3,6).
        /// </summary>
        private static bool FindTopDirectoryIndices(string path, out int start, out int end)
        {
            start = 0;
            end = path.IndexOf(NiLongPath.DirectorySeparatorChar);
            if (end < 0)
            {
                return false;
            }

            // A separator at index 2 with a colon at index 1 marks a drive root, so the search
            // skips past it.
            if ((end == 2) && (path[1] == System.IO.Path.VolumeSeparatorChar))
            {
                start = end;
                end = 0;
            }

            if (end != 0)
            {
                return true;
            }

            start++;
            end = path.IndexOf(NiLongPath.DirectorySeparatorChar, start);
            // Fails when no second separator follows, because end becomes -1.
            return ((end - start) > 0);
        }

        /// <summary>
        /// This function take the directory path and return itself if it is already end with '\' or '/',
        /// otherwise return the directory path plus '\'.
        /// This code is used by a WORKAROUND to avoid getting a wrong relative path '..' cross the root directory.
        /// </summary>
        private static string AddDirectoryEndingSeparatorIfMissing(string directoryPath)
        {
            if (directoryPath.OrdinalEndsWith(NiLongPath.DirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)) ||
                directoryPath.OrdinalEndsWith(NiLongPath.AltDirectorySeparatorChar.ToString(CultureInfo.InvariantCulture)))
            {
                return directoryPath;
            }

            return directoryPath + NiLongPath.DirectorySeparatorChar;
        }
    }
}
