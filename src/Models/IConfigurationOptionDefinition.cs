namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Fixed metadata for one configuration option, as opposed to its value.
    /// </summary>
    public interface IConfigurationOptionDefinition
    {
        /// <summary>
        /// The source of the plugin that added this configuration option (null for ConfigurationOptionProvider)
        /// </summary>
        string Source { get; }

        /// <summary>
        /// User visible name for this option.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Help text for this option.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// If true this option cannot be changed via the UI.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Indicates if this option should be hidden if there is more than one item selected in the Solution Explorer
        /// </summary>
        bool HideForMultiSelect { get; }
    }
}
