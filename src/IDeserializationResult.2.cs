using System.Collections.Generic;

/// <summary>
/// Holds a deserialized result and any warnings raised while producing it
/// </summary>
public interface IDeserializationResult<out T>
{
    /// <summary>
    /// T is covariant, so a result of a derived type can be used where a base type is expected.
    /// </summary>
    T Result { get; }
    IEnumerable<string> Warnings { get; }

}
