/*
 * Fluent builder contract: each setter returns the builder so calls chain, and Build produces the
 * configured source item.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public interface ISourceItemBuilder
    {
        ISourceItemBuilder SetAbsolutePath(string path);

        ISourceItemBuilder SetRelativePath(string path);

        ISourceItemBuilder SetDiscoverability(bool value);

        ISourceItemBuilder SetIsProxyForParentDirectory(bool value);

        NationalInstruments.PackageBuilder.Engine.Models.ISourceItem Build();
    }
}
