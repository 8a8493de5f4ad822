/*
 * Builds one configuration folder path, once, under the current user's local application data
 * folder.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine
{
    public static class ObnenoPaths
    {
        public static string ConfigurationDirectory { get; } = NiLongPath.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            "National Instruments",
            "NI Package Builder");
    }
}
