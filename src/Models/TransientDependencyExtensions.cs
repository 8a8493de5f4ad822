
namespace NationalInstruments.PackageBuilder.Engine.Models
{
    /// <summary>
    /// Lookup helpers for trees of transient dependencies.
    /// </summary>
    public static class TransientDependencyExtensions
    {
        #region Static Methods

        /// <summary>
        /// Tries to find the selected transient dependency object that corresponds to the
        /// specified source path
        /// </summary>
        /// <param name="container">The transient dependency container.</param>
        /// <param name="sourcePath">The source path.</param>
        /// <param name="matchingTransientDependency">The matching transient dependency.</param>
        /// <returns>
        /// True if the matching transient dependency was found, false otherwise
        /// </returns>
        public static bool TryFindTransientDependencyFromSourcePath(
            this ITransientDependenciesContainer container, 
            string sourcePath,
            out ITransientDependency matchingTransientDependency)
        {
            // Nested dependencies are searched as well as direct ones, matching on PathEquals
            // rather than plain string equality. The first match wins, and null means none was
            // found.
            matchingTransientDependency = container
                .TransientDependencies
                .FirstOrDefaultInTree(x => x.TransientDependencies,
                    x => x.SourcePath.PathEquals(sourcePath));
            return matchingTransientDependency != null;
        }

        #endregion Static Methods
    }
}
