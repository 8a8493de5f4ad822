/*
 * Distribution whose only addition to its base is a default output directory, assigned in the
 * constructor after the base constructor has run, so it overrides any value the base set.
 */
using NationalInstruments.PackageBuilder.Contracts;

namespace NationalInstruments.PackageBuilder.Engine
{
    public class SourceDistribution : Distribution, ISourceDistribution
    {
        public SourceDistribution(string name, ISolution solution, IFileSystemAccessor fileSystemAccessor, IPluginService pluginService, IPropertyValidator propertyValidator) 
            : base(name, solution, fileSystemAccessor, pluginService, propertyValidator)
        {
            // Set the default output directory to SourceDistributions
            OutputDirectory = "SourceDistributions";
        }
    }
}
