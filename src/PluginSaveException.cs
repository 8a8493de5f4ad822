using NationalInstruments.PackageManagement.Deployment;
using System;
using System.Runtime.Serialization;
namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Occurs when a plugin the application provided cannot save it's data.
    /// </summary>
    [Serializable]
    public class PluginSaveException : Exception
    {
        /// <summary>
        /// Creates a new PluginSaveException.
        /// </summary>
        public PluginSaveException() : base()
        {
        }

        /// <summary>
        /// Creates a new PluginSaveException.
        /// </summary>
        /// <param name="message">The exception message.</param>
        public PluginSaveException(string message) : base(message)
        {
        }

        /// <summary>
        /// Creates a new PluginSaveException.
        /// </summary>
        /// <param name="message">The exception message.</param>
        /// <param name="innerException">The exception that caused the current exception.</param>
        public PluginSaveException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates a new PluginSaveException.
        /// </summary>
        /// <param name="info">The serialization info.</param>
        /// <param name="context">The streaming context.</param>
        protected PluginSaveException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
