/*
 * Turns an Operation value into its user-facing label from PublicStrings; Build shares the
 * BuildPackages label, and any value not listed gets an empty string instead of an error.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static class OperationConverter
    {
        public static string GetOperation(Operation operation)
        {
            switch (operation)
            {
                case Operation.Discover:
                    return PublicStrings.Discover;
                case Operation.Analyze:
                    return PublicStrings.Analyze;
                case Operation.Clean:
                    return PublicStrings.Clean;
                case Operation.Stage:
                    return PublicStrings.Stage;
                case Operation.Pack:
                    return PublicStrings.Pack;
                case Operation.Build:
                    return PublicStrings.BuildPackages;
                case Operation.Deploy:
                    return PublicStrings.Deploy;
                // Values outside the listed cases, including numbers cast to Operation, fall
                // through to an empty label.
                default:
                    return string.Empty;
            }
        }
    }
}
