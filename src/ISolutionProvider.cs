using System;
using System.ComponentModel;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Source of the current solution and the entry point for creating, loading, saving and closing
    /// it. Property changes, such as a new Solution, are raised through INotifyPropertyChanged.
    /// </summary>
    public interface ISolutionProvider : INotifyPropertyChanged
    {
        /// <summary>
        /// When false, the parameterless save has no location to write to and must ask the user for
        /// one.
        /// </summary>
        bool HasSaveLocation { get; }

        /// <summary>
        /// Provides the current solution.
        /// </summary>
        ISolution Solution { get; }

        /// <summary>
        /// Creates a new solution.
        /// </summary>
        /// <param name="quiet">Create the new solution without raising any user warning.</param>
        void NewSolution(bool quiet = false);

        /// <summary>
        /// Tries to load a solution from the specified file.
        /// </summary>
        /// <param name="filePath">The absolute path of the file to load.</param>
        /// <param name="skipClose">If true, this method skips closing the current solution if there was one. Use this when trying to open the current solution again.</param>
        /// <exception cref="ArgumentNullException"><paramref name="filePath"/> is null or white space.</exception>
        /// <exception cref="ArgumentException"><paramref name="filePath"/> is invalid (see <see cref="Path.GetInvalidPathChars"/>).</exception>
        /// <exception cref="FileNotFoundException">The file specified in <paramref name="filePath"/> was not found.</exception>
        Task<SolutionLoadingResult> TryLoadSolutionAsync(string filePath, bool skipClose = false);

        /// <summary>
        /// Tries to save the current solution.
        /// If the solution is not associated to any save location, this method will prompt the user to select a location.
        /// </summary>
        /// <param name="saveLocation">If the solution is saved at an existing location, this will be set with the current save location, otherwise it will be set to the location on which the solution was saved.</param>
        /// <param name="failureMessage">Contains an error message when saving fails.</param>
        /// <returns>
        /// True if the solution was saved without any error.
        /// False if the solution was canceled.
        /// An exception is thrown if the solution could not be saved.
        /// </returns>
        /// <exception cref="InvalidOperationException">There is no active solution.</exception>
        /// <exception cref="Exception">The solution could not be saved. See inner exception for details.</exception>
        bool TrySaveSolution(out string saveLocation, out string failureMessage);

        /// <summary>
        /// Tries to save solution at the specified location.
        /// </summary>
        /// <param name="filePath">The path of the file to save the solution to.</param>
        /// <param name="failureMessage">Contains an error message when saving fails.</param>
        /// <returns>True if the solution was saved without error, false otherwise.</returns>
        bool TrySaveSolution(string filePath, out string failureMessage);

        /// <summary>
        /// Closes the current solution.
        /// </summary>
        void CloseSolution();

        /// <summary>
        /// Gets a path relative to the path where the current solution file is located.
        /// </summary>
        /// <remarks>
        /// Solution paths are relative to the Migration folder where a solution is located. This method provides a way to get the right relative path to a specific item in a solution.
        /// </remarks>
        /// <exception cref="InvalidOperationException">There is no active solution.</exception>
        string GetRelativePathToSolution(string absolutePath);
    }
}
