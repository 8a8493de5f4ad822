using System.Collections.Generic;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine.Services
{
    using NationalInstruments.PackageBuilder.Engine.Models;
    using System;

    /// <summary>
    /// Analyzes a given model (of type T).
    /// </summary>
    /// <typeparam name="T">Model type.</typeparam>
    public interface IAnalyzer<T>
    {
        /// <summary>
        /// Analyzes the given model of type T with the token.
        /// </summary>
        /// <param name="model">
        /// The model to analyze.
        /// </param>
        /// <param name="token">
        /// The token for cancellation, thread-safeness, and exceptionless termination.
        /// </param>
        void Analyze(T model, CancellationToken token);

        /// <summary>
        /// Initializes the analyzer with a callback function to get the analysis rules.
        /// </summary>
        /// <param name="getAnalysisRules">
        /// The callback function to use to get the IAnalysisRules classes
        /// </param>
        void Initialize(Func<IEnumerable<IAnalysisRule<T>>> getAnalysisRules);
    }
}
