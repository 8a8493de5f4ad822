/*
 * Defines a sealed, serializable exception with only the standard message and inner-exception
 * constructors. The private serialization constructor lets the base class restore that state.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.PackageBuilder.Engine
{
    [Serializable]
    public sealed class HandledException : Exception
    {
        public HandledException()
        {
        }

        public HandledException(string message) : base(message)
        {
        }

        public HandledException(string message, Exception innerException) : base(message, innerException)
        {
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private HandledException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}
