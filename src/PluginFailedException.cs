using System;

namespace NationalInstruments.PackageBuilder.Engine
{
  /// <summary>
  /// Exceptions thrown when plugin initialization fails.
  /// </summary>
  [Serializable]
  public class PluginFailedException : Exception
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PluginFailedException"/> class.
    /// </summary>
    public PluginFailedException()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginFailedException"/> class.
    /// </summary>
    /// <param name="message">The exception message.</param>
    public PluginFailedException(string message)
      : base(message)
    {
      // Every exception built with a message sets this key to false in Data; the parameterless and
      // serialization constructors do not set it.
      Data[LogEntry.ExceptionIsAdditionalDetailKey] = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginFailedException"/> class.
    /// </summary>
    /// <param name="message">The exception message.</param>
    /// <param name="innerException">The exception to store in the InnerException property.</param>
    public PluginFailedException(string message, System.Exception innerException)
      : base(message, innerException)
    {
      Data[LogEntry.ExceptionIsAdditionalDetailKey] = false;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="PluginFailedException"/> class.
    /// </summary>
    /// <param name="info">Stores all the data needed to serialize or deserialize an object.</param>
    /// <param name="context">Describes the source and destination of a serialized stream.</param>
    protected PluginFailedException(
      System.Runtime.Serialization.SerializationInfo info,
      System.Runtime.Serialization.StreamingContext context)
      : base(info, context)
    {
    }
  }
}
