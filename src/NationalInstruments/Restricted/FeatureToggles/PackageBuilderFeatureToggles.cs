using NationalInstruments.Core;
using NationalInstruments.FeatureToggles;

namespace NationalInstruments.Restricted.FeatureToggles
{
    /// <summary>
    /// Defines a collection of PackageBuilderAutomation feature toggles.
    /// </summary>
    [ExportFeatureToggles]
    [ExposeFeatureToggle(PackageBuilderCategory,
        DebugMenuDescription,
        DebugMenu,
        CodeReadiness.UnderConstructionShipping)]
    [ExposeFeatureToggle(PackageBuilderCategory,
        SaveLayoutDescription,
        SaveLayout,
        CodeReadiness.AlphaShipping)]
    [ExposeFeatureToggle(PackageBuilderCategory,
        LongPathDescription,
        LongPath,
        CodeReadiness.UnderConstructionShipping)]
    [ExposeFeatureToggle(PackageBuilderCategory,
        ShortcutsDescription,
        Shortcuts,
        CodeReadiness.AlphaShipping)]
    public class PackageBuilderFeatureToggles : FeatureTogglesProvider<PackageBuilderFeatureToggles>
    {
        /// <summary>
        /// Every toggle name is this prefix plus a suffix, so "DebugMenu" becomes
        /// "NI.PackageBuilder.FeatureToggles.DebugMenu". Changing the prefix renames all four
        /// toggles at once, and any setting stored under the old names no longer matches.
        /// </summary>
        private const string FeaturePrefix = "NI.PackageBuilder.FeatureToggles.";
        /// <summary>
        /// The attributes can only take compile-time constants, so the category and the
        /// descriptions below must stay const. Static readonly fields would not compile there.
        /// </summary>
        private const string PackageBuilderCategory = "Package Builder";
        /// <summary>
        /// The descriptions are passed only through the attributes above, one per toggle, and are
        /// not used anywhere else in this class.
        /// </summary>
        private const string DebugMenuDescription = "Enable showing Debug menu in Editor";
        private const string SaveLayoutDescription = "Enable saving and restoring the Editor layout";
        private const string LongPathDescription = "Enable using long paths without hitting exceptions and/or OBNENO detections preventing the use of long paths";
        private const string ShortcutsDescription = "Enables the user to define shortcuts to be installed by packages";

        /// <summary>
        /// Determines if the DebugMenu feature toggle is enabled.
        /// </summary>
        public const string DebugMenu = FeaturePrefix + "DebugMenu";

        /// <summary>
        /// Determines if the SaveLayout feature toggle is enabled.
        /// </summary>
        public const string SaveLayout = FeaturePrefix + "SaveLayout";

        /// <summary>
        /// Determines if the LongPath feature toggle is enabled.
        /// This feature toggle is used for experimental long path support. It enables any functionality considered experimental.
        /// </summary>
        public const string LongPath = FeaturePrefix + "LongPath";

        /// <summary>
        /// Determines if the DefinableShortcuts feature toggle is enabled.
        /// </summary>
        public const string Shortcuts = FeaturePrefix + "Shortcuts";

        /// <summary>
        /// The static readonly fields are built once, when the class is first used. Each reads the
        /// same constant that its ExposeFeatureToggle attribute declares, so the cached value and
        /// the exposed toggle always share one name.
        /// </summary>
        private static readonly FeatureToggleValueCache _debugMenuSupport = CreateFeatureToggleValueCache(DebugMenu);

        /// <summary>
        /// Determines if the DebugMenu feature toggle is enabled.
        /// </summary>
        /// <returns><c>true</c> if the DebugMenu feature toggle is enabled, otherwise, <c>false</c></returns>
        public static bool IsDebugMenuEnabled => _debugMenuSupport.IsEnabled;

        /// <summary>
        /// The SaveLayout cache is keyed by the same constant that the attribute exposes.
        /// </summary>
        private static readonly FeatureToggleValueCache _saveLayoutSupport = CreateFeatureToggleValueCache(SaveLayout);

        /// <summary>
        /// Determines if the SaveLayout feature toggle is enabled.
        /// </summary>
        /// <returns><c>true</c> if the SaveLayout feature toggle is enabled, otherwise, <c>false</c></returns>
        public static bool IsSaveLayoutEnabled => _saveLayoutSupport.IsEnabled;

        /// <summary>
        /// The LongPath cache is keyed by the same constant that the attribute exposes.
        /// </summary>
        private static readonly FeatureToggleValueCache _longPathSupport = CreateFeatureToggleValueCache(LongPath);

        /// <summary>
        /// Determines if the LongPath feature toggle is enabled.
        /// This feature toggle is used for experimental long path support. It enables any functionality considered experimental.
        /// </summary>
        /// <returns><c>true</c> if the LongPath feature toggle is enabled, otherwise, <c>false</c></returns>
        public static bool IsLongPathSupportEnabled => _longPathSupport.IsEnabled;

        /// <summary>
        /// The Shortcuts cache is keyed by the same constant that the attribute exposes.
        /// </summary>
        private static readonly FeatureToggleValueCache _shortcutsSupport = CreateFeatureToggleValueCache(Shortcuts);

        /// <summary>
        /// Determines if the DefinableShortcuts feature toggle is enabled.
        /// </summary>
        /// <returns><c>true</c> if the DefinableShortcuts feature toggle is enabled, otherwise, <c>false</c></returns>
        public static bool IsShortcutsEnabled => _shortcutsSupport.IsEnabled;
    }
}
