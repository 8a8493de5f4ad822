/*
 * Text forms of booleans in package attributes: yes and no.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public static class PackageBoolValue
    {
        public const string True = "yes";
        public const string False = "no";
    }
}
