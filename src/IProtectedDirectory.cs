namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A rule that protects distribution paths, for example from drops or edits.
    /// </summary>
    public interface IProtectedDirectory
    {
        /// <summary>
        /// Serialized form used to save the rule.
        /// </summary>
        string ExportString { get; }
        /// <summary>
        /// Indicates whether our match, according to some rule, matches the provided item.
        /// </summary>
        /// <param name="distributionItemPath">Item to match against.</param>
        bool IsPathProtected(string distributionItemPath);
    }
}
