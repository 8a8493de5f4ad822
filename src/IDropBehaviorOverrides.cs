/*
 * Lets an implementer refuse a drop onto a given distribution item path.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IDropBehaviorOverrides
    {
        bool AllowDrop(string distributionItemPath);
    }
}
