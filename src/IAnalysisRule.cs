/*
 * The non-generic marker lets rules of mixed item types share one collection; the generic form
 * checks one item and returns a report.
 */
using System.Threading;

namespace NationalInstruments.PackageBuilder.Engine
{
    public interface IAnalysisRule
    {
    }

    public interface IAnalysisRule<in T> : IAnalysisRule
    {        
        IAnalysisReport Execute(T item, CancellationToken token);
    }
}
