using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using NationalInstruments.PackageBuilder.Engine.Models;

namespace NationalInstruments.PackageBuilder.Engine
{
  /// <summary>
  /// Provides cancellable, cached enumerations of <see cref="IPackage"/>s
  /// </summary>
  public class PackagesCache : IDisposable, IPackagesCache
  {
    /// <summary>
    /// A single permit lets only one caller at a time read or replace either cached task, so
    /// installed and available lookups also wait on each other.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new SemaphoreSlim(1, 1);
    private Lazy<Task<IEnumerable<IPackage>>> _installedPackages;
    private Lazy<Task<IEnumerable<IPackage>>> _availablePackages;
    private CancellationToken _token;
    private GetInstalledPackages _getInstalledPackagesAsync;
    private GetAvailablePackages _getAvailablePackagesAsync;
    private bool _disposed;

    /// <summary>
    /// Delegate that is called to retrieve installed <see cref="IPackage"/>s
    /// </summary>
    /// <param name="token">A <see cref="CancellationToken"/> that may be used to cancel the enumeration of installed packages</param>
    /// <returns>A new enumeration of <see cref="IPackage"/>s</returns>
    public delegate Task<IEnumerable<IPackage>> GetInstalledPackages(CancellationToken token);

    /// <summary>
    /// Delegate that is called to retrieve available <see cref="IPackage"/>s
    /// </summary>
    /// <param name="token">A <see cref="CancellationToken"/> that may be used to cancel the enumeration of available packages</param>
    /// <returns>A new enumeration of <see cref="IPackage"/>s</returns>
    public delegate Task<IEnumerable<IPackage>> GetAvailablePackages(CancellationToken token);

    /// <summary>
    /// Initializes a new instance of the <see cref="PackagesCache" /> class.
    /// </summary>
    public PackagesCache(GetInstalledPackages getInstalledPackagesAsync, GetAvailablePackages getAvailablePackagesAsync)
    {
      _getInstalledPackagesAsync = getInstalledPackagesAsync;
      _getAvailablePackagesAsync = getAvailablePackagesAsync;
      ClearCache();
    }

    /// <summary>
    /// Returns the cached <see cref="IEnumerable{IPackage}"/> of installed <see cref="IPackage"/> if it has already been
    /// retrieved, or retrieves a new <see cref="IEnumerable{IPackage}" /> of installed <see cref="IPackage"/>s
    /// </summary>
    public async Task<IEnumerable<IPackage>> GetInstalledPackagesAsync(CancellationToken token)
    {
      // The token is stored once the semaphore is held, so a retrieval that this call starts runs
      // with this caller's token.
      await _semaphore.WaitAsync();
      _token = token;
      try
      {
        // Once the lazy task has completed, every later call returns the same enumeration without
        // calling the delegate again, until the cache is cleared.
        return await _installedPackages.Value;
      }
      catch (Exception)
      {
        // A faulted or cancelled task would otherwise stay cached and be rethrown on every call;
        // replacing the lazy value lets the next call retrieve again.
        ClearInstalledPackagesCache();
        throw;
      }
      finally
      {
        _semaphore.Release();
      }
    }

    /// <summary>
    /// Returns the cached <see cref="IEnumerable{IPackage}"/> of available <see cref="IPackage"/> if it has already been
    /// retrieved, or retrieves a new <see cref="IEnumerable{IPackage}" /> of available <see cref="IPackage"/>s
    /// </summary>
    public async Task<IEnumerable<IPackage>> GetAvailablePackagesAsync(CancellationToken token)
    {
      // The token is stored once the semaphore is held, so a retrieval that this call starts runs
      // with this caller's token.
      await _semaphore.WaitAsync();
      _token = token;
      try
      {
        return await _availablePackages.Value;
      }
      catch (Exception)
      {
        // A faulted or cancelled task would otherwise stay cached and be rethrown on every call;
        // replacing the lazy value lets the next call retrieve again.
        ClearAvailablePackagesCache();
        throw;
      }
      finally
      {
        _semaphore.Release();
      }
    }

    /// <summary>
    /// Clears the <see cref="IEnumerable{IPackage}"/> of installed packages and the <see cref="IEnumerable{IPackage}"/> of available packages
    /// </summary>
    public void ClearCache()
    {
      // Only the lazy wrappers are replaced; a retrieval already running keeps going, and its
      // result is dropped from the cache.
      ClearInstalledPackagesCache();
      ClearAvailablePackagesCache();
    }

    private void ClearInstalledPackagesCache()
    {
      // Task.Run keeps the delegate's synchronous part off the caller's thread, and the token is
      // read when the task starts, not when the cache is cleared.
      _installedPackages = new Lazy<Task<IEnumerable<IPackage>>>(() => Task.Run(() => _getInstalledPackagesAsync(_token)));
    }

    private void ClearAvailablePackagesCache()
    {
      _availablePackages = new Lazy<Task<IEnumerable<IPackage>>>(() => Task.Run(() => _getAvailablePackagesAsync(_token)));
    }

    /// <summary>
    /// Disposes of this <see cref="PackagesCache"/>
    /// </summary>
    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Actual Dispose. Used by derived classes.
    /// </summary>
    /// <param name="disposing"> <c>true</c>: dispose is called explicitly in the code, <c>false</c>: dispose is called by the GC finalizer</param>
    protected virtual void Dispose(bool disposing)
    {
      if (_disposed)
      {
        return;
      }

      if (disposing)
      {
        // The semaphore is the only disposable resource; cached tasks and their results are left
        // as they are.
        _semaphore?.Dispose();
      }

      _disposed = true;
    }
  }
}
