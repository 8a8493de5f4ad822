/*
 * Defines a serializable exception type with the standard constructor set and no data of its own
 * beyond a message and inner exception.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.PackageBuilder.Engine
{
    [Serializable]
    public class DiscoveryException : Exception
    {
        public DiscoveryException()
        {
        }

        public DiscoveryException(string message) : base(message)
        {
        }

        public DiscoveryException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// This is needed for the base class to restore the message and inner exception when
        /// deserializing.
        /// </summary>
        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        protected DiscoveryException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
