using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// An instance of a <see cref="IDeserializationResult{T}"/>.
    /// </summary>
    /// <typeparam name="T">The type of deserialized instance.</typeparam>
    internal class DeserializationResult<T> : IDeserializationResult<T>
    {
        /// <summary>
        /// Gets the deserialized instance.
        /// </summary>
        public T Result { get; }

        /// <summary>
        /// Gets the warnings associated with the deserialized result.
        /// </summary>
        public IEnumerable<string> Warnings { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeserializationResult{T}" /> class.
        /// </summary>
        /// <param name="result">The deserialized instance.</param>
        /// <param name="warnings">The warnings associated with the result.</param>
        public DeserializationResult(T result, IEnumerable<string> warnings)
        {
            // Both values are stored as given; null is not checked for either.
            Result = result;
            Warnings = warnings;
        }
    }
}
