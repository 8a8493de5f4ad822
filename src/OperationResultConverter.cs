/*
 * Maps an operation result to its display word: Canceled, Failure and Success each get a
 * PublicStrings label, and any other value gets an empty string.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static class OperationResultConverter
    {
        public static string GetResult(OperationResult status)
        {
            switch (status)
            {
                case OperationResult.Canceled:
                    return PublicStrings.Canceled;
                case OperationResult.Failure:
                    return PublicStrings.Failed;
                case OperationResult.Success:
                    return PublicStrings.Succeeded;
                default:
                    return string.Empty;
            }
        }
    }
}
