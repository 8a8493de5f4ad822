/*
 * Builds a file-package Shortcut instruction from a distribution shortcut item. The shortcut and
 * its target resolve their paths the same way. Each takes the staging override if one is set,
 * otherwise the destination relative path. The mapper then turns that logical path into an
 * NiPathName path, and ConvertRoot splits the result into the root and path of a DestinationFile
 * or a TargetFile.
 */
using NationalInstruments.PackageManagement;
using NationalInstruments.PackageManagement.Core;
using NationalInstruments.PackageManagement.Core.FilePackageInstructions;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class DistributionShortcutItemNipkgConverterExtensions
    {
        internal static Shortcut ConvertToNipkgShortcut(this IDistributionShortcutItem obnenoDistributionShortcutItem, ITargetRootDirectoryMapper targetRootDirectoryMapper)
        {
            var shortcutRelativePath = GetDestinationRelativePath(obnenoDistributionShortcutItem);
            var destinationArgNiPathName = targetRootDirectoryMapper.ConvertLogicalToNiPathNamePath(shortcutRelativePath);
            // The target is another distribution item, so its installed location is resolved with
            // the same override rule as the shortcut itself.
            var targetRelativePath = GetDestinationRelativePath(obnenoDistributionShortcutItem.Target);
            var targetArgNiPathName = targetRootDirectoryMapper.ConvertLogicalToNiPathNamePath(targetRelativePath);
            return new Shortcut
            {
                Destination = ConvertDestinationFromObnenoToNipkg(destinationArgNiPathName),
                Target = ConvertTargetFromObnenoToNipkg(targetArgNiPathName)
            };
        }

        private static TargetFile ConvertTargetFromObnenoToNipkg(string targetNiPathNameRelativePath)
        {
            var (root, path) = InstructionsFile.ConvertRoot(targetNiPathNameRelativePath);
            return new TargetFile
            {
                Root = root,
                Path = path
            };
        }

        private static string GetDestinationRelativePath(IDistributionItem distributionItem)
        {
            // Only null falls back to DestinationRelativePath; an empty override string is still
            // used as the path.
            return distributionItem.DestinationRelativePathStagingOverride ?? distributionItem.DestinationRelativePath;
        }

        private static DestinationFile ConvertDestinationFromObnenoToNipkg(string destinationNiPathNameRelativePath)
        {
            // The root and the path stay paired, so Path is relative to Root.
            var (root, path) = InstructionsFile.ConvertRoot(destinationNiPathNameRelativePath);
            return new DestinationFile
            {
                Root = root,
                Path = path
            };
        }
    }
}
