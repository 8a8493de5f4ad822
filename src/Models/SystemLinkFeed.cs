/*
 * A Feed subtype for a SystemLink feed that adds no members and passes every constructor argument
 * to Feed.
 */
using System.Collections.Generic;
using NationalInstruments.PackageManagement.Core;

namespace NationalInstruments.PackageBuilder.Engine.Models
{
    public class SystemLinkFeed : Feed, ISystemLinkFeed
    {
        public SystemLinkFeed(string name, ISolution solution, IPropertyValidator propertyValidator, IEqualityComparer<IProduct> productComparer) 
            : base(name, solution, propertyValidator, productComparer)
        {
        }
    }
}
