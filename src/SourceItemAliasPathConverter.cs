/*
 * Converts between stored source item paths and absolute paths. A stored path that begins with a
 * bracketed root name is logical and is mapped through the source-root mapper; any other stored
 * path is relative to the solution directory. GetRelativeAliasPath goes the other way and uses a
 * root alias when the file sits under a different root than the solution.
 */
using System;
using System.Text.RegularExpressions;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class SourceItemAliasPathConverter
    {
        /// <summary>
        /// Matches a leading '[' followed by one or more characters other than ']' and then ']',
        /// e.g. '[Src]\a.txt' matches, while 'a[1].txt' and '[]x' do not.
        /// </summary>
        private static readonly Regex SourceRootDirectoryRegex = new Regex(@"^\[[^\]]+\]");

        public static string GetAbsolutePath(ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            string solutionDirectory, string relativeOrLogicalPath, out bool sourceRootFound)
        {
            // sourceRootFound is false only for a logical path whose root the mapper cannot
            // resolve; that path is then combined with the solution directory as if it were
            // relative.
            if (IsLogicalPath(relativeOrLogicalPath))
            {
                var physicalPath = sourceRootDirectoryMapper.ConvertLogicalNameToPhysicalPath(relativeOrLogicalPath);
                if (!string.IsNullOrEmpty(physicalPath))
                {
                    sourceRootFound = true;
                    return physicalPath;
                }

                sourceRootFound = false;
                return solutionDirectory.GetAbsolutePathFor(relativeOrLogicalPath);
            }

            sourceRootFound = true;
            return solutionDirectory.GetAbsolutePathFor(relativeOrLogicalPath);
        }

        private static bool IsLogicalPath(string relativeOrLogicalPath)
        {
            return SourceRootDirectoryRegex.IsMatch(relativeOrLogicalPath);
        }

        public static string GetRelativeAliasPath(ISourceRootDirectoryMapper sourceRootDirectoryMapper,
            string solutionDirectory, string absolutePath)
        {
            if (string.IsNullOrEmpty(solutionDirectory))
            {
                return absolutePath;
            }

            var solutionSourceRootDirectory =
                sourceRootDirectoryMapper.GetRootDirectoryOfPhysicalPath(solutionDirectory, Array.Empty<RootDirectory>());
            var sourceRootDirectory =
                sourceRootDirectoryMapper.GetRootDirectoryOfPhysicalPath(absolutePath, Array.Empty<RootDirectory>());

            // The source file has been placed in a different physical directory than the solution but is in the same alias
            // Use the alias with the current physical path
            if (sourceRootDirectory != null && !ReferenceEquals(solutionSourceRootDirectory, sourceRootDirectory))
            {
                // Only the leading root is replaced, as loading undoes only that one.
                return absolutePath.ReplaceFirstOccurrenceIgnoreCase(sourceRootDirectory.PhysicalPath, sourceRootDirectory.LogicalName);
            }

            // Otherwise the path is stored relative to the solution directory, which covers files
            // outside any root and files under the same root as the solution.
            return solutionDirectory.MakeRelativePathTo(absolutePath);
        }
    }
}
