/*
 * Pairs a rule string, as written, with a compiled case-insensitive pattern. A source item matches
 * when the pattern occurs anywhere in its absolute path, and export gives back the original
 * string.
 */
using System.Text.RegularExpressions;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class PathMatch : IMatch
    {
        public string Path { get; }
        public Regex PathRegex { get; }

        public PathMatch(string originalPath, string resolvedPath)
        {
            Path = originalPath;
            // An invalid resolved pattern throws here, which ExclusionInfo.AddPathMatch catches
            // and logs.
            PathRegex = new Regex(resolvedPath, RegexOptions.IgnoreCase);
        }

        public bool IsMatch(ISourceItem sourceItem, IFileSystemAccessor fileSystemAccessor)
        {
            // The pattern is not anchored, so it can match in the middle of a path as well as at
            // its start.
            return PathRegex.IsMatch(sourceItem.AbsolutePath);
        }

        public string ExportString => Path;
    }
}
