/*
 * Gathers paths and flags through chained setters and creates a source item through the injected
 * factory when Build is called; the builder keeps its values, so repeated Build calls pass the
 * factory the same settings.
 */
using System;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class SourceItemBuilder : ISourceItemBuilder
    {
        private readonly Func<string, string, bool, ISourceItem> _sourceItemFactory;
        private string _absolutePath;
        private string _relativePath;
        /// <summary>
        /// Items are discoverable unless told otherwise, and the proxy flag starts as false.
        /// </summary>
        private bool _isDiscoverable = true;
        private bool _isProxyForParentDirectory;

        public SourceItemBuilder(Func<string, string, bool, ISourceItem> sourceItemFactory)
        {
            _sourceItemFactory = sourceItemFactory;
        }

        public ISourceItemBuilder SetAbsolutePath(string path)
        {
            _absolutePath = path;
            return this;
        }

        public ISourceItemBuilder SetRelativePath(string path)
        {
            _relativePath = path;
            return this;
        }

        public ISourceItemBuilder SetDiscoverability(bool value)
        {
            _isDiscoverable = value;
            return this;
        }

        public ISourceItemBuilder SetIsProxyForParentDirectory(bool value)
        {
            _isProxyForParentDirectory = value;
            return this;
        }

        public ISourceItem Build()
        {
            // The factory takes the relative path first, then the absolute path, then
            // discoverability, and paths never set are passed as null; the proxy flag is assigned
            // afterwards because the factory does not take it.
            var sourceItem = _sourceItemFactory(_relativePath, _absolutePath, _isDiscoverable);
            sourceItem.IsProxyForParentDirectory = _isProxyForParentDirectory;
            return sourceItem;
        }
    }
}
