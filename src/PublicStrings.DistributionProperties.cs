/*
 * Holds the shortcut file extension, including its leading period.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static partial class PublicStrings
    {
        #region Distributions
        public const string ShortcutExtension = ".lnk";
        #endregion
    }
}
