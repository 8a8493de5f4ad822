using System;
using System.Collections.Generic;
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
	/// <summary>
	/// An interface that defines the basic operations of Analyzers.
	/// The source item analyzer is for analyzing all source items associated with a solution model.
	/// The distribution analyzer is for analyzing all distributions of a solution, whereas the deserialized analyzer can analyze individual deserialized items.
	/// </summary>
	/// <typeparam name="T">
	/// The type of item to analyze.
	/// </typeparam>
	public interface IAnalyzer<T>
	{
        /// <summary>
        /// Analyzes the specified item
        /// </summary>
        /// <param name="model">Item to analyze</param>
        void Analyze(T model, CancellationToken token);

        /// <summary>
        /// Takes a factory rather than a list so the rules can be fetched when they are needed.
        /// Call it before Analyze.
        /// </summary>
        void Initialize(Func<IEnumerable<IAnalysisRule<T>>> getAnalysisRules);
    }
}
