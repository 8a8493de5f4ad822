// Stands in for the shared framework's NationalInstruments.Core: Disposable, Verifier, QueryResult<T>.
using System;
using System.Collections;
using System.Collections.Generic;

namespace NationalInstruments.Core
{
    /// <summary>
    /// Base for disposable classes: DisposeManagedResources runs once, on the first Dispose.
    /// </summary>
    public abstract class Disposable : IDisposable
    {
        private bool _disposed;

        public void Dispose()
        {
            if (!_disposed)
            {
                _disposed = true;
                DisposeManagedResources();
            }
        }

        protected virtual void DisposeManagedResources()
        {
        }
    }

    public static class Verifier
    {
        public static void VerifyArgumentIsNotNull(object argument, string name)
        {
            if (argument == null)
            {
                throw new ArgumentNullException(name);
            }
        }
    }

    /// <summary>
    /// The answer to a service query: the service, or nothing when it is null.
    /// </summary>
    public class QueryResult<T> : IEnumerable<T>
        where T : class
    {
        private readonly T _value;

        public QueryResult(T value)
        {
            _value = value;
        }

        public IEnumerator<T> GetEnumerator()
        {
            if (_value != null)
            {
                yield return _value;
            }
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
