using NationalInstruments.PackageManagement.Core;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// This interface is an abstraction of running operation through the package manager core API
    /// </summary>
    public interface IPackageManagerSession
    {
        /// <summary>
        /// Using this method will invoke the package manager synchronously on the package manager queue tread.
        /// </summary>
        void Enqueue(Action<PackageManager> operation, CancellationToken token);

        /// <summary>
        /// Using this method will invoke the package manager synchronously on the package manager queue tread.
        /// With a lamda you can describe the call on the Package manager and return the result in the queue thread.
        /// </summary>
        T Enqueue<T>(Func<PackageManager, T> operation, CancellationToken token);

        /// <summary>
        /// This method forward call to the underlying package manager API.
        /// You can invoke a package manager call sinchronously on the queue thread.
        /// The entry point take an action to forward the call.
        /// </summary>
        Task EnqueueAsync(Func<PackageManager, Task> operation, CancellationToken token);

        /// <summary>
        /// This method forward call to the underlying package manager API.
        /// You can invoke a package manager call sinchronously on the queue thread.
        /// The entry point take an action to forward the call.
        /// </summary>
        Task<T> EnqueueAsync<T>(Func<PackageManager, Task<T>> operation, CancellationToken token);
    }
}
