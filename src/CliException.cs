using System;
using System.Runtime.Serialization;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Errors raised by the command line interface.
    /// </summary>
    [Serializable]
    public sealed class CliException : Exception
    {
        public CliException()
        {
        }

        public CliException(string message) : base(message)
        {
        }

        /// <summary>
        /// A call with only a message binds to the one-parameter constructor, not this one.
        /// </summary>
        public CliException(string message, Exception ex = null) : base(message, ex)
        {
        }

        // A constructor is needed for serialization when an
        // exception propagates from a remoting server to the client. 
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]
        private CliException(SerializationInfo info,
            StreamingContext context) : base(info, context)
        {
        }
    }
}
