/*
 * An immutable record of one problem: its severity, its description and the distribution it
 * concerns, all set once in the constructor.
 */
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class Error
    {
        public ErrorSeverity Severity { get; }
        public string Description { get; }
        public IDistribution Distribution { get; }

        public Error(ErrorSeverity severity, string description, IDistribution distribution)
        {
            Severity = severity;
            Description = description;
            Distribution = distribution;
        }
    }
}
