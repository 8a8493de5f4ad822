using System.IO;
using NationalInstruments.Core.IO;
using NationalInstruments.Restricted.FeatureToggles;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Wrapper Class for System.IO.File functions.
    /// Enables long path support for PackageBuilder using <see cref="NationalInstruments.Core.IO.LongPathFile"/> or <see cref="System.IO.File"/>
    /// depending on whether the long path support feature toggle is enabled or not.
    /// </summary>
    public static class NiLongPathFile
    {
        /// <summary>
        /// Opens an existing <see cref="T:System.Text.UTF8Encoding" /> file for reading.
        /// Also supports long paths.
        /// </summary>
        /// <param name="path">The file to open for reading.</param>
        public static StreamReader OpenText(string path)
        {
            // Each method chooses its implementation independently on each call; a reader and
            // writer opened on the same file can end up using different implementations if the
            // toggle changes in between.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                // File.OpenText reads the file as UTF-8.
                return File.OpenText(path);
            }
            return LongPathFile.OpenText(path);
        }

        /// <summary>
        /// Determines whether the specified file exists.
        /// Also supports long paths.
        /// </summary>
        /// <param name="path">The file to check.</param>
        /// <returns>true if the caller has the required permissions and path contains the name of an existing file; otherwise, false. This method also returns false if path is null, an invalid path, or a zero-length string. If the caller does not have sufficient permissions to read the specified file, no exception is thrown and the method returns false regardless of the existence of path.</returns>
        public static bool Exists(string path)
        {
            // File.Exists returns false, and does not throw, for null, empty or invalid paths and
            // for paths the caller cannot read.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.Exists(path);
            }
            return LongPathFile.Exists(path);
        }

        /// <summary>
        /// Creates a <see cref="System.IO.StreamWriter" /> that appends UTF-8 encoded text to an existing file, or to a new file if the specified file does not exist.
        /// Also supports long paths.
        /// </summary>
        /// <param name="path">The path to the file to append to.</param>
        /// <returns>A stream writer that appends UTF-8 encoded text to the specified file or to a new file.</returns>
        public static StreamWriter AppendText(string path)
        {
            // The file is created if it does not exist; existing content is kept and new text goes
            // at the end.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.AppendText(path);
            }
            return LongPathFile.AppendText(path);
        }
        
        /// <summary>
        /// Opens an existing file for reading
        /// </summary>
        /// <param name="path">The file to be opened for reading</param>
        /// <returns>A read-only System.IO.FileStream on the specified path</returns>
        public static FileStream OpenRead(string path)
        {
            // The caller owns the returned stream and must dispose it to release the file handle.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.OpenRead(path);
            }
            return LongPathFile.OpenRead(path);
        }

        /// <summary>
        /// Opens an existing file or creates a new file for writing.
        /// </summary>
        /// <param name="path">The file to be opened for writing.</param>
        /// <returns> An unshared <see cref="T:System.IO.FileStream" /> object on the specified path with System.IO.FileAccess.Write access.</returns>
        public static FileStream OpenWrite(string path)
        {
            // OpenWrite does not truncate, so writing fewer bytes than the file already holds
            // leaves the old bytes at the tail.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.OpenWrite(path);
            }
            return LongPathFile.OpenWrite(path);
        }

        /// <summary>
        /// Returns name and system attributes of parameter specified by path 
        /// </summary>
        /// <param name="path">The path of the file to get attributes information.</param>
        /// <returns> A <see cref="FileAttributes" /> of the file specified.</returns>
        public static FileAttributes GetAttributes(string path)
        {
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.GetAttributes(path);
            }
            return LongPathFile.GetAttributes(path);
        }
        
        /// <summary>
        /// Sets the attributes of the file specified by path 
        /// </summary>
        /// <param name="path">The path of the file to set attributes information.</param>
        /// <param name="fileAttributes">A <see cref="FileAttributes" /> of the file specified.</param>
        public static void SetAttributes(string path, FileAttributes fileAttributes)
        {
            // Setting attributes replaces the whole set, so to change one flag, read the current
            // attributes with GetAttributes, modify them, and write them back.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathFile.SetAttributes(path, fileAttributes);
            }
            else
            {
                File.SetAttributes(path, fileAttributes);
            }
        }
        
        /// <summary>
        /// Copies an existing file to a new file, and optionally overwrites an existing file.
        /// </summary>
        /// <param name="sourceFileName">The file to copy.</param>
        /// <param name="destFileName">The name of the destination file. This cannot be a directory.</param>
        /// <param name="overwrite">true to overwrite an existing file; otherwise, false.</param>
        public static void Copy(string sourceFileName, string destFileName, bool overwrite)
        {
            // With overwrite false, the copy throws if the destination file already exists.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathFile.Copy(sourceFileName, destFileName, overwrite);
            }
            else
            {
                File.Copy(sourceFileName, destFileName, overwrite); 
            }
        }

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The name of the file to be deleted. </param>
        public static void Delete(string path)
        {
            // File.Delete does not throw when the file is missing, but does throw when its
            // directory is missing.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathFile.Delete(path);
            }
            else
            {
                File.Delete(path);
            }
        }
        
        /// <summary>
        ///  Opens a <see cref="T:System.IO.FileStream" /> on the specified path, with the specified mode and access with no sharing.
        /// </summary>
        /// <param name="path">The file to open.</param>
        /// <param name="mode">A <see cref="T:System.IO.FileMode" /> value that specifies whether a file is created if one does not exist, and determines whether the contents of existing files are retained or overwritten.</param> 
        /// <param name="access">A System.IO.FileAccess value that specifies the operations that can be performed on the file.</param>
        /// <returns>An unshared <see cref="T:System.IO.FileStream" /> that provides access to the file with the specified path, mode, and access.</returns>
        public static FileStream Open(string path, FileMode mode, FileAccess access)
        {
            // The stream is opened without sharing, so other opens of the same file fail until
            // this one is disposed.
            if (!PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                return File.Open(path, mode, access);
            }
            return LongPathFile.Open(path, mode, access);
        }
        
        /// <summary>
        /// Sets the date and time that the specified file was last written to.
        /// </summary>
        /// <param name="path">The file for which to set the date and time information.</param>
        /// <param name="lastWriteTime"> A <see cref="System.DateTime"/> containing the value to set for the last write date and time of path. This value is expressed in local time.</param>
        public static void SetLastWriteTime(string path, System.DateTime lastWriteTime)
        {
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathFile.SetLastWriteTime(path, lastWriteTime);
            }
            else
            {
                File.SetLastWriteTime(path, lastWriteTime);
            }
        }

        /// <summary>
        /// Creates a new file, writes the specified string to the file, and then closes the file. If the target file already exists, it is overwritten.
        /// </summary>
        /// <param name="path">The file to write to.</param>
        /// <param name="contents">The string to write to the file.</param>
        public static void WriteAllText(string path, string contents)
        {
            // An existing file is overwritten whole, not appended to.
            if (PackageBuilderFeatureToggles.IsLongPathSupportEnabled)
            {
                LongPathFile.WriteAllText(path, contents);
            }
            else
            {
                File.WriteAllText(path, contents);
            }
        }
    }
}
