using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// A buildable model item
    /// </summary>
    public abstract class BuildableBase : ModelBase, IBuildableBase
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="propertyValidator">contains the behavior required to validate and explain properties on this model item</param>
        protected BuildableBase(IPropertyValidator propertyValidator) : base(propertyValidator)
        {
        }
    }
}
