/*
 * Holds a per-user configuration directory under the local application data folder, computed once
 * by the static initializer.
 */
using System;
using System.IO;

namespace NationalInstruments.PackageBuilder.Engine.Utilities
{
    // Centralizes well-known directory paths
    public static class ObnenoPaths
    {
        public static string ConfigurationDirectory { get; } =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "National Instruments", "NI Package Builder");
    }
}
