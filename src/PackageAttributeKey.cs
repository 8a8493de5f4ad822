namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Contains the keys for attributes
    /// </summary>
    public static class PackageAttributeKey
    {
        /// <summary>
        /// The package name.
        /// </summary>
        public const string NAME = "Package";

        /// <summary>
        /// The package version.
        /// </summary>
        public const string VERSION = "Version";

        /// <summary>
        /// The package architecture.
        /// </summary>
        public const string ARCHITECTURE = "Architecture";

        /// <summary>
        /// The maintainer section in the IPKG plugin control file. 
        /// </summary>
        public const string MAINTAINER = "Maintainer";

        /// <summary>
        /// The homepage in the IPKG plugin control file.
        /// </summary>
        public const string HOMEPAGE = "Homepage";

        /// <summary>
        /// The user visibility for this package.
        /// </summary>
        public const string USER_VISIBLE = "UserVisible";

        /// <summary>
        /// The section for this package, corresponds to the four main buckets in the package manager.
        /// </summary>
        public const string SECTION = "Section";

        /// <summary>
        /// The description.
        /// </summary>
        public const string DESCRIPTION = "Description";

        /// <summary>
        /// Used to track build dependencies and versions for package builds. 
        /// </summary>
        public const string BUILT_USING = "Built-Using";
    
        /// <summary>
        /// States whether this package is visible or not within the PM GUI.
        /// </summary>
        public const string VISIBLE_FOR_DEPLOYMENT = "VisibleForDeployment";

        /// <summary>
        /// The display name of the package in the PM GUI.
        /// </summary>
        public const string DISPLAY_NAME = "XB-DisplayName";

        /// <summary>
        /// The plug-in used by this package.
        /// </summary>
        public const string PLUGIN = "XB-Plugin";

        /// <summary>
        /// If this package is a runtime type.
        /// </summary>
        public const string RUNTIME = "XB-VisibleForRuntimeDeployment";

        /// <summary>
        /// If this package is a store product.
        /// </summary>
        public const string STORE_PRODUCT = "XB-StoreProduct";
    }
}
