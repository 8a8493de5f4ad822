/*
 * A sealed exception that takes a message and an optional inner exception, tagged with the empty
 * ILogException marker interface.
 */
using System;

namespace NationalInstruments.PackageBuilder.Engine {
	public sealed class LogException : Exception, ILogException {
		public LogException (string message, Exception ex = null) : base(message, ex) {
		}
	}

	public interface ILogException {
	}
}
