/*
 * Resolves a path against the folder of the current solution's saved file, returning empty and
 * rooted paths unchanged.
 */
namespace NationalInstruments.PackageBuilder.Engine
{
    /// <inheritdoc />
    public class SolutionPathResolver : ISolutionPathResolver
    {
        private readonly ISolutionProvider _solutionProvider;

        public SolutionPathResolver(ISolutionProvider solutionProvider)
        {
            _solutionProvider = solutionProvider;
        }

        public string ResolveRelativeToSolution(string path)
        {
            if (string.IsNullOrEmpty(path) || NiLongPath.IsPathRooted(path))
            {
                return path;
            }

            var saveLocation = _solutionProvider.Solution?.SaveLocation;
            // With no solution, or one never saved, there is no folder to resolve against, so the
            // result is an empty string.
            return string.IsNullOrEmpty(saveLocation)
                ? string.Empty
                : NiLongPath.GetDirectoryName(saveLocation).GetAbsolutePathFor(path);
        }
    }
}
