namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents the stage during which a command line invocation was submitted.
    /// </summary>
    public enum CommandLineInvocationStage
    {
        /// <summary>
        /// Before the solution is opened.
        /// </summary>
        PreOpen,

        /// <summary>
        /// During the opening of the solution. After the solution path is provided but before OBNENO exits.
        /// </summary>
        Open,

        /// <summary>
        /// While a command is being run and before the action (e.g. discover/analyze/build) commences.  This allows
        /// the Engine to perform some additional configuration before the command is actually invoked.
        /// </summary>
        PreAction,

        /// <summary>
        /// Raised during a Discover, Build, or Deploy command - but before it starts - to allow the user to
        /// configure specific options.
        /// </summary>
        UserInitiatedAction,

        /// <summary>
        /// Anytime after the command is executed.
        /// </summary>
        PostAction,

        /// <summary>
        /// When the solution is saved.
        /// </summary>
        Save,

        /// <summary>
        /// Anytime after the solution is saved.
        /// </summary>
        PostSave
    }
}
