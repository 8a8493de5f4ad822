/*
 * Allows an item to be dropped at a distribution path only when the protected-directory check
 * reports that path as not protected.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    internal class DropBehaviorOverrides : IDropBehaviorOverrides
    {
        private readonly IProtectedDirectoryInfo _protectedDirectoryInfo;

        public DropBehaviorOverrides(IProtectedDirectoryInfo protectedDirectoryInfo)
        {
            _protectedDirectoryInfo = protectedDirectoryInfo;
        }

        public bool AllowDrop(string distributionItemPath)
        {
            return !_protectedDirectoryInfo.IsProtectedDirectory(distributionItemPath);
        }
    }
}
