namespace NationalInstruments.PackageBuilder.Engine
{
    public static class PackageManagerConstants
    {
        /// <summary>
        /// This file will need to get written to the binary package before metadata is generated and signed (and optionally code signed).
        /// </summary>
        public static readonly string SuiteFileRelativePath = NiLongPath.Combine("bin", "suite.dat");
    }
}
