namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Fluent builder for turning log details into text. Call SetLogDetails before Build, and
    /// SetShowAdditionalDetails only if needed.
    /// </summary>
    public interface ILogDetailsStringBuilder
    {		
        /// <summary>
        /// Provides the object that is being `stringified`.  This is a required step before building.
        /// </summary>
        /// <param name="logDetails"></param>
        ILogDetailsStringBuilder SetLogDetails(ILogDetails logDetails);

        /// <summary>
        /// Indicates whether or not the `stringification` should include any <see cref="ILogDetailData"/> objects that are marked as `AdditionalDetails` during the process.
        /// </summary>
        ILogDetailsStringBuilder SetShowAdditionalDetails(bool showAdditionalDetails);

        /// <summary>
        /// Generates the final string from the previous steps and the provided log details.
        /// </summary>
        /// <returns>String collection of log details</returns>
        string Build();
    }
}
