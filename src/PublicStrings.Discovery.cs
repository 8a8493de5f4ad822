/*
 * Holds log prefixes for dependency discovery. Each ends with a space, so text appended directly
 * after it reads as a separate word.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    static partial class PublicStrings
    {
        #region Plugin resources
        
        public const string GettingDependencies = "Getting dependencies for: ";
        public const string IdentifiedDependency = "Identified dependency: ";
        #endregion
    }
}
