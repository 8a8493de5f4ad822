namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Gives the display text of an operation.
    /// </summary>
    public static class OperationConverter
    {
        public static string GetOperation(Operation operation)
        {
            switch (operation)
            {
                case Operation.Discover:
                    return "Discover";
                case Operation.Analyze:
                    return "Analyze";
                case Operation.Clean:
                    return "Clean";
                case Operation.Stage:
                    return "Stage";
                case Operation.Pack:
                    return "Pack";
                // Build and Deploy have user-facing names that differ from the enum names.
                case Operation.Build:
                    return "Build Packages";
                case Operation.Deploy:
                    return "Build Installers & Repositories";
                // Values not listed give an empty string instead of throwing.
                default:
                    return string.Empty;
            }
        }
    }
}
