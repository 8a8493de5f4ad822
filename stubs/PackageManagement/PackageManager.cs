// Stands in for the package manager's NationalInstruments.PackageManagement.Core.PackageManager.
// Its data lives in the folder named by the PACKAGE_MANAGER_HOME environment variable:
//   <home>/feeds/<feed name>/   package files (.nipkg) and their index (Packages, Packages.gz)
//   <home>/installed            the installed packages, as control stanzas (Packages format)
// With the variable unset it knows no feeds and nothing installed.
using System;
using System.Collections.Generic;
using System.Formats.Tar;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace NationalInstruments.PackageManagement.Core
{
    public class PackageManager : IDisposable
    {
        public const string HomeVariable = "PACKAGE_MANAGER_HOME";

        private static readonly Regex _relationRegex = new Regex(@"^\s*(?<name>[^\s(<>=]+)\s*\(?\s*(?<op><<|>>|<=|>=|=|<|>)?\s*(?<version>[^\s)]*)\s*\)?\s*$");

        private bool _sessionOpen;

        private static string Home => Environment.GetEnvironmentVariable(HomeVariable);

        public Version Version => typeof(PackageManager).Assembly.GetName().Version;

        /// <summary>
        /// False only when the home folder is set but missing.
        /// </summary>
        public bool IsInstalled() => string.IsNullOrEmpty(Home) || Directory.Exists(Home);

        public void InitializeSession(string license, string version)
        {
            if (_sessionOpen)
            {
                throw new NIPkgException(NIPkgError.SessionAlreadyInitialized, "A session is already open.");
            }
            _sessionOpen = true;
        }

        public void FinalizeSession() => _sessionOpen = false;

        public string GetErrorDescription(NIPkgError error, CultureInfo culture)
        {
            switch (error)
            {
                case NIPkgError.SessionAlreadyInitialized:
                    return "The package manager session is already initialized.";
                case NIPkgError.PackageNotFound:
                    return "No known feed holds a package that satisfies the request.";
                case NIPkgError.InvalidPackage:
                    return "The file is not a valid package.";
                default:
                    return $"Package manager error {(int)error}.";
            }
        }

        public void Dispose() => FinalizeSession();

        /// <summary>
        /// Whether version1 stands in the relation to version2, in Debian version order.
        /// </summary>
        public bool CompareVersions(string version1, NIPkgCompareOperatorType relation, string version2)
        {
            var order = CompareVersions(version1, version2);
            switch (relation)
            {
                case NIPkgCompareOperatorType.NIPKG_STRICTLY_EQUAL:
                    return order == 0;
                case NIPkgCompareOperatorType.NIPKG_STRICTLY_LATER:
                    return order > 0;
                case NIPkgCompareOperatorType.NIPKG_LATER_OR_EQUAL:
                    return order >= 0;
                case NIPkgCompareOperatorType.NIPKG_STRICTLY_EARLIER:
                    return order < 0;
                case NIPkgCompareOperatorType.NIPKG_EARLIER_OR_EQUAL:
                    return order <= 0;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Packs a staged folder (debian-binary, control/, data/) into
        /// &lt;Package&gt;_&lt;Version&gt;_&lt;Architecture&gt;.nipkg in destinationDirectory: an ar
        /// archive of debian-binary, control.tar.gz and data.tar.gz. Returns the package's path.
        /// </summary>
        public string Pack(string stageDirectory, string destinationDirectory)
        {
            var controlDirectory = Path.Combine(stageDirectory, "control");
            var control = ParseControl(File.ReadAllText(Path.Combine(controlDirectory, "control")), stageDirectory);
            var packagePath = Path.Combine(destinationDirectory, $"{control["Package"]}_{control["Version"]}_{control["Architecture"]}.nipkg");

            Directory.CreateDirectory(destinationDirectory);
            using (var archive = File.Create(packagePath))
            {
                archive.Write(Encoding.ASCII.GetBytes("!<arch>\n"));
                WriteArMember(archive, "debian-binary", File.ReadAllBytes(Path.Combine(stageDirectory, "debian-binary")));
                WriteArMember(archive, "control.tar.gz", TarGz(controlDirectory));
                WriteArMember(archive, "data.tar.gz", TarGz(Path.Combine(stageDirectory, "data")));
            }
            return packagePath;
        }

        /// <summary>
        /// Reads the control fields of a package file.
        /// </summary>
        public PackageMetadata GetPackageMetadata(string packagePath) =>
            new PackageMetadata(ParseControl(ReadControlText(packagePath), packagePath), Path.GetFullPath(packagePath));

        /// <summary>
        /// Writes the index of the package files in feedDirectory: Packages and Packages.gz, one
        /// control stanza per package with its Filename and Size.
        /// </summary>
        public void CreateFeed(string feedDirectory)
        {
            var index = new StringBuilder();
            foreach (var packagePath in Directory.GetFiles(feedDirectory, "*.nipkg").OrderBy(p => p, StringComparer.Ordinal))
            {
                index.Append(ReadControlText(packagePath).Replace("\r\n", "\n").Trim())
                    .Append($"\nFilename: {Path.GetFileName(packagePath)}\nSize: {new FileInfo(packagePath).Length}\n\n");
            }

            var bytes = Encoding.UTF8.GetBytes(index.ToString());
            File.WriteAllBytes(Path.Combine(feedDirectory, "Packages"), bytes);
            using (var gzip = new GZipStream(File.Create(Path.Combine(feedDirectory, "Packages.gz")), CompressionLevel.Optimal))
            {
                gzip.Write(bytes);
            }
        }

        /// <summary>
        /// The packages listed in the installed list.
        /// </summary>
        public IEnumerable<PackageMetadata> GetInstalledPackages()
        {
            var installedList = string.IsNullOrEmpty(Home) ? null : Path.Combine(Home, "installed");
            if (installedList == null || !File.Exists(installedList))
            {
                return Enumerable.Empty<PackageMetadata>();
            }
            return PackageMetadata.ParseStanzas(File.ReadAllText(installedList)).Select(s => new PackageMetadata(s, null)).ToList();
        }

        /// <summary>
        /// The packages in the indexes of all known feeds.
        /// </summary>
        public IEnumerable<PackageMetadata> GetAvailablePackages() =>
            GetFeeds()
                .Where(feed => File.Exists(Path.Combine(feed.Directory, "Packages")))
                .SelectMany(feed => PackageMetadata.ParseStanzas(File.ReadAllText(Path.Combine(feed.Directory, "Packages")))
                    .Select(s => new PackageMetadata(s, Path.Combine(feed.Directory, s["Filename"]))))
                .ToList();

        /// <summary>
        /// Copies the packages that satisfy the requests ("name", "name=1.0", "name&gt;=1.0" or
        /// "name (&gt;= 1.0)") into destinationDirectory, with their Depends and PreDepends
        /// when includeDependencies is set. Each request takes the latest satisfying version of
        /// the known feeds and of packageFiles, the latter winning a tie.
        /// </summary>
        public void CopyPackages(IEnumerable<string> requests, string destinationDirectory, bool includeDependencies, IEnumerable<string> packageFiles = null)
        {
            var candidates = (packageFiles ?? Enumerable.Empty<string>()).Select(GetPackageMetadata).Concat(GetAvailablePackages()).ToList();
            var chosen = new Dictionary<string, PackageMetadata>(StringComparer.OrdinalIgnoreCase);
            var pending = new Queue<string>(requests);
            while (pending.Count > 0)
            {
                var request = pending.Dequeue();
                var match = _relationRegex.Match(request);
                var name = match.Groups["name"].Value;
                if (chosen.ContainsKey(name))
                {
                    continue;
                }

                var relation = ToOperator(match.Groups["op"].Value);
                var package = candidates
                    .Where(c => c.PackageName.Equals(name, StringComparison.OrdinalIgnoreCase) && CompareVersions(c.Version, relation, match.Groups["version"].Value))
                    .OrderByDescending(c => c.Version, Comparer<string>.Create(CompareVersions))
                    .FirstOrDefault();
                if (!match.Success || package == null)
                {
                    throw new NIPkgException(NIPkgError.PackageNotFound, $"No known feed holds a package that satisfies '{request}'.");
                }

                chosen.Add(name, package);
                if (includeDependencies)
                {
                    foreach (var dependency in package.PreDepends.Concat(package.Depends))
                    {
                        pending.Enqueue(dependency);
                    }
                }
            }

            Directory.CreateDirectory(destinationDirectory);
            foreach (var package in chosen.Values)
            {
                var destination = Path.Combine(destinationDirectory, Path.GetFileName(package.FilePath));
                if (!string.Equals(Path.GetFullPath(package.FilePath), Path.GetFullPath(destination), StringComparison.Ordinal))
                {
                    File.Copy(package.FilePath, destination, true);
                }
            }
        }

        internal IEnumerable<FeedConfiguration> GetFeeds()
        {
            var feeds = string.IsNullOrEmpty(Home) ? null : Path.Combine(Home, "feeds");
            if (feeds == null || !Directory.Exists(feeds))
            {
                return Enumerable.Empty<FeedConfiguration>();
            }
            return Directory.GetDirectories(feeds).OrderBy(d => d, StringComparer.Ordinal)
                .Select(d => new FeedConfiguration(Path.GetFileName(d), d)).ToList();
        }

        /// <summary>
        /// Debian version order: epoch, then upstream version, then revision; digit runs compare
        /// as numbers (1.2.10 &gt; 1.2.9), other characters by ASCII with letters first and '~'
        /// before everything, even the end.
        /// </summary>
        private static int CompareVersions(string version1, string version2)
        {
            var (epoch1, upstream1, revision1) = SplitVersion(version1 ?? string.Empty);
            var (epoch2, upstream2, revision2) = SplitVersion(version2 ?? string.Empty);
            var order = epoch1.CompareTo(epoch2);
            if (order == 0)
            {
                order = CompareVersionPart(upstream1, upstream2);
            }
            return order != 0 ? order : CompareVersionPart(revision1, revision2);
        }

        private static (long, string, string) SplitVersion(string version)
        {
            var colon = version.IndexOf(':');
            var epoch = colon > 0 && long.TryParse(version.Substring(0, colon), out var value) ? value : 0;
            version = version.Substring(colon + 1);
            var dash = version.LastIndexOf('-');
            return dash < 0 ? (epoch, version, string.Empty) : (epoch, version.Substring(0, dash), version.Substring(dash + 1));
        }

        private static int CompareVersionPart(string a, string b)
        {
            int i = 0, j = 0;
            while (i < a.Length || j < b.Length)
            {
                while ((i < a.Length && !char.IsAsciiDigit(a[i])) || (j < b.Length && !char.IsAsciiDigit(b[j])))
                {
                    var order = CharOrder(a, i) - CharOrder(b, j);
                    if (order != 0)
                    {
                        return order;
                    }
                    i++;
                    j++;
                }

                while (i < a.Length && a[i] == '0')
                {
                    i++;
                }
                while (j < b.Length && b[j] == '0')
                {
                    j++;
                }

                var firstDifference = 0;
                while (i < a.Length && char.IsAsciiDigit(a[i]) && j < b.Length && char.IsAsciiDigit(b[j]))
                {
                    if (firstDifference == 0)
                    {
                        firstDifference = a[i] - b[j];
                    }
                    i++;
                    j++;
                }
                if (i < a.Length && char.IsAsciiDigit(a[i]))
                {
                    return 1;
                }
                if (j < b.Length && char.IsAsciiDigit(b[j]))
                {
                    return -1;
                }
                if (firstDifference != 0)
                {
                    return firstDifference;
                }
            }
            return 0;
        }

        private static int CharOrder(string s, int index)
        {
            if (index >= s.Length || char.IsAsciiDigit(s[index]))
            {
                return 0;
            }
            var c = s[index];
            return char.IsAsciiLetter(c) ? c : c == '~' ? -1 : c + 256;
        }

        private static NIPkgCompareOperatorType ToOperator(string op)
        {
            switch (op)
            {
                case "=":
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_EQUAL;
                case ">>":
                case ">":
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_LATER;
                case ">=":
                    return NIPkgCompareOperatorType.NIPKG_LATER_OR_EQUAL;
                case "<<":
                case "<":
                    return NIPkgCompareOperatorType.NIPKG_STRICTLY_EARLIER;
                case "<=":
                    return NIPkgCompareOperatorType.NIPKG_EARLIER_OR_EQUAL;
                default:
                    return NIPkgCompareOperatorType.NIPKG_EQUAL_CONDITION;
            }
        }

        /// <summary>
        /// Parses one control stanza; Package, Version and Architecture must be present.
        /// </summary>
        private static Dictionary<string, string> ParseControl(string controlText, string source)
        {
            var control = PackageMetadata.ParseStanzas(controlText).FirstOrDefault();
            if (control == null || !new[] { "Package", "Version", "Architecture" }.All(control.ContainsKey))
            {
                throw new NIPkgException(NIPkgError.InvalidPackage, $"The control data of '{source}' lacks Package, Version or Architecture.");
            }
            return control;
        }

        private static string ReadControlText(string packagePath)
        {
            using (var archive = File.OpenRead(packagePath))
            {
                var header = new byte[60];
                archive.ReadExactly(header, 0, 8);
                if (Encoding.ASCII.GetString(header, 0, 8) != "!<arch>\n")
                {
                    throw new NIPkgException(NIPkgError.InvalidPackage, $"'{packagePath}' is not an ar archive.");
                }

                while (archive.Read(header, 0, 60) == 60)
                {
                    var name = Encoding.ASCII.GetString(header, 0, 16).Trim().TrimEnd('/');
                    var size = long.Parse(Encoding.ASCII.GetString(header, 48, 10).Trim(), CultureInfo.InvariantCulture);
                    if (name == "control.tar.gz")
                    {
                        var member = new byte[size];
                        archive.ReadExactly(member);
                        using (var tar = new TarReader(new GZipStream(new MemoryStream(member), CompressionMode.Decompress)))
                        {
                            for (var entry = tar.GetNextEntry(); entry != null; entry = tar.GetNextEntry())
                            {
                                if (entry.Name.TrimStart('.', '/') == "control" && entry.DataStream != null)
                                {
                                    return new StreamReader(entry.DataStream).ReadToEnd();
                                }
                            }
                        }
                        break;
                    }
                    archive.Seek(size + size % 2, SeekOrigin.Current);
                }
            }
            throw new NIPkgException(NIPkgError.InvalidPackage, $"'{packagePath}' holds no control file.");
        }

        private static void WriteArMember(Stream archive, string name, byte[] content)
        {
            var mtime = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
            var header = $"{name,-16}{mtime,-12}{0,-6}{0,-6}{"100644",-8}{content.Length,-10}`\n";
            archive.Write(Encoding.ASCII.GetBytes(header));
            archive.Write(content);
            if (content.Length % 2 == 1)
            {
                archive.WriteByte((byte)'\n');
            }
        }

        /// <summary>
        /// A gzipped tar of the folder's contents; an empty tar when the folder does not exist.
        /// </summary>
        private static byte[] TarGz(string directory)
        {
            var buffer = new MemoryStream();
            using (var gzip = new GZipStream(buffer, CompressionLevel.Optimal, leaveOpen: true))
            {
                if (Directory.Exists(directory))
                {
                    TarFile.CreateFromDirectory(directory, gzip, includeBaseDirectory: false);
                }
                else
                {
                    // An empty tar is just its end marker, two zero blocks.
                    gzip.Write(new byte[1024]);
                }
            }
            return buffer.ToArray();
        }
    }
}
