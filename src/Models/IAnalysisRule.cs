namespace NationalInstruments.PackageBuilder.Engine.Models
{
    using System.Collections.Generic;
    using System.Threading;

    /// <summary>
    /// Anaylsis rule(s) execute on the passed in item and generate IAnalysisReport objects in a collection.
    /// </summary>
    /// <typeparam name="T">The type of the item to execute against.</typeparam>
    public interface IAnalysisRule<T>
    {
        /// <summary>
        /// Return an empty sequence when nothing is found, and honour the token between checks.
        /// </summary>
        IEnumerable<IAnalysisReport<T>> Execute(T item, CancellationToken token);
    }
}
