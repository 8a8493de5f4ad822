using System;
using System.IO;
using System.Linq;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Defines an interface for a wrapper around required .NET file and directory methods.
    /// </summary>
    /// <remarks>
    /// This wrapper type is intended to provide insulation from .NET so that we can more easily
    /// experiment with calling methods on other libraries in place of, or in addition to, the .NET BCL.
    /// E.g. calling MSDelta functions to compare and update file binary diffs.
    /// <br></br>
    /// Also, provides insulation from .NET's static classes and methods so that we can mock them more easily.
    /// </remarks>
    public interface IFileSystemAccessor
    {
        /// <summary>
        /// Determines whether the given path refers to an existing file or directory on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        /// true if the path refers to an existing file or directory; false if the path
        /// does not exist or an error occurs when trying to to determine if the specified file or directory exists
        /// </returns>
        /// <remarks>
        /// <see cref="File.Exists(string)"/>
        /// <see cref="Directory.Exists(string)"/>
        /// </remarks>
        bool PathExists(string path);

        /// <summary>
        /// Determines whether a path refers to an existing directory on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        /// true if the directory exists; false otherwise.
        /// </returns>
        /// <remarks>
        /// <see cref="Directory.Exists(string)"/>
        /// </remarks>
        bool DirectoryExists(string path);

        /// <summary>
        /// Determines whether a path refers to an existing file on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        /// true if the file exists; false otherwise.
        /// </returns>
        /// <remarks>
        /// <see cref="File.Exists(string)"/>
        /// </remarks>
        bool FileExists(string path);

        /// <summary>
        /// Determines whether a path refers to an existing file on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        /// true if the file exists; false otherwise.
        /// </returns>
        /// <remarks>
        /// <see cref="File.Exists(string)"/>
        /// </remarks>
        bool IsFile(string path);

        /// <summary>
        /// Determines whether a path refers to an existing directory on disk.
        /// </summary>
        /// <param name="path">The path to test.</param>
        /// <returns>
        /// true if the directory exists; false otherwise.
        /// </returns>
        /// <remarks>
        /// <see cref="Directory.Exists(string)"/>
        /// </remarks>
        bool IsDirectory(string path);

        /// <summary>
        /// Returns the directory information for the specified path string.
        /// </summary>
        /// <param name="path">The path of a file or directory.</param>
        /// <returns>
        /// Directory information for path, or null if path denotes a root directory or is null.
        /// Returns <see cref="String.Empty"/> (empty string) if path does not contain directory information.
        /// </returns>
        /// <remarks>
        /// <see cref="Path.GetDirectoryName(string)"/>
        /// </remarks>
        string GetDirectoryName(string path);

        /// <summary>
        /// Gets the names of the subdirectories (including their paths) in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <returns>An array of the full names (including paths) of subdirectories in the specified directory.</returns>
        /// <remarks>
        /// <see cref="Directory.GetDirectories(string)"/>
        /// </remarks>
        string[] GetDirectories(string path);

        /// <summary>
        /// Returns the file name and extension of the specified path string.
        /// </summary>
        /// <param name="path">The path string from which to obtain the file name and extension.</param>
        /// <returns>
        /// The characters after the last directory character in <paramref name="path"/>. If the last character of <paramref name="path"/>
        /// is a directory or volume separator character, this method returns <see cref="String.Empty"/>. If <paramref name="path"/>
        /// is null, this method returns null.
        /// </returns>
        /// <remarks>
        /// <see cref="Path.GetFileName(string)"/>
        /// </remarks>
        string GetFileName(string path);

        /// <summary>
        /// Returns the file name of the specified path string without the extension.
        /// </summary>
        /// <param name="path">The path of the file.</param>
        /// <returns>
        /// The string returned by <see cref="Path.GetFileName(string)"/>, minus the last period (.) and all characters following it.
        /// </returns>
        /// <remarks>
        /// <see cref="Path.GetFileName(string)"/>
        /// </remarks>
        string GetFileNameWithoutExtension(string path);

        /// <summary>
        /// Gets the file version from a file.
        /// </summary>
        /// <param name="path">The full path and file name to the executable from which to create the System.Version.</param>
        /// <returns>Returns the file version from the file.  If the file does not exist, returns null.</returns>
        Version GetFileVersion(string path);

        /// <summary>
        /// Returns the names of files (including their paths) in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <returns>An array of the full names (including paths) of files in the specified directory.</returns>
        /// <remarks>
        /// <see cref="Directory.GetFiles(string)"/>
        /// </remarks>
        string[] GetFiles(string path);

        /// <summary>
        /// Returns the names of files (including their paths) that match the specified search pattern in the specified directory.
        /// </summary>
        /// <param name="path">The relative or absolute path to the directory to search. This string is not case-sensitive.</param>
        /// <param name="searchPattern">The case-insensitive search string to match against the names of files in path. This parameter can contain a combination of valid logical path and literal search characters, but it doesn't support regular expressions.</param>
        /// <returns>An array of the full names (including paths) of files in the specified directory.</returns>
        /// <remarks>
        /// <see cref="Directory.GetFiles(string, string)"/>
        /// </remarks>
        string[] GetFiles(string path, string searchPattern);

        /// <summary>
        /// Combines two strings into a path.
        /// </summary>
        /// <param name="path1">The first path to combine.</param>
        /// <param name="path2">The second path to combine.</param>
        /// <returns>The combined paths. If one of the specified paths is a zero-length string, this method returns the other path. If path2
        /// contains an absolute path, this method returns path2.</returns>
        /// <remarks>
        /// <see cref="Path.Combine(string,string)"/>
        /// </remarks>
        string PathCombine(string path1, string path2);

        /// <summary>
        /// Returns the directory path of the specified assembly.
        /// </summary>
        /// <returns>The directory path of the specified assembly.</returns>
        string GetAssemblyDirectory();

        /// <summary>
        /// Gets the absolute file path of the provided path.
        /// </summary>
        /// <param name="path">The file or directory for which to obtain absolute path information.</param>
        /// <returns></returns>
        string GetFullPath(string path);

        /// <summary>
        /// Clears the given file attributes from the the given file or directory.
        /// </summary>
        /// <param name="path">The file or directory to clear file attributes from.</param>
        /// <param name="fileAttributes">The file attributes to clear.</param>
        void ClearFileAttributes(string path, System.IO.FileAttributes fileAttributes);

        /// <summary>
        /// Retrieves the <see cref="AssemblyCompanyAttribute"/> and <see cref="AssemblyProductAttribute"/> of an assembly.
        /// </summary>
        /// <param name="path">The path of an assembly.</param>
        /// <param name="companyName">The value returned in <see cref="AssemblyCompanyAttribute"/> for the given file path, or <see cref="string.Empty"/> if no attribute was found.</param>
        /// <param name="productName">The value returned in <see cref="AssemblyProductAttribute"/> for the given file path, or <see cref="string.Empty"/> if no attribute was found.</param>
        void GetAssemblyInfo(string path, out string companyName, out string productName);

        /// <summary>
        /// Creates all directories and subdirectories in the specified path unless they already exist.
        /// </summary>
        /// <param name="path">The directory to create.</param>
        void CreateDirectory(string path);

        /// <summary>
        /// A convenience method for enabling specifying the destination file path of an operation (i.e. copying) that may not have had its containing directories created yet.
        /// </summary>
        /// <param name="fileDestinationFullPath"></param>
        void CreateDirectoryForFilePath(string fileDestinationFullPath);

        /// <summary>
        /// Copies an existing file to a new file. Overwriting a file of the same name is allowed.
        /// </summary>
        /// <param name="sourceFilePath">The file to copy.</param>
        /// <param name="destinationFilePath">The name of the destination file. This cannot be a directory.</param>
        void CopyFile(string sourceFilePath, string destinationFilePath);

        /// <summary>
        /// Copies all the files in one directory to another directory.
        /// </summary>
        /// <param name="sourceDirectoryPath">The directory to copy.</param>
        /// <param name="destinationDirectoryPath">The directory to which to copy files from the source directory.</param>
        void CopyDirectory(string sourceDirectoryPath, string destinationDirectoryPath);

        /// <summary>
        /// Deletes the specified file.
        /// </summary>
        /// <param name="path">The name of the file to be deleted. Wildcard characters are not supported.</param>
        void DeleteFile(string path);

        /// <summary>
        /// Deletes the specified directory, including all the files and directories it contains.
        /// </summary>
        /// <param name="path">The name of the directory to remove.</param>
        void DeleteDirectoryRecursively(string path);

        /// <summary>
        /// Get a StreamWriter for a given file.
        /// </summary>
        /// <param name="filePath">The absolute path to the file.</param>
        /// <param name="append">Whether to overwrite or append to the file.</param>
        /// <returns>A new StreamWriter.</returns>
        StreamWriter GetFileStreamWriter(string filePath, bool append = false);

        /// <summary>
        /// Opens a <see cref="FileStream"/> on the specified path.
        /// </summary>
        /// <param name="filePath">The file to open.</param>
        /// <param name="fileMode">A <see cref="FileMode"/> constant that specifies the mode in which to open the file.</param>
        /// <param name="fileAccess">A <see cref="FileAccess"/> constant that specifies the mode in which to open the file.</param>
        /// <returns>A <see cref="FileStream"/> on the specified path.</returns>
        FileStream GetFileStream(string filePath, FileMode fileMode = FileMode.Open, FileAccess fileAccess = FileAccess.Read);

        /// <summary>
        /// Reads a line of text from the current stream and returns the data as a string.
        /// </summary>
        /// <param name="streamReader">The <see cref="StreamReader"/> to read from.</param>
        /// <returns>The next line from the input stream, or null if the end of the input stream is reached.</returns>
        string ReadLine(StreamReader streamReader);

        /// <summary>
        /// Writes a line of text to the current stream, including several new lines before and after.
        /// </summary>
        /// <param name="textWriter">The <see cref="TextWriter"/> to write to.</param>
        /// <param name="line">The line of text to write to the current stream.</param>
        void WriteLine(TextWriter textWriter, string line);

        /// <summary>
        /// Sets the last write time on a file to the provided time.
        /// </summary>
        /// <param name="path">The file to set the last write time on.</param>
        /// <param name="lastWriteTime">The <see cref="System.DateTime"/> to set the last write time to.</param>
        void SetLastWriteTime(string path, DateTime lastWriteTime);
    }
}
