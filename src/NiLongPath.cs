/*
 * Each member reads PackageBuilderFeatureToggles.IsLongPathSupportEnabled at the moment it is
 * called and forwards the same arguments to the matching LongPath or System.IO.Path member.
 * Nothing is cached, so the branch taken follows the toggle's value at each call.
 * FileSystemAccessor and PathExtensionsCore route much of their path string work through these
 * members, so both use whichever implementation is selected.
 */
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Path operations that use <see cref="NationalInstruments.Core.IO.LongPath"/> when long path
    /// support is enabled and <see cref="System.IO.Path"/> otherwise.
    /// </summary>
    public static class NiLongPath
    {
        /// <summary>
        /// System.IO.Path.Combine throws ArgumentNullException if the array or any element is null,
        /// and a rooted element drops everything before it: "C:\a" and "\b" give "\b".
        /// </summary>
        public static string Combine(params string[] paths)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.Combine(paths);
            }
            else
            {
                return System.IO.Path.Combine(paths);
            }
        }

        /// <summary>
        /// Adds a separator only when path1 lacks one: "C:\a" and "b" give "C:\a\b". An empty path1
        /// returns path2 unchanged.
        /// </summary>
        public static string Combine(string path1, string path2)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.Combine(path1, path2);
            }
            else
            {
                return System.IO.Path.Combine(path1, path2);
            }
        }

        public static string Combine(string path1, string path2, string path3)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.Combine(path1, path2, path3);
            }
            else
            {
                return System.IO.Path.Combine(path1, path2, path3);
            }
        }

        public static string Combine(string path1, string path2, string path3, string path4)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.Combine(path1, path2, path3, path4);
            }
            else
            {
                return System.IO.Path.Combine(path1, path2, path3, path4);
            }
        }

        /// <summary>
        /// Drops the last segment: "C:\a\b.txt" gives "C:\a". System.IO.Path returns null for a
        /// root such as "C:\" and for null input.
        /// </summary>
        public static string GetDirectoryName(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetDirectoryName(path);
            }
            else
            {
                return System.IO.Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Returns the text after the last separator, so a trailing separator yields an empty
        /// string; FileSystemAccessor.GetFileName trims it first for that reason.
        /// </summary>
        public static string GetFileName(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetFileName(path);
            }
            else
            {
                return System.IO.Path.GetFileName(path);
            }
        }

        /// <summary>
        /// Read by PathExtensionsCore.IsDirectorySeparator together with AltDirectorySeparatorChar;
        /// with System.IO.Path on Windows these are backslash and forward slash.
        /// </summary>
        public static char DirectorySeparatorChar
        {
            get
            {
                if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
                {
                    return NationalInstruments.Core.IO.LongPath.DirectorySeparatorChar;
                }
                else
                {
                    return System.IO.Path.DirectorySeparatorChar;
                }
            }
        }

        public static char AltDirectorySeparatorChar
        {
            get
            {
                if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
                {
                    return NationalInstruments.Core.IO.LongPath.AltDirectorySeparatorChar;
                }
                else
                {
                    return System.IO.Path.AltDirectorySeparatorChar;
                }
            }
        }

        /// <summary>
        /// Strips only the last extension: "a.tar.gz" gives "a.tar".
        /// </summary>
        public static string GetFileNameWithoutExtension(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetFileNameWithoutExtension(path);
            }
            else
            {
                return System.IO.Path.GetFileNameWithoutExtension(path);
            }
        }

        /// <summary>
        /// Returns a random name only; System.IO.Path creates no file.
        /// </summary>
        public static string GetRandomFileName()
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetRandomFileName();
            }
            else
            {
                return System.IO.Path.GetRandomFileName();
            }
        }

        /// <summary>
        /// With System.IO.Path the result ends in a separator, so it can be combined directly.
        /// </summary>
        public static string GetTempPath()
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetTempPath();
            }
            else
            {
                return System.IO.Path.GetTempPath();
            }
        }

        /// <summary>
        /// Relative input resolves against the process's current directory.
        /// PathExtensionsCore.GetFullPath(path, basePath) calls this for fully qualified input and
        /// for results that are not device paths.
        /// </summary>
        public static string GetFullPath(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetFullPath(path);
            }
            else
            {
                return System.IO.Path.GetFullPath(path);
            }
        }

        /// <summary>
        /// "C:\a" gives "C:\", and "\\server\share\x" gives "\\server\share";
        /// PathExtensionsCore.GetVolumeName and GetFullPath build on this.
        /// </summary>
        public static string GetPathRoot(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetPathRoot(path);
            }
            else
            {
                return System.IO.Path.GetPathRoot(path);
            }
        }

        /// <summary>
        /// Includes the dot, so "b.txt" gives ".txt", and it gives an empty string when there is no
        /// extension.
        /// </summary>
        public static string GetExtension(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetExtension(path);
            }
            else
            {
                return System.IO.Path.GetExtension(path);
            }
        }

        /// <summary>
        /// Also true for "\a" and "C:a", which PathExtensionsCore.IsPathFullyQualified treats as
        /// not fully qualified.
        /// </summary>
        public static bool IsPathRooted(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.IsPathRooted(path);
            }
            else
            {
                return System.IO.Path.IsPathRooted(path);
            }
        }

        public static bool HasExtension(string path)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.HasExtension(path);
            }
            else
            {
                return System.IO.Path.HasExtension(path);
            }
        }

        /// <summary>
        /// "a.txt" with ".log" gives "a.log"; a null extension removes the extension.
        /// </summary>
        public static string ChangeExtension(string path, string extension)
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.ChangeExtension(path, extension);
            }
            else
            {
                return System.IO.Path.ChangeExtension(path, extension);
            }
        }

        public static char[] GetInvalidFileNameChars()
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetInvalidFileNameChars();
            }
            else
            {
                return System.IO.Path.GetInvalidFileNameChars();
            }
        }

        /// <summary>
        /// Separators are in GetInvalidFileNameChars but not here, because they are valid inside a
        /// path.
        /// </summary>
        public static char[] GetInvalidPathChars()
        {
            if(PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return NationalInstruments.Core.IO.LongPath.GetInvalidPathChars();
            }
            else
            {
                return System.IO.Path.GetInvalidPathChars();
            }
        }
    }
}
