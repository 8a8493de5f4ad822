/*
 * String constants shared across the engine: plugin and product names, bitness labels, a seconds
 * format string and a failed-plugin name; for example, string.Format(FormatStringSeconds, 3) gives
 * "3 s".
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static class SharedEngineStrings
    {
        public const string TestStandPluginName = "TestStand Support";
        public const string TestStandProductName = "TestStand";

        #region Bit Architectures

        public const string Bit64 = "64-bit";
        public const string Bit32 = "32-bit";

        #endregion Bit Architectures

        /// <summary>
        /// Format string used for outputting a time in seconds.
        /// </summary>
        public const string FormatStringSeconds = "{0} s";
        public const string FailedPluginName = "Failed Product Support";
    }
}
