using NationalInstruments.Restricted.FeatureToggles;
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// This class connects to the actual file system and reads/writes to the disk
    /// </summary>
    public class FileSystemAccessor : IFileSystemAccessor
    {
        /// <summary>
        /// The classic Windows path length limit of 260 characters.
        /// </summary>
        public const int MaxPath = 260;

        /// <summary>
        /// Queries whether a path exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if the path exists.</returns>
        public virtual bool PathExists(string path)
        {
            // The directory is tested first; either kind makes the path exist.
            return DirectoryExists(path) || FileExists(path);
        }

        /// <summary>
        /// Queries whether a directory exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if the directory exists.</returns>
        public virtual bool DirectoryExists(string path)
        {
            return NiLongPathDirectory.Exists(path);
        }

        /// <summary>
        /// Queries whether a file exists.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if the file exists.</returns>
        public virtual bool FileExists(string path)
        {
            return NiLongPathFile.Exists(path);
        }

        /// <summary>
        /// Queries whether a path exists and is a file.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if the path is an existing file.</returns>
        public virtual bool IsFile(string path)
        {
            // GetAttributes is only reached once FileExists is true.
            return FileExists(path) && !NiLongPathFile.GetAttributes(path).HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// Queries whether a path exists and is a directory.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>True if the path is an existing directory.</returns>
        public virtual bool IsDirectory(string path)
        {
            return DirectoryExists(path) && NiLongPathFile.GetAttributes(path).HasFlag(FileAttributes.Directory);
        }

        /// <summary>
        /// Gets the name of a directory from a path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns>The directory name.</returns>
        public string GetDirectoryName(string path)
        {
            return NiLongPath.GetDirectoryName(path);
        }

        /// <summary>
        /// Gets all directories in a directory.
        /// </summary>
        /// <param name="path">The directory path.</param>
        /// <returns>The subdirectories.</returns>
        public virtual string[] GetDirectories(string path)
        {
            return NiLongPathDirectory.GetDirectories(path);
        }

        /// <summary>
        /// Gets all directories in a directory.
        /// </summary>
        public string[] GetDirectories(string path,
                                       string searchPattern,
                                       SearchOption searchOption)
        {
            return NiLongPathDirectory.GetDirectories(path, searchPattern, searchOption);
        }

        /// <summary>
        /// Gets the file name from a file path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The file name.</returns>
        public string GetFileName(string path)
        {
            // Trailing backslashes are trimmed first so "C:\out\dir\" gives "dir" instead of an
            // empty name. A trailing '/' is not trimmed.
            return NiLongPath.GetFileName(path.TrimEnd(NiLongPath.DirectorySeparatorChar));
        }

        /// <summary>
        /// Gets the file name (without extension) from a file path.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>The file name without extension.</returns>
        public string GetFileNameWithoutExtension(string path)
        {
            return NiLongPath.GetFileNameWithoutExtension(path);
        }

        /// <summary>
        /// Gets the file version from the assembly contents of the given file.
        /// </summary>
        /// <param name="path">The file path.</param>
        /// <returns>Version</returns>
        public Version GetFileVersion(string path)
        {
            // Throws when the file has no version resource (FileVersion is null) or the string is
            // not in Version format.
            return new Version(FileVersionInfo.GetVersionInfo(path).FileVersion);
        }

        /// <summary>
        /// Gets all files in a directory.
        /// </summary>
        public virtual string[] GetFiles(string path)
        {
            // Unlike the overloads with a search pattern, this one does not turn a missing
            // directory into an empty array.
            return NiLongPathDirectory.GetFiles(path);
        }

        /// <summary>
        /// Gets all files in a directory.
        /// </summary>
        public string[] GetFiles(string path, string searchPattern)
        {
            try
            {
                return NiLongPathDirectory.GetFiles(path, searchPattern);
            }
            catch (DirectoryNotFoundException)
            {
                // A missing directory is treated as having no files.
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Gets all files in a directory.
        /// </summary>
        public string[] GetFiles(string path,
                                 string searchPattern,
                                 SearchOption searchOption)
        {
            try
            {
                return NiLongPathDirectory.GetFiles(path, searchPattern, searchOption);
            }
            catch (DirectoryNotFoundException)
            {
                return Array.Empty<string>();
            }
        }

        /// <summary>
        /// Combines two paths.
        /// </summary>
        public string PathCombine(string path1, string path2)
        {
            return NiLongPath.Combine(path1, path2);
        }

        /// <summary>
        /// Gets the current directory where this assembly's dll is located.
        /// </summary>
        /// <returns>The assembly directory.</returns>
        public string GetAssemblyDirectory()
        {
            // CodeBase is a file URI, and UriBuilder.Path keeps escapes such as "%20", so it is
            // unescaped before taking the directory name.
            var uri = new UriBuilder(Assembly.GetAssembly(typeof(FileSystemAccessor)).CodeBase);
            return NiLongPath.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        /// <summary>
        /// Gets the full path (includes relative separators).
        /// </summary>
        public string GetFullPath(string path)
        {
            return NiLongPath.GetFullPath(path);
        }

        /// <summary>
        /// Gets file attributes.
        /// </summary>
        public FileAttributes GetFileAttributes(string path)
        {
            return NiLongPathFile.GetAttributes(path);
        }

        /// <summary>
        /// Clears the passed attributes.
        /// </summary>
        public void ClearFileAttributes(string path, FileAttributes clearAttributes)
        {
            var attributes = GetFileAttributes(path);
            // Attributes are only written when at least one of the requested flags is actually
            // set.
            if ((attributes & clearAttributes) != 0)
            {
                attributes &= ~clearAttributes;
                NiLongPathFile.SetAttributes(path, attributes);
            }
        }

        /// <summary>
        /// Gets assemlby info.
        /// </summary>
        public void GetAssemblyInfo(string path, out string companyName, out string productName)
        {
            var fileVersionInfo = FileVersionInfo.GetVersionInfo(path);
            companyName = fileVersionInfo.CompanyName;
            productName = fileVersionInfo.ProductName;
        }

        /// <summary>
        /// Creates a directory.
        /// </summary>
        public void CreateDirectory(string path)
        {
            Validators.CheckForMaxPath(path,isWrite: false);
            NiLongPathDirectory.CreateDirectory(path);
        }

        /// <summary>
        /// Creates the directory for the destination path, by splitting the path
        /// by the filename and extension separately first and then recursively creates the
        /// directory path with NiLongPath.GetDirectoryName(fileDestinationFullPath).
        /// </summary>
        /// <param name="fileDestinationFullPath">File Destination Path</param>
        public void CreateDirectoryForFilePath(string fileDestinationFullPath)
        {
            var destinationDirectoryPath = NiLongPath.GetDirectoryName(fileDestinationFullPath);
            CreateDirectory(destinationDirectoryPath);
        }

        /// <summary>
        /// Copies a file to the new location.
        /// </summary>
        public void CopyFile(string sourceFilePath, string destinationFilePath)
        {
            var destinationDirectoryPath = NiLongPath.GetDirectoryName(destinationFilePath);
            // The parent directory is created first, because copying into a missing folder fails.
            CreateDirectory(destinationDirectoryPath);

            // An existing destination file is overwritten.
            NiLongPathFile.Copy(sourceFilePath, destinationFilePath, overwrite: true);
        }

        /// <summary>
        /// Copies a directory to the new location.
        /// </summary>
        public void CopyDirectory(string sourceDirectoryPath, string destinationDirectoryPath)
        {
            if (!DirectoryExists(destinationDirectoryPath))
            {
                CreateDirectory(destinationDirectoryPath);
            }

            // The + 1 skips the separator after the source root. Example: source "C:\src" or
            // "C:\src\" and file "C:\src\a\b.txt" give Substring(7) = "a\b.txt".
            // sourceDirectoryPath must match the start of the enumerated paths exactly.
            var sourcePathLength = sourceDirectoryPath.TrimEnd('\\', '/').Length + 1;

            // Copy directories
            var sourceDirectories = GetDirectories(sourceDirectoryPath, "*", SearchOption.AllDirectories);
            // Directories are recreated first so that empty ones also appear in the copy.
            foreach (var sourceDirectory in sourceDirectories)
            {
                var destinationDirectory = PathCombine(destinationDirectoryPath, sourceDirectory.Substring(sourcePathLength));
                CreateDirectory(destinationDirectory);
            }

            // Copy files
            var sourceFiles = GetFiles(sourceDirectoryPath, "*", SearchOption.AllDirectories);
            foreach (var sourceFile in sourceFiles)
            {
                var destinationFile = PathCombine(destinationDirectoryPath, sourceFile.Substring(sourcePathLength));
                CopyFile(sourceFile, destinationFile);
            }
        }

        /// <summary>
        /// Deletes a file.
        /// </summary>
        public void DeleteFile(string path)
        {
            try
            {
                NiLongPathFile.Delete(path);
            }
            catch (DirectoryNotFoundException)
            {
                // If the path doesn't exist, don't worry about it.  It could be that the path contained its
                // file along with a folder that we recently deleted, making this file deletion redundant.
                // Since we are deleting what we want to get rid of anyway, no need to error.
            }
        }

        /// <summary>
        /// Queries whether a path exists and is a directory.
        /// </summary>
        public bool PathIsDirectory(string path)
        {
            return PathExists(path) && IsDirectory(path);
        }

        /// <summary>
        /// Children are handled before the parent. Clearing ReadOnly lets the recursive delete
        /// remove entries that would otherwise give access denied.
        /// </summary>
        private void RemoveReadOnlyRecursive(string directoryPath)
        {
            var subdirs = NiLongPathDirectory.GetDirectories(directoryPath);
            foreach (var subdir in subdirs)
            {
                RemoveReadOnlyRecursive(subdir);
            }

            var files = NiLongPathDirectory.GetFiles(directoryPath);
            foreach (var file in files)
            {
                var attributes = NiLongPathFile.GetAttributes(file);
                attributes &= ~FileAttributes.ReadOnly;
                NiLongPathFile.SetAttributes(file, attributes);
            }
            var dirAttributes = NiLongPathFile.GetAttributes(directoryPath);
            dirAttributes &= ~FileAttributes.ReadOnly;
            NiLongPathFile.SetAttributes(directoryPath, dirAttributes);
        }

        /// <summary>
        /// Deletes a directory if it exists and is a directory. Doesn't throw when directory does not
        /// exist. Method does not return until directory is deleted.
        /// </summary>
        public void DeleteDirectoryRecursively(string path)
        {
            // A missing path or a plain file is left alone.
            if (PathIsDirectory(path))
            {
                RemoveReadOnlyRecursive(path);
                // Up to three delete attempts are made: the first plus two retries, each retry
                // after a 100 ms pause.
                var retryCount = 0;
                var maxRetryCount = 2;
                var retryInMilliseconds = 100;
                while (true)
                {
                    // There is no break after a successful Delete. The loop is left only through
                    // the DirectoryNotFoundException catch, the file check after the last retry,
                    // or the throw.
                    try
                    {
                        // Note: This method will do nothing and continue on if there is a directory
                        //       somewhere in the tree that is locked by another process (e.g. a command window);
                        //       if this occurs, the directory and its contents will be deleted when the locking
                        //       process finishes.
                        NiLongPathDirectory.Delete(path, true);
                    }
                    catch (DirectoryNotFoundException)
                    {
                        // If the directory doesn't exist, don't worry about it.  It could be that another process
                        // was deleting it and got to it before we did.  Since we are deleting what we want to get
                        // rid of anyway, no need to error and no need to retry.
                        break;
                    }
                    catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                    {
                        retryCount++;
                        // Note: we found in system tests that `Directory.Exists` can return false when the directory
                        //       does exist.  If the exception we got is access denied, try to resolve it first before
                        //       giving up and ignoring it.
                        if (retryCount > maxRetryCount)
                        {
                            try
                            {
                                // After the last retry, a tree with no files left, or one already
                                // gone, counts as deleted even if empty folders remain.
                                if (!AnyFilesInDirectory(path))
                                {
                                    break;
                                }
                            }
                            catch
                            {
                                // If we get an exception checking if the directory exists then we just need to throw the original exception.
                            }
                            // The original exception is kept as the inner exception.
                            throw new IOException("Unable to delete the directory '" + path + "'", ex);
                        }
                        Thread.Sleep(retryInMilliseconds);
                    }
                }
            }
        }

        /// <summary>
        /// Gets a <see cref="StreamWriter"/> for a file.
        /// </summary>
        public StreamWriter GetFileStreamWriter(string filePath, bool append = false)
        {
            // Opened through System.IO directly rather than the NiLongPath wrappers. The caller
            // owns and must dispose the writer; append false truncates an existing file.
            return new StreamWriter(filePath, append);
        }

        /// <summary>
        /// Gets a <see cref="FileStream"/> for a file with the given file access and file mode.
        /// </summary>
        public FileStream GetFileStream(string filePath, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.ReadWrite)
        {
            // The caller owns the returned stream and must dispose it.
            return NiLongPathFile.Open(filePath, fileMode, fileAccess);
        }

        /// <summary>
        /// Writes a line to the current <see cref="StreamWriter"/>
        /// </summary>
        public void WriteLine(TextWriter textWriter, string line)
        {
            textWriter.WriteLine(line);
        }

        /// <summary>
        /// Reads a line from the current <see cref="StreamReader"/>.
        /// </summary>
        public string ReadLine(StreamReader streamReader)
        {
            return streamReader.ReadLine();
        }

        /// <summary>
        /// Sets the last date and time that the current file or directory was written to.
        /// </summary>
        public void SetLastWriteTime(string path, DateTime lastWriteTime)
        {
            NiLongPathFile.SetLastWriteTime(path, lastWriteTime);
        }

        private bool AnyFilesInDirectory(string path)
        {
            try
            {
                // Any stops at the first file found, so large trees are not fully enumerated.
                return NiLongPathDirectory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Any();
            }
            catch (DirectoryNotFoundException)
            {
                // If the directory doesn't exist, don't worry about it.  It could be that another process
                // was deleting it and got to it before we did.  Since we are deleting what we want to get
                // rid of anyway, no need to error and no need to retry.
                return false;
            }
        }
    }
}
