using AutoMapper;
using NationalInstruments.Core;
using NationalInstruments.PackageBuilder.Engine.Models;
using NationalInstruments.PackageManagement.Core;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Threading.Tasks;

namespace NationalInstruments.PackageBuilder.Engine
{
    /// <summary>
    /// Represents NI Package manager session.
    /// </summary>
    public sealed class PackageManagerSession : IPackageManagerSession
    {
        /// <summary>
        /// Created on first use, so the package manager object exists only once an operation or
        /// disposal needs it.
        /// </summary>
        private readonly Lazy<PackageManager> _lazyPackageManager = new Lazy<PackageManager>(() =>
        {
            return new PackageManager();
        });
        /// <summary>
        /// Lets a single operation at a time use the package manager, for both the synchronous and
        /// asynchronous paths.
        /// </summary>
        private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
        /// <summary>
        /// Static, so the counter of every instance is guarded by the same lock.
        /// </summary>
        private static readonly object _operationsLock = new object();
        /// <summary>
        /// Number of operations started but not finished; the session is open while it is above
        /// zero.
        /// </summary>
        private int _operationsCounter;
        private bool _disposed;

        /// <summary>
        /// Enqueues an operation which modifies NIPackageManager state.
        /// </summary>
        /// <param name="operation">The operation to be executed inside NI package manager session.</param>
        /// <param name="token">The cancellation token.</param>
        /// <exception cref="NationalInstruments.PackageManagement.Core.NIPkgException"/>
        public void Enqueue(Action<PackageManager> operation, CancellationToken token)
        {
            try
            {
                // Opens the session before waiting on the semaphore, so queued operations keep it
                // open and it is not closed between them.
                OperationStart();

                try
                {
                    // If this wait throws, the finally still releases the semaphore without having
                    // taken it.
                    _semaphore.Wait();

                    // Checked only after the wait, so a cancelled caller may first wait behind the
                    // operations queued ahead of it, and then never runs.
                    token.ThrowIfCancellationRequested();

                    operation(_lazyPackageManager.Value);
                }
                finally
                {
                    _semaphore.Release();
                }
            }
            finally
            {
                // Runs even when start-up threw, as the counter was raised before the session was
                // started.
                OperationEnd();
            }
        }

        /// <summary>
        /// Enqueues an operation which retrieves information about NIPackageManager state.
        /// </summary>
        /// <typeparam name="T">Function return type.</typeparam>
        /// <param name="operation">The operation to be executed inside NI package manager session.</param>
        /// <param name="token">The cancellation token</param>
        /// <returns>Value returned from operation</returns>
        /// <exception cref="NationalInstruments.PackageManagement.Core.NIPkgException"/>
        public T Enqueue<T>(Func<PackageManager, T> operation, CancellationToken token)
        {
            try
            {
                OperationStart();

                try
                {
                    _semaphore.Wait();

                    token.ThrowIfCancellationRequested();

                    return operation(_lazyPackageManager.Value);
                }
                finally
                {
                    _semaphore.Release();
                }
            }
            finally
            {
                OperationEnd();
            }
        }

        /// <summary>
        /// Enqueues an operation asynchronously which modifies NIPackageManager state.
        /// </summary>
        /// <param name="operation">The operation to be executed inside NI package manager session.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Task representing an asynchronous operation.</returns>
        /// <exception cref="NationalInstruments.PackageManagement.Core.NIPkgException"/>
        public async Task EnqueueAsync(Func<PackageManager, Task> operation, CancellationToken token)
        {
            try
            {
                OperationStart();

                try
                {
                    await _semaphore.WaitAsync();

                    token.ThrowIfCancellationRequested();

                    await operation(_lazyPackageManager.Value);
                }
                finally
                {
                    _semaphore.Release();
                }
            }
            finally
            {
                OperationEnd();
            }
        }

        /// <summary>
        /// Enqueues an operation asynchronously which retrieves information about NIPackageManager state.
        /// </summary>
        /// <typeparam name="T">Function return type</typeparam>
        /// <param name="operation">The operation to be executed inside NI package manager session.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns>Task representing an asynchronous operation.</returns>
        /// <exception cref="NationalInstruments.PackageManagement.Core.NIPkgException"/>
        public async Task<T> EnqueueAsync<T>(Func<PackageManager, Task<T>> operation, CancellationToken token)
        {
            try
            {
                OperationStart();

                try
                {
                    await _semaphore.WaitAsync();

                    token.ThrowIfCancellationRequested();

                    return await operation(_lazyPackageManager.Value);
                }
                finally
                {
                    _semaphore.Release();
                }
            }
            finally
            {
                OperationEnd();
            }
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        ~PackageManagerSession()
        {
            Dispose(false);
        }

        /// <summary>
        /// Releases resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void OperationStart()
        {
            lock (_operationsLock)
            {
                // Only the first concurrent operation initializes the session; later ones reuse
                // it.
                if (_operationsCounter++ == 0)
                {
                    // If this throws, the counter stays raised; the caller's OperationEnd then
                    // lowers it and ends the session.
                    StartSession();
                }
            }
        }

        private void OperationEnd()
        {
            lock (_operationsLock)
            {
                // The last operation out closes the session, so a new operation later starts a
                // fresh one.
                if (--_operationsCounter == 0)
                {
                    EndSession();
                }
            }
        }

        private void StartSession()
        {
            PackageManager packageManager = _lazyPackageManager.Value;

            // Fails early with a clear message when the package manager is not installed, before
            // any session call.
            if (!packageManager.IsInstalled())
            {
                throw new DetailedException(MessageMetadata.NIPackageManagerIsNotInstalled);
            }

            // The session is identified by this assembly's name and version.
            AssemblyName assemblyName = GetType().Assembly.GetName();
            String license = assemblyName.Name;
            String version = assemblyName.Version.ToString();

            try
            {
                packageManager.InitializeSession(license, version);
            }
            catch (NIPkgException ex)
            {
                // NIPkg_Error_PackageManagerAlreadyInitialized
                // The package manager was already initialized as part of session start-up, so just return.
                if ((Int32)ex.Error == -125706)
                {
                    return;
                }

                // This code is reported as the package manager being in use by another process,
                // with its reason and solution.
                if ((Int32)ex.Error == -125704)
                {
                    var logDetails = LogDetails.CreateList(list: new string[]
                    {
                        MessageMetadata.NIPackageManagerIsInUse.Reason,
                        MessageMetadata.NIPackageManagerIsInUse.Solution,
                    });

                    throw new DetailedException(MessageMetadata.NIPackageManagerIsInUse, logDetails);
                }

                // This code is reported as a start-up failure, with its reason and solution.
                if ((Int32)ex.Error == -125702)
                {
                    var logDetails = LogDetails.CreateList(list: new string[]
                    {
                        MessageMetadata.NIPackageManagerStartupFailed.Reason,
                        MessageMetadata.NIPackageManagerStartupFailed.Solution,
                    });

                    throw new DetailedException(MessageMetadata.NIPackageManagerStartupFailed, logDetails);
                }

                // Other codes use the package manager's own description, in the user's UI culture,
                // plus a pointer to its log folder.
                string description = packageManager.GetErrorDescription(ex.Error, CultureInfo.CurrentUICulture);
                var message =
                    PublicStrings.Nipm + description + "\n\n" + PublicStrings.NipmMoreInformation;

                var packageLogDetails = LogDetails.CreateString(details: message);

                throw new DetailedException(MessageMetadata.NIPackageManagerStartupFailed, packageLogDetails);
            }
        }

        private void EndSession()
        {
            try
            {
                // Errors on closing are swallowed so that OperationEnd, which runs in a finally,
                // does not hide the operation's own exception.
                _lazyPackageManager.Value?.FinalizeSession();
            }
#pragma warning disable ERP022
            catch (Exception)
            {
                // Nothing we can do
            }
#pragma warning restore ERP022
        }

        private void Dispose(bool disposing)
        {
            // Guards against a second Dispose call, or the finalizer running after Dispose.
            if (_disposed)
            {
                return;
            }

            // Managed objects are touched only on explicit Dispose, not from the finalizer.
            if (disposing)
            {
                try
                {
                    // Reading Value here creates the package manager if no operation ever did,
                    // just to dispose it.
                    _lazyPackageManager.Value?.Dispose();
                }
#pragma warning disable ERP022
                catch (Exception)
                {
                    // Nothing we can do
                }
#pragma warning restore ERP022
                _semaphore?.Dispose();
            }

            _disposed = true;
        }
    }
}
