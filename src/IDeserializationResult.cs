using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Interface which abstract the deserialization result. It provides an abstract way to implement specific implementation that saves
    /// any usefull information from the deserialization operation.
    /// The type itseft is generic to avoid a stupid boxing/unboxing gymnastic at the Mapping service level.
    /// </summary>
    /// <typeparam name="T">Abstract the Dto of the root tag</typeparam>
    public interface IDeserializationResult<out T>
    {
        /// <summary>
        /// Result of actual cast of the deserialization result.
        /// It has to be a share pointer to avoid crazy copy constructor implementation.
        /// T is covariant, so a result of a derived type can be used where a base type is expected.
        /// </summary>
        T Result { get; }

        /// <summary>
        /// Contains a set of string warning issued at deserialization time.
        /// By default plugin can provide a list of warning that will be added to this list at deserialization time.
        /// </summary>
        IEnumerable<string> Warnings { get; }
    }
}
