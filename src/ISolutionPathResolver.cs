using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Clear class responsible for the finding of the solution file path, for either the newly created solution, or
    /// the path of the xml that existed on disk and loaded into the program.
    /// </summary>
    public interface ISolutionPathResolver
    {
        /// <summary>
        /// Utility function that resolves a relative file path to the file path of the active solution,
        /// if the solution file is not yet saved, we return an empty string.
        /// </summary>
        string ResolveRelativeToSolution(string path);
    }
}
