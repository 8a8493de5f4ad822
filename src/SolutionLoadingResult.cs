using System;
using System.Collections.Generic;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Outcome of <see cref="ISolutionProvider.TryLoadSolutionAsync"/>: the warnings raised while
    /// loading, or why the file could not be loaded.
    /// </summary>
    public class SolutionLoadingResult
    {
        public SolutionLoadingResult(IEnumerable<string> warnings)
        {
            Success = true;
            Warnings = warnings;
        }

        public SolutionLoadingResult(string failureMessage)
        {
            FailureMessage = failureMessage;
            Warnings = Array.Empty<string>();
        }

        public bool Success { get; }

        public IEnumerable<string> Warnings { get; }

        public string FailureMessage { get; }
    }
}
