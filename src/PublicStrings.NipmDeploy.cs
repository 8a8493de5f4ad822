/*
 * Holds the text used when reporting package manager deployment errors: a prefix, a pointer to the
 * log folder and a closing notice.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region NIPM Deployment Exceptions

        public const string Nipm = "NI Package Manager: ";
        /// <summary>
        /// The doubled backslashes are escapes, so the displayed path has single backslashes.
        /// </summary>
        public const string NipmMoreInformation = "For more error details, refer to NI Package Manager log files located in the %LocalAppData%\\National Instruments\\NI Package Manager\\Logs directory.";
        public const string ApplicationWillClose = "This application will now close.";

        #endregion
    }
}
