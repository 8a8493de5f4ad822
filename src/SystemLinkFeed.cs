/*
 * A feed type with no behavior of its own beyond Feed, marked by the ISystemLinkFeed interface.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    public class SystemLinkFeed : Feed, ISystemLinkFeed
    {
        public SystemLinkFeed(string name, ISolution solution, IPropertyValidator propertyValidator) : base(name, solution, propertyValidator)
        {
        }
    }
}
