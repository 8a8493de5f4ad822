/*
 * A feed kind that implements ILocalFeed, so Feed accepts LocalFeedProduct entries for it; its
 * constructor assigns LocalRepositories as the output directory.
 */
using System.Collections.Generic;
namespace NationalInstruments.PackageBuilder.Engine.Models
{
	public class LocalFeed : Feed, ILocalFeed
	{
		public LocalFeed(string name, ISolution solution, IPropertyValidator propertyValidator,
			IEqualityComparer<IProduct> productComparer) : base(name, solution, propertyValidator, productComparer)
		{
			OutputDirectory = "LocalRepositories";
		}
	}
}
