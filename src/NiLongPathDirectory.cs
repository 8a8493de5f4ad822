using System;
using System.Collections.Generic;
using System.IO;
using NationalInstruments.Core.IO;
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Wrapper Class for System.IO.Directory.
    /// Enables long path support for PackageBuilder using System.IO.Directory or NationalInstruments.Core.IO.LongPathDirectory
    /// depending on whether the long path support feature toggle is enabled or not.
    /// </summary>
    public static class NiLongPathDirectory
    {
        /// <summary>
        /// Determines whether the given path refers to an existing directory on disk.
        /// Also supports long paths.
        /// </summary>
        /// <param name="path">Path to the directory</param>
        /// <returns>True if the directory exists</returns>
        public static bool Exists(string path)
        {
            // The toggle is read on every call, so one process can switch between the two
            // implementations mid-run; a path built while the toggle was on may be too long for
            // Directory.Exists afterwards.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                // With the toggle off, paths at or over the classic MAX_PATH limit cause System.IO
                // to throw PathTooLongException.
                return Directory.Exists(path);
            }

            return LongPathDirectory.Exists(path);
        }
        
        /// <summary>
        ///  Moves a file or a directory and its contents to a new location.
        /// </summary>
        /// <param name="sourceDirName">The path of the file or directory to move.</param>
        /// <param name="destDirName">The path to the new location for sourceDirName. If sourceDirName is a file, then destDirName must also be a file name.</param>
        public static void Move(string sourceDirName, string destDirName)
        {
            // Both branches take the same arguments, so callers never need to know which
            // implementation ran.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                // Source and destination must both go through the same implementation; mixing them
                // would break a move where either path is long.
                LongPathDirectory.Move(sourceDirName, destDirName);
            }
            else
            {
                Directory.Move(sourceDirName, destDirName);
            }
        }

        /// <summary>
        /// Returns the names of subdirectories in the specified directory.
        /// </summary>
        /// <param name="path">The path to the directory.</param>
        /// <returns>An array of fully qualified names of subdirectories that match the specified criteria, or an empty array if no directories are found.</returns>
        public static string[] GetDirectories(string path)
        {
            // The results come from whichever implementation is active, so later calls on these
            // names need the toggle in the same state to reach long entries.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return Directory.GetDirectories(path);
            }

            return LongPathDirectory.GetDirectories(path);
        }

        /// <summary>
        /// Returns the names of subdirectories in the specified directory.
        /// </summary>
        /// <param name="path">The path to the directory.</param>
        /// <param name="searchPattern">The search pattern to match against the names of subdirectories in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories. The default value is TopDirectoryOnly.</param>
        /// <returns>An array of fully qualified names of subdirectories that match the specified criteria, or an empty array if no directories are found.</returns>
        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption)
        {
            // Unlike the single-argument overload above, the check here is written positively, but
            // the mapping is the same: toggle on goes to LongPathDirectory.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return LongPathDirectory.GetDirectories(path, searchPattern, searchOption);
            }

            return Directory.GetDirectories(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Returns the names of files in the specified directory.
        /// </summary>
        /// <param name="path">The path to the directory to search</param>
        /// <returns>An array of the names of files in the specified directory, or an empty array if no files are found.</returns>
        public static string[] GetFiles(string path)
        {
            // The returned names are full paths and may exceed the classic limit when the toggle
            // is on, so they should be passed back through these wrappers and not straight to
            // System.IO.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return Directory.GetFiles(path);
            }

            return LongPathDirectory.GetFiles(path);
        }
        
        /// <summary>
        /// Returns the names of files in the specified directory that match the specified search pattern.
        /// </summary>
        /// <param name="path">The path to the directory to search</param>
        /// <param name="searchPattern">The search pattern to match against the names of files in path. This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param>
        /// <returns>An array of the names of files in the specified directory that match the specified search pattern, or an empty array if no files are found.</returns>
        public static string[] GetFiles(string path, string searchPattern)
        {
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return Directory.GetFiles(path, searchPattern);
            }

            return LongPathDirectory.GetFiles(path, searchPattern);
        }

        /// <summary>
        /// Creates a new directory.
        /// </summary>
        /// <param name="path">The path of the directory to create.</param>
        public static void CreateDirectory(string path)
        {
            // Directory.CreateDirectory creates any missing parent folders and does nothing if the
            // folder already exists.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathDirectory.CreateDirectory(path);
            }
            else
            {
                Directory.CreateDirectory(path);
            }
        }
        
        /// <summary>
        /// Deletes an empty directory.
        /// </summary>
        /// <param name="path">The path of the directory to delete.</param>
        public static void Delete(string path)
        {
            // This overload is not recursive, so it throws if the directory still holds files or
            // subdirectories.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathDirectory.Delete(path);
            }
            else
            {
                Directory.Delete(path);
            }
        }
        
        /// <summary>
        /// Deletes the specified directory and, if indicated, any subdirectories and files in the directory.
        /// </summary>
        /// <param name="path">The path of the directory to remove. This directory must be writable or empty</param>
        /// <param name="recursive">true to remove directories, subdirectories, and files in path; otherwise, false</param>
        public static void Delete(string path, bool recursive)
        {
            // With recursive true the whole tree goes, so a wrong path here can remove far more
            // than intended.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathDirectory.Delete(path, recursive);
            }
            else
            {
                Directory.Delete(path, recursive);
            }
        }

        /// <summary>
        /// Returns an enumerable collection of file names that match a search pattern 
        /// in a specified path, and optionally searches subdirectories.
        /// </summary>
        /// <param name="path">The path to the directory to search.</param>
        /// <param name="searchPattern">The search pattern to match against the names of files in path. 
        /// This parameter can contain a combination of valid literal path and wildcard (* and ?) characters (see Remarks), but doesn't support regular expressions.</param> 
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include only the current directory or should include all subdirectories.</param>
        /// <returns>An enumerable collection of full names (including paths) for the files in the directory specified by path and that match the specified search pattern and option.</returns>
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption)
        {
            // The enumeration is lazy, so file system errors may surface while the caller iterates
            // rather than at this call, and the toggle is only read once, here.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return LongPathDirectory.EnumerateFiles(path, searchPattern, searchOption);
            }

            return Directory.EnumerateFiles(path, searchPattern, searchOption);
        }
        
        /// <summary>
        /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory, 
        /// using a value to determine whether to search subdirectories.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search.</param>
        /// <param name="searchPattern">The search string to match against the names of files in path. The parameter cannot end in 
        /// two periods ("..") or contain two periods ("..") followed by <see cref="Path.DirectorySeparatorChar"/> or 
        /// <see cref="Path.AltDirectorySeparatorChar"/>, nor can it contain any of the characters in <see cref="Path.InvalidPathChars"/>.</param>
        /// <param name="searchOption">One of the enumeration values that specifies whether the search operation should include 
        /// only the current directory or should include all subdirectories.</param>
        /// <returns>An array of the full names (including paths) for the files in the specified directory that match the specified 
        /// search pattern and option, or an empty array if no files are found.</returns>
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption)
        {
            // Searching all subdirectories collects every result into one array before returning;
            // EnumerateFiles streams them instead.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return LongPathDirectory.GetFiles(path, searchPattern, searchOption);
            }
            
            return Directory.GetFiles(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Sets the date and time the specified file or directory was last written to.
        /// </summary>
        /// <param name="path">The file or directory for which to set the times.</param>
        /// <param name="lastWriteTime">A <see cref="DateTime"/> containing the value to set for the last write date and time of path. This value is expressed in local time.</param>
        public static void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            // The time is treated as local time, as in Directory.SetLastWriteTime.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathDirectory.SetLastWriteTime(path, lastWriteTime);
            }
            else
            {
                Directory.SetLastWriteTime(path, lastWriteTime);
            }
        }
    }
}
