namespace NationalInstruments.PackageBuilder.Engine
{
    public class ProtectedDirectory : IProtectedDirectory
    {
        public string Path { get; }

        public ProtectedDirectory(string originalPath)
        {
            Path = originalPath;
        }

        public bool IsPathProtected(string distributionItemPath)
        {
            // The trailing separator is trimmed, so "C:\Dir\" and "C:\Dir" protect the same paths.
            var protectedDirPath = Path;
            if (Path.PathEndsWith("\\"))
            {
                protectedDirPath = Path.Substring(0, Path.Length - 1);
            }
            // The folder and what lies below it are protected, not a sibling such as "C:\DirOther".
            return distributionItemPath.PathIsAtOrBelow(protectedDirPath);
        }

        public string ExportString => Path;
    }
}
