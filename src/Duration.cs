namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Indicates whether a duration of an operation was "stateful", i.e. the operation's results depend on state that was left over from prior executions.
    /// Transient durations are more useful than stateful for statistics that capture performance, while
    /// stateful durations may be more useful when evaluating end-user experience.
    /// </summary>
    public enum Duration
    {
        /// <summary>
        /// Operation results were stateful. The duration of the operation may capture tooling overhead on top of the
        /// duration it takes to actually run the user-intended operation.
        /// </summary>
        Stateful,

        /// <summary>
        /// Operation results were transient. The duration of the operation is more likely to only capture the actual
        /// execution of the user-intended operation (excluding any overhead executing other required operations).
        /// </summary>
        Transient,
    }
}
