/*
 * Holds the text used for true and false package values: yes and no.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public static class PackageBoolValue
    {
        public const string TRUE = "yes";
        public const string FALSE = "no";
    }
}
