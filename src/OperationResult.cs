namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Indicates the result of the latest user-initiated operation (such as Discover, Clean or Build).
    /// </summary>
    public enum OperationResult
    {
        /// <summary>
        /// The operation completed successfully, though may have included warnings.
        /// </summary>
        Success,

        /// <summary>
        /// The operation failed, and was unable to fully complete. See errors for additional information.
        /// </summary>
        Failure,

        /// <summary>
        /// The operation was canceled, by an explicit user request. 
        /// </summary>
        Canceled
    }
}
