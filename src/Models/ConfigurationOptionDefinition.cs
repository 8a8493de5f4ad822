namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <inheritdoc />
    public class ConfigurationOptionDefinition : IConfigurationOptionDefinition
    {
        /// <summary>
        /// Plugins pass their own source; the engine's options leave it null.
        /// </summary>
        public ConfigurationOptionDefinition(string source = null, string name = null, string description = null,
            bool isReadOnly = false, bool hideForMultiSelect = false)
        {
            Source = source;
            Name = name;
            Description = description;
            IsReadOnly = isReadOnly;
            HideForMultiSelect = hideForMultiSelect;
        }

        /// <inheritdoc />
        public string Source { get; }

        /// <inheritdoc />
        public string Name { get; }

        /// <inheritdoc />
        public string Description { get; }

        /// <inheritdoc />
        public bool IsReadOnly { get; }

        /// <inheritdoc />
        public bool HideForMultiSelect { get; }
    }
}
