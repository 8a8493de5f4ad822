// Stands in for the shared framework's NationalInstruments.Core.IO long-path layer (LongPath,
// LongPathFile, LongPathDirectory). .NET on this platform has no path length limit, so each call
// hands on to System.IO.
using System;
using System.Collections.Generic;
using System.IO;

namespace NationalInstruments.Core.IO
{
    public static class LongPath
    {
        public static readonly char DirectorySeparatorChar = Path.DirectorySeparatorChar;
        public static readonly char AltDirectorySeparatorChar = Path.AltDirectorySeparatorChar;

        public static string Combine(params string[] paths) => Path.Combine(paths);
        public static string GetDirectoryName(string path) => Path.GetDirectoryName(path);
        public static string GetFileName(string path) => Path.GetFileName(path);
        public static string GetFileNameWithoutExtension(string path) => Path.GetFileNameWithoutExtension(path);
        public static string GetRandomFileName() => Path.GetRandomFileName();
        public static string GetTempPath() => Path.GetTempPath();
        public static string GetFullPath(string path) => Path.GetFullPath(path);
        public static string GetPathRoot(string path) => Path.GetPathRoot(path);
        public static string GetExtension(string path) => Path.GetExtension(path);
        public static bool IsPathRooted(string path) => Path.IsPathRooted(path);
        public static bool HasExtension(string path) => Path.HasExtension(path);
        public static string ChangeExtension(string path, string extension) => Path.ChangeExtension(path, extension);
        public static char[] GetInvalidFileNameChars() => Path.GetInvalidFileNameChars();
        public static char[] GetInvalidPathChars() => Path.GetInvalidPathChars();
    }

    public static class LongPathFile
    {
        public static StreamReader OpenText(string path) => File.OpenText(path);
        public static bool Exists(string path) => File.Exists(path);
        public static StreamWriter AppendText(string path) => File.AppendText(path);
        public static FileStream OpenRead(string path) => File.OpenRead(path);
        public static FileStream OpenWrite(string path) => File.OpenWrite(path);
        public static FileStream Open(string path, FileMode mode, FileAccess access) => File.Open(path, mode, access);
        public static FileAttributes GetAttributes(string path) => File.GetAttributes(path);
        public static void SetAttributes(string path, FileAttributes attributes) => File.SetAttributes(path, attributes);
        public static void Copy(string sourceFileName, string destFileName, bool overwrite) => File.Copy(sourceFileName, destFileName, overwrite);
        public static void Delete(string path) => File.Delete(path);
        public static void SetLastWriteTime(string path, DateTime lastWriteTime) => File.SetLastWriteTime(path, lastWriteTime);
        public static void WriteAllText(string path, string contents) => File.WriteAllText(path, contents);
    }

    public static class LongPathDirectory
    {
        public static bool Exists(string path) => Directory.Exists(path);
        public static void Move(string sourceDirName, string destDirName) => Directory.Move(sourceDirName, destDirName);
        public static string[] GetDirectories(string path) => Directory.GetDirectories(path);
        public static string[] GetDirectories(string path, string searchPattern, SearchOption searchOption) => Directory.GetDirectories(path, searchPattern, searchOption);
        public static string[] GetFiles(string path) => Directory.GetFiles(path);
        public static string[] GetFiles(string path, string searchPattern) => Directory.GetFiles(path, searchPattern);
        public static string[] GetFiles(string path, string searchPattern, SearchOption searchOption) => Directory.GetFiles(path, searchPattern, searchOption);
        public static IEnumerable<string> EnumerateFiles(string path, string searchPattern, SearchOption searchOption) => Directory.EnumerateFiles(path, searchPattern, searchOption);
        public static void CreateDirectory(string path) => Directory.CreateDirectory(path);
        public static void Delete(string path) => Directory.Delete(path);
        public static void Delete(string path, bool recursive) => Directory.Delete(path, recursive);
        public static void SetLastWriteTime(string path, DateTime lastWriteTime) => Directory.SetLastWriteTime(path, lastWriteTime);
    }
}
