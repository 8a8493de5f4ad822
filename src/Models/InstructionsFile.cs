/*
 * Builds a package-manager instructions document from custom executes and shortcuts and serializes
 * it to XML. Each collection property's setter stores the value and immediately converts every
 * item into the package-manager form, replacing the matching array in
 * NipkgFilePackageInstructions. Shortcut conversion uses the root directory mapper supplied to the
 * constructor. ToInstructionsFile only serializes what those setters have already written, so the
 * collections must be assigned before it is called.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using NationalInstruments.PackageManagement.Core;
using FilePackageInstructions = NationalInstruments.PackageManagement.Core.FilePackageInstructions.FilePackageInstructions;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class InstructionsFile : IInstructionsFile
    {
        private IEnumerable<ICustomExecute> _customExecutes;
        private IEnumerable<IDistributionShortcutItem> _distributionShortcutItems;
        private readonly ITargetRootDirectoryMapper _targetRootDirectoryMapper;

        public InstructionsFile(ITargetRootDirectoryMapper targetRootDirectoryMapper)
        {
            _targetRootDirectoryMapper = targetRootDirectoryMapper;
        }
        
        public IEnumerable<ICustomExecute> CustomExecutes
        {
            get { return _customExecutes; }
            set { 
                _customExecutes = value;
                // ToArray runs the conversion now, so items added to the source collection later
                // do not reach the instructions.
                SetNipkgCustomExecutes(value);
            }
        }

        public IEnumerable<IDistributionShortcutItem> DistributionShortcutItems
        {
            get { return _distributionShortcutItems; }
            set { 
                _distributionShortcutItems = value;
                // The mapper from the constructor is passed along so each shortcut can resolve its
                // root directory during conversion.
                SetNipkgShortcuts(value, _targetRootDirectoryMapper);
            }
        }

        /// <summary>
        /// Created once per instance and never replaced, so successive setter calls overwrite its
        /// arrays instead of building a new object.
        /// </summary>
        internal FilePackageInstructions NipkgFilePackageInstructions { get; } = new FilePackageInstructions();

        public string ToInstructionsFile()
        {
            using (var stringWriter = new StringWriter())
            {
                // The XmlSerializer for the declared type produces the whole document, including
                // any arrays the setters filled in.
                var serializer = new XmlSerializer(typeof(FilePackageInstructions));
                serializer.Serialize(stringWriter, NipkgFilePackageInstructions);
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Splits a relative path into its first segment and the remaining path. For "Program
        /// Files/NI/bin" it returns "Program Files" and NiLongPath.Combine of "NI" and "bin". For
        /// "Documents", with no separator, the second value is empty. Either separator character
        /// counts as a split point.
        /// </summary>
        internal static (string, string) ConvertRoot(string niPathNameRelativePath)
        {
            var relativeDir = string.Empty;
            var nameArray = niPathNameRelativePath.Split(NiLongPath.DirectorySeparatorChar, NiLongPath.AltDirectorySeparatorChar).ToList();
            var rootDir = nameArray[0];
            if (nameArray.Count > 1)
            {
                relativeDir = NiLongPath.Combine(nameArray.Skip(1).ToArray());
            }

            return (rootDir, relativeDir);
        }

        private void SetNipkgCustomExecutes(IEnumerable<ICustomExecute> customExecutes)
        {
            NipkgFilePackageInstructions.CustomExecutes = customExecutes.Select(c => c.ConvertToNipkgCustomExecute()).ToArray();
        }

        private void SetNipkgShortcuts(IEnumerable<IDistributionShortcutItem> distributionShortcutItems, ITargetRootDirectoryMapper targetRootDirectoryMapper)
        {
            NipkgFilePackageInstructions.Shortcuts = distributionShortcutItems.Select(shortcut => shortcut.ConvertToNipkgShortcut(targetRootDirectoryMapper)).ToArray();
        }
    }
}
