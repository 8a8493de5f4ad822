/*
 * Defines an exception that carries a MessageMetadata, optional log details and optional format
 * arguments. Its Message is built from the metadata text filled in with those arguments. For the
 * standard serialization path, GetObjectData stores the three extra values under their property
 * names and the private constructor reads them back under the same names.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Security.Permissions;

namespace NationalInstruments.PackageBuilder.Engine
{
    [Serializable]
    public sealed class DetailedException : Exception
    {
        public ILogDetails LogDetails { get; }

        public MessageMetadata MessageMetadata { get; }

        private object[] LogMessageParameters { get; }

        /// <summary>
        /// Formatting happens only when arguments were given and the list is non-empty; otherwise
        /// base.Message is used, which for the metadata constructor is the raw metadata text and
        /// for the string constructors is the given message.
        /// </summary>
        public override string Message => LogMessageParameters != null && LogMessageParameters.Any()
            ? MessageMetadata.Message.FormatUserText(LogMessageParameters)
            : base.Message;

        public DetailedException()
        {
        }

        public DetailedException(string message) : base(message)
        {
        }

        public DetailedException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// The base message is the unformatted metadata text, so a null messageMetadata throws here
        /// before any field is set.
        /// </summary>
        public DetailedException(MessageMetadata messageMetadata, ILogDetails logDetails = null, object[] logMessageParameters = null, Exception innerException = null)
            : base(messageMetadata.Message, innerException)
        {
            MessageMetadata = messageMetadata;
            LogDetails = logDetails;
            LogMessageParameters = logMessageParameters;
        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        private DetailedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
            MessageMetadata = (MessageMetadata) info.GetValue(nameof(MessageMetadata), typeof(MessageMetadata));
            // The stored value is cast to the concrete LogDetails class on the way back in.
            LogDetails = (LogDetails)info.GetValue(nameof(LogDetails), typeof(LogDetails));
            LogMessageParameters = (object[])info.GetValue(nameof(LogMessageParameters), typeof(object[]));

        }

        [SecurityPermission(SecurityAction.Demand, SerializationFormatter = true)]
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            if (info == null)
            {
                throw new ArgumentNullException(nameof(info));
            }

            // These names must stay in step with the ones read in the private constructor above,
            // or deserialization will not find the values.
            info.AddValue(nameof(MessageMetadata), MessageMetadata);
            info.AddValue(nameof(LogDetails), LogDetails);
            info.AddValue(nameof(LogMessageParameters), LogMessageParameters);

            // The base call adds the standard exception fields, such as the message and inner
            // exception.
            base.GetObjectData(info, context);
        }
    }
}
