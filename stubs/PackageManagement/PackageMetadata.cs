// Stands in for the package manager's NationalInstruments.PackageManagement.Core.PackageMetadata:
// the control fields of one package, read from a package file, a feed index or the installed list.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace NationalInstruments.PackageManagement.Core
{
    /// <summary>
    /// One package's control stanza. Texts are held in one language, so the culture arguments
    /// select nothing.
    /// </summary>
    public class PackageMetadata
    {
        private readonly IReadOnlyDictionary<string, string> _fields;

        internal PackageMetadata(IReadOnlyDictionary<string, string> fields, string filePath)
        {
            _fields = fields;
            FilePath = filePath;
        }

        /// <summary>
        /// Full path of the package file, or null when the package has none (an installed package).
        /// </summary>
        internal string FilePath { get; }

        public string PackageName => Field("Package");

        public string Version => Field("Version");

        public string Architecture => Field("Architecture");

        public string Section => Field("Section");

        public bool UserVisible => Field("XB-UserVisible").Equals("yes", StringComparison.OrdinalIgnoreCase);

        public NIPkgPlugin Plugin => Field("XB-Plugin").Equals("file", StringComparison.OrdinalIgnoreCase) ? NIPkgPlugin.File : NIPkgPlugin.None;

        public string Filename => FilePath != null ? System.IO.Path.GetFileName(FilePath) : Field("Filename");

        public IEnumerable<string> Breaks => Relations("Breaks");
        public IEnumerable<string> Conflicts => Relations("Conflicts");
        public IEnumerable<string> Depends => Relations("Depends");
        public IEnumerable<string> Enhances => Relations("Enhances");
        public IEnumerable<string> PreDepends => Relations("PreDepends");
        public IEnumerable<string> Provides => Relations("Provides");
        public IEnumerable<string> Recommends => Relations("Recommends");
        public IEnumerable<string> Replaces => Relations("Replaces");
        public IEnumerable<string> Suggests => Relations("Suggests");
        public IEnumerable<string> Supplements => Relations("Supplements");

        public string GetDisplayName(CultureInfo culture) => _fields.ContainsKey("XB-DisplayName") ? Field("XB-DisplayName") : PackageName;

        public string GetDisplayVersion(CultureInfo culture) => Field("XB-DisplayVersion");

        /// <summary>
        /// The synopsis line, then the long description's lines.
        /// </summary>
        public string GetDescription(CultureInfo culture) => Field("Description");

        public string GetHomepage(CultureInfo culture) => Field("Homepage");

        public string GetMaintainer(CultureInfo culture) => Field("Maintainer");

        public string GetReleaseNotes(CultureInfo culture) => Field("XB-ReleaseNotes");

        public IEnumerable<string> GetMessages(CultureInfo culture) =>
            Field("XB-Messages").Split('\n', StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// A package attribute is the control field XB-<paramref name="key"/>; empty when absent.
        /// </summary>
        public string GetAttribute(string key, CultureInfo culture) => Field("XB-" + key);

        private string Field(string name) => _fields.TryGetValue(name, out var value) ? value : string.Empty;

        private IEnumerable<string> Relations(string name) =>
            Field(name).Split(',').Select(r => r.Trim()).Where(r => r.Length > 0).ToList();

        /// <summary>
        /// Reads control stanzas (Debian control syntax): "Key: value" lines, continuation lines
        /// starting with white space (" ." for an empty line), stanzas parted by blank lines.
        /// </summary>
        internal static IEnumerable<Dictionary<string, string>> ParseStanzas(string text)
        {
            var stanza = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string key = null;
            foreach (var line in text.Replace("\r\n", "\n").Split('\n'))
            {
                if (line.Trim().Length == 0)
                {
                    if (stanza.Count > 0)
                    {
                        yield return stanza;
                    }
                    stanza = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    key = null;
                }
                else if (char.IsWhiteSpace(line[0]) && key != null)
                {
                    var continuation = line.Trim() == "." ? string.Empty : line.Trim();
                    stanza[key] = stanza[key].Length == 0 ? continuation : stanza[key] + "\n" + continuation;
                }
                else if (line.IndexOf(':') > 0)
                {
                    key = line.Substring(0, line.IndexOf(':')).Trim();
                    stanza[key] = line.Substring(line.IndexOf(':') + 1).Trim();
                }
            }
            if (stanza.Count > 0)
            {
                yield return stanza;
            }
        }
    }
}
