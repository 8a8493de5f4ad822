
/*
 * A distribution with no behaviour of its own beyond the base; its constructor assigns
 * SourceDistributions as the output directory.
 */
namespace NationalInstruments.PackageBuilder.Engine.Models
{
	public class SourceDistribution : Distribution, ISourceDistribution
	{
		public SourceDistribution(string name, ISolution solution, IFileSystemAccessor fileSystemAccessor, IPluginManager pluginManager, IPropertyValidator propertyValidator) : 
			base(name, solution, fileSystemAccessor, pluginManager, propertyValidator)
		{
			OutputDirectory = "SourceDistributions";
		}
	}
}
