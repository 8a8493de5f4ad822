namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Distribution item that installs a shortcut to another distribution item.
    /// </summary>
    public interface IDistributionShortcutItem : IDistributionItem
    {
        /// <summary>
        /// The path of the item the shortcut points to.
        /// </summary>
        string TargetPath { get; }

        /// <summary>
        /// The shortcut taget.
        /// </summary>
        IDistributionItem Target { get; set; }
    }
}
