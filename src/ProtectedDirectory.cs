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
            // This is a prefix test, so a path such as "C:\DirOther" also counts as protected
            // under "C:\Dir".
            return distributionItemPath.PathStartsWith(protectedDirPath);
        }

        public string ExportString => Path;
    }
}
