using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// State used to keep track of a metric ton of stuff during a single user-initiated action
    /// </summary>
    public interface IBuildState
    {
        /// <summary>
        /// Records the outcome of one operation on one build target within the current action.
        /// </summary>
        void RecordOperationResult(OperationResult status, Operation operation, IBuildableBase buildTarget);

        /// <summary>
        /// Starts a new action. Results recorded after this belong to it.
        /// </summary>
        void RecordActionStart(UserInitiatedAction userInitiatedAction);

        /// <summary>
        /// Closes the current action and reduces the recorded results to one exit code.
        /// </summary>
        ExitCode RecordActionEnd();
    }
}
