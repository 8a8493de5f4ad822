/*
 * Holds the single current solution and runs its new, load, save and close steps. Each change of
 * Solution also announces HasSaveLocation, which derives from it. New and load close the previous
 * solution first. Load starts the solution log and close stops it when the solution has a save
 * location.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Holds the one current solution. The solution log is open from a file's load until the
    /// solution is closed.
    /// </summary>
    public class SolutionProvider : NotifyPropertyChanged, ISolutionProvider
    {
        private readonly Func<string, ISolution> _solutionFactory;
        private readonly ISolutionXmlSerializationService _serializationService;
        private readonly ILogger _logger;
        private ISolution _solution;

        public SolutionProvider(
            Func<string, ISolution> solutionFactory,
            ISolutionXmlSerializationService serializationService,
            ILogger logger)
        {
            _solutionFactory = solutionFactory;
            _serializationService = serializationService;
            _logger = logger;
        }

        public bool HasSaveLocation => !string.IsNullOrEmpty(Solution?.SaveLocation);

        public ISolution Solution
        {
            get => _solution;
            private set
            {
                // HasSaveLocation is announced only when the stored solution actually changes.
                if (SetProperty(ref _solution, value))
                {
                    OnPropertyChanged(nameof(HasSaveLocation));
                }
            }
        }

        public void NewSolution(bool quiet = false)
        {
            // The previous solution is closed, with its log stopped, before the new one is
            // created; a new solution has no save location and no log is started for it.
            CloseSolution();
            Solution = _solutionFactory(PublicStrings.NewSolutionName);
            if (!quiet)
            {
                _logger.Info(PublicStrings.NewSolutionCreated.FormatUserText(Solution.Name));
            }
        }

        public async Task<SolutionLoadingResult> TryLoadSolutionAsync(string filePath, bool skipClose = false)
        {
            // These checks throw before anything is closed, so a bad path leaves the current
            // solution open.
            if (string.IsNullOrWhiteSpace(filePath))
            {
                throw new ArgumentNullException(nameof(filePath));
            }
            if (filePath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                throw new ArgumentException(null, nameof(filePath));
            }
            if (!NiLongPathFile.Exists(filePath))
            {
                throw new FileNotFoundException("The solution file was not found: " + filePath, filePath);
            }

            if (!skipClose)
            {
                // Closing happens before deserializing, so when the file then fails to load no
                // solution is left open.
                CloseSolution();
            }

            IDeserializationResult<ISolution> result;
            try
            {
                result = await _serializationService.DeserializeAsync(filePath);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex) || ex is SerializationException)
            {
                // Read and format failures come back as a failed result instead of being thrown,
                // preferring the inner exception's message.
                return new SolutionLoadingResult((ex.InnerException ?? ex).Message);
            }

            Solution = result.Result;
            // Reopening the current solution keeps the log that is already open.
            if (!skipClose)
            {
                _logger.StartSolutionLogging(filePath, Solution.Name);
            }
            _logger.Info(PublicStrings.SolutionOpened.FormatUserText(filePath));
            return new SolutionLoadingResult(result.Warnings);
        }

        /// <summary>
        /// Returns false, with no saveLocation, when the solution has never been saved: the
        /// caller must ask for a location and use the other overload.
        /// </summary>
        public bool TrySaveSolution(out string saveLocation, out string failureMessage)
        {
            ThrowIfNoSolution();
            saveLocation = Solution.SaveLocation;
            failureMessage = null;
            return HasSaveLocation && TrySaveSolution(saveLocation, out failureMessage);
        }

        public bool TrySaveSolution(string filePath, out string failureMessage)
        {
            ThrowIfNoSolution();
            // Set first: the mapping writes paths relative to the save location.
            var previousSaveLocation = Solution.SaveLocation;
            Solution.SaveLocation = filePath;
            try
            {
                _serializationService.Serialize(Solution, filePath);
            }
            catch (Exception ex) when (ExceptionFilter.IO(ex) || ExceptionFilter.PluginSave(ex))
            {
                // The earlier location is restored so the solution does not point at a file that
                // was not written.
                Solution.SaveLocation = previousSaveLocation;
                failureMessage = (ex.InnerException ?? ex).Message;
                return false;
            }

            // Raised here because only the solution's SaveLocation changed, not the Solution
            // reference, so the setter did not announce it.
            OnPropertyChanged(nameof(HasSaveLocation));
            _logger.Info(PublicStrings.SolutionSaved.FormatUserText(filePath));
            failureMessage = null;
            return true;
        }

        public void CloseSolution()
        {
            if (Solution == null)
            {
                return;
            }

            // Logged first so the closing line still reaches the solution log.
            _logger.Info(PublicStrings.SolutionClosed.FormatUserText(Solution.Name));
            // The solution log is stopped only for a solution that has a save location.
            if (HasSaveLocation)
            {
                _logger.StopSolutionLogging();
            }
            // Clearing Solution announces both Solution and HasSaveLocation.
            Solution = null;
        }

        public string GetRelativePathToSolution(string absolutePath)
        {
            ThrowIfNoSolution();
            // An unsaved solution has no folder, so the path stays absolute.
            return HasSaveLocation
                ? NiLongPath.GetDirectoryName(Solution.SaveLocation).MakeRelativePathTo(absolutePath)
                : absolutePath;
        }

        /// <summary>
        /// Guards the members that need an open solution with InvalidOperationException.
        /// </summary>
        private void ThrowIfNoSolution()
        {
            if (Solution == null)
            {
                throw new InvalidOperationException(PublicStrings.NoSolutionOpen);
            }
        }
    }
}
